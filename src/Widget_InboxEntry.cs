/*
 * Fills an inbox row with the message, an optional sender name, a relative "ago" time in days,
 * hours, minutes or seconds, and an avatar icon looked up by character id.
 */
using UnityEngine;

public class Widget_InboxEntry : MonoBehaviour 
{
  public UILabel    messageLabel;
  public UILabel    displayNameLabel;
  public UILabel    timeLabel;
  public UI2DSprite avatar;

  private System.DateTime time;

  public void SetInfo(string message, string secretarySprite, string timeStamp, string displayName = "")
  {
    // An unparsable timestamp leaves time at DateTime.MinValue, which shows as a large day count.
    System.DateTime.TryParse(timeStamp, out time);
    float delta = (float)(System.DateTime.Now - time).TotalSeconds;

    // Days
    if(delta / 24 / 60 / 60 >= 1)
    {
      timeLabel.text = (int)(delta / 86400) + " days ago";
    }
    // hour
    else if(delta / 60 / 60 >= 1)
    {
      timeLabel.text = (int)(delta / 3600) + " hours ago";
    }
    else if(delta / 60 >= 1)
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
    // The literal text "null" skips the lookup, so the avatar keeps whatever sprite it had.
    if (secretarySprite != "null")
    {
      CharacterDefinition character = CharacterDatabase.instance.GetCharacter(secretarySprite);
      avatar.sprite2D = character.LoadIconSprite();
    }
  }
}
