/*
 * Shows one gift mail and claims it. giftShortCode and giftQuantity must be set before SetInfo,
 * which localizes the item name, picks an icon and writes the age via GameConfig.FormatDate.
 * GetItem removes the row, asks the mail panel grid to reposition, and sends MAIL_GIFT_DELETE for
 * this mailId.
 */
using UnityEngine;

using SimpleJSON;

public class Widget_GiftMailEntry : MonoBehaviour
{
  public UILabel  messageLabel;
  public UILabel  displayNameLabel;
  public UILabel  timeLabel;

  [SerializeField]
  private UILabel quantityLabel;

  public UISprite avatar;

  private System.DateTime time;

  public string   giftShortCode = string.Empty;
  public string   mailId        = string.Empty;
  public int      giftQuantity;
  public bool     isVirtualGoods;

  public void SetInfo(string message, string timeStamp)
  {
    messageLabel.text     = message;
    displayNameLabel.text = Language.Get(giftShortCode, "ItemName");

    if (quantityLabel != null)
    {
      quantityLabel.text = giftQuantity.ToString();
    }

    // Only these two codes change the icon; the premium ticket also replaces its name with the
    // "premium_ticket" entry.
    switch (giftShortCode)
    {
      case "hero_restore_potion":
        avatar.spriteName = "mark_heal_64";
        break;

      case "Gacha_Premium_Ticket":
        displayNameLabel.text = Language.Get("premium_ticket", "ItemName");
        avatar.spriteName = "mark_ticket_64";
        break;

      default:
        break;
    }

    System.DateTime time = new System.DateTime();
    // On a parse failure the time label keeps its previous text.
    if (System.DateTime.TryParse(timeStamp, out time))
    {
      timeLabel.text = GameConfig.FormatDate((float)(System.DateTime.Now - time).TotalSeconds);
    }
  }

  public void GetItem()
  {
    // Destroy takes effect at the end of the frame, so mailId is still readable below.
    Destroy(this.gameObject);
    GuiController.instance.mailPanel.giftLogGrid.repositionNow = true;

    // The server gets an array holding one object whose mailId is this id, sent as a string under
    // giftArray.
    JSONArray array       = new JSONArray();
    JSONClass mailIdClass = new JSONClass();
    mailIdClass.Add("mailId", new JSONData(mailId));
    array.Add(mailIdClass);

    var data = new GameSparks.Core.GSRequestData();
    data.AddString("giftArray", array.ToString());
    GameClient.SendEventRequest("MAIL_GIFT_DELETE", "EVENT_DATA", data, true);
  }
}
