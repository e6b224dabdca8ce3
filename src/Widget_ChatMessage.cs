/*
 * Shows one chat line: message text, sender name, relative time and an avatar looked up by
 * character id. Troop request messages also reveal a donate area. The row's popup menu leads to
 * the player profile panel, which is handed this widget's playerId through the static
 * PlayerProfilePanel.playerId before the panel is pushed.
 */
using UnityEngine;

public class Widget_ChatMessage : MonoBehaviour 
{
  public UILabel    messageLabel;
  public UILabel    displayNameLabel;
  public UILabel    timeLabel;
  public UI2DSprite avatar;

  public Transform menu;
  public GameObject popUp;

  public GameObject donateWidget;
  public UIButton btn_Donate;

  [HideInInspector]
  public string playerId = string.Empty;
  [HideInInspector]
  public string messageType = string.Empty;

  private System.DateTime time = new System.DateTime();

  public void SetInfo(string message, string secretarySprite, string timeStamp, string type, string displayName = "")
  {
    // If parsing fails, time stays at DateTime.MinValue, which gives a large day count.
    System.DateTime.TryParse(timeStamp, out time);
    float delta = (float)(System.DateTime.Now - time).TotalSeconds;

    // Days
    if (delta / 24 / 60 / 60 >= 1)
    {
      timeLabel.text = (int)(delta / 86400) + " days ago";
    }
    // hour
    else if (delta / 60 / 60 >= 1)
    {
      timeLabel.text = (int)(delta / 3600) + " hours ago";
    }
    else if (delta / 60 >= 1)
    {
      timeLabel.text = (int)(delta / 60) + " mins ago";
    }
    else
    {
      timeLabel.text = "few seconds ago";
    }

    if (displayNameLabel != null)
    {
      displayNameLabel.text = displayName;
    }

    messageLabel.text = message;
    if (btn_Donate != null)
    {
      // The donate button is hidden on the viewer's own messages, compared by display name.
      if (displayName == Game.instance.displayName)
      {
        btn_Donate.gameObject.SetActive(false);
      }
      else
      {
        btn_Donate.gameObject.SetActive(true);
      }
    }
    messageType = type;

    // Troop requests narrow the message label to 250 while the donate widget is visible; every
    // other type gets the full 360 width and no donate widget.
    if (type == "troopRequest")
    {
      messageLabel.width = 250;
      donateWidget.SetActive(true);
    }
    else
    {
      messageLabel.width = 360;
      donateWidget.SetActive(false);
    }

    CharacterDefinition character = CharacterDatabase.instance.GetCharacter(secretarySprite);
    avatar.sprite2D = character.LoadIconSprite();
  }

  public void ShowPlayerProfile()
  {
    HidePopup();
    PlayerProfilePanel panel = FindObjectOfType<PlayerProfilePanel>();
    if (panel != null)
    {
      PlayerProfilePanel.playerId = playerId;
      GuiController.instance.PushHomePanel(panel);
    }
    else
    {
      print("Dont have Player Profile Panel object in scene !!!");
    }
  }

  public void PopUpWillShow()
  {
    // Acts only when the menu toggle is on; the popup is placed at the menu's world position, then
    // moved 20 local units down.
    if(menu.GetComponent<UIToggle>().value == true)
    {
      popUp.gameObject.SetActive(true);

      popUp.transform.position = menu.position; 
      popUp.transform.localPosition += Vector3.down * 20;
    }
  }

  public void HidePopup()
  {
    menu.GetComponent<UIToggle>().value = false;
    popUp.SetActive(false);
  }
}
