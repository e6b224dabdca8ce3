/*
 * Fills an attack log entry with the attacker's name, a second text, a relative time and a league
 * icon. SetInfo writes the labels, turns the timestamp into a coarse "ago" string and then calls
 * UpdateLeagueInfo, which reads leagueIconName, so that field must be set before SetInfo.
 */
using UnityEngine;

public class Widget_AttackedMessageEntry : MonoBehaviour 
{
  [SerializeField]
  private UISprite    leagueIcon;

  [SerializeField]
  private UILabel     nameLabel;

  [SerializeField]
  private UILabel     midLabel;

  [SerializeField]
  private UILabel     timeLabel;

  private System.DateTime time;

  public string leagueIconName = string.Empty;

  public void SetInfo(string name, string mid, string timeStamp)
  {
    nameLabel.text = name;
    midLabel.text = mid;

    // If parsing fails, time becomes DateTime.MinValue and the label shows a very large day count;
    // a future timestamp gives a negative delta and falls through to "few seconds ago".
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

    UpdateLeagueInfo();
  }

  public void UpdateLeagueInfo()
  {
    // Names outside these six leave the icon's previous sprite in place.
    switch(leagueIconName)
    {
        case "Bronze":
        leagueIcon.spriteName = "mark_league_001_128";
        break;

        case "Silver":
        leagueIcon.spriteName = "mark_league_002_128";
        break;

        case "Gold":
        leagueIcon.spriteName = "mark_league_003_128";
        break;

        case "Elite":
        leagueIcon.spriteName = "mark_league_004_128";
        break;

        case "Challenger":
        leagueIcon.spriteName = "mark_league_005_128";
        break;

        case "Expert":
        leagueIcon.spriteName = "mark_league_006_128";
        break;
    }
  }
}
