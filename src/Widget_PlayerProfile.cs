/*
 * Displays the player profile card. SetInfo copies the given strings into their labels, while the
 * level and league come from Game.instance rather than from the arguments. UpdateLeagueInfo maps
 * the league name to an icon sprite and hides the icon for unknown names. ShowPlayerClanPage
 * pushes the scene's clan panel onto the home panel stack, or only logs a message when there is
 * none.
 */
using UnityEngine;

public class Widget_PlayerProfile : MonoBehaviour
{
	
	public UILabel playerNameLabel;
	
	[SerializeField]
	UILabel levelLabel;
	
	[SerializeField]
	UISprite leagueIcon;
	
	[SerializeField]
	UILabel clanNameLabel;
	
	[SerializeField]
	UILabel trophyCountLabel;
	[SerializeField]
	UILabel attackCountLabel;
	[SerializeField]
	UILabel defenseCountLabel;
	
	[SerializeField]
	UILabel statsInfo3Label;
	[SerializeField]
	UILabel statsInfo4Label;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void UpdateLeagueInfo ()
	{
		// The icon is shown first so that a known league following an unknown one becomes visible
		// again; the default case hides it.
		leagueIcon.gameObject.SetActive (true);
		switch (Game.instance.playerLeagueName) {
		
		case "Bronze":
			leagueIcon.spriteName = "mark_league_001_60";
			break;
		case "Silver":
			leagueIcon.spriteName = "mark_league_002_60";
			break;
		case "Gold":
			leagueIcon.spriteName = "mark_league_003_60";
			break;
		case "Elite":
			leagueIcon.spriteName = "mark_league_004_60";
			break;
		case "Challenger":
			leagueIcon.spriteName = "mark_league_005_60";
			break;
		case "Expert":
			leagueIcon.spriteName = "mark_league_006_60";
			break;
			
		default:
			leagueIcon.gameObject.SetActive (false);
			break;

		}
	}

	public void SetInfo (string playerName ,
	                    string clanName ,
	                    string trophyCount ,
	                    string attackCount ,
	                    string defenseCount ,
	                    string statsInfo3 ,
	                    string statsInfo4)
	{
		playerNameLabel.text = playerName;
		clanNameLabel.text = clanName;

		trophyCountLabel.text = trophyCount;
		attackCountLabel.text = attackCount;
		defenseCountLabel.text = defenseCount;

		statsInfo3Label.text = statsInfo3;
		statsInfo4Label.text = statsInfo4;
		
		// Level is read from the local game state, not from the arguments, so it always shows
		// Game.instance.level.
		levelLabel.text = Game.instance.level.ToString ();
		
		UpdateLeagueInfo ();
	}

	public void ShowPlayerClanPage ()
	{
		ClanPanel panel = FindObjectOfType<ClanPanel>();
		if (panel != null)
			GuiController.instance.PushHomePanel (panel);
		else {
			Debug.Log ("There is no Clan Panel object in scene !!!");
		}
			
		
	}
	
}
