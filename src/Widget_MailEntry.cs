/*
 * Fills one battle log row in the mail list and handles its popup menu. SetInfo writes the
 * opponent's name, secretary icon, league icon, clan, resources, trophy change, stars, damage
 * percentage and win or lose styling. It also rebuilds the hero and troop grids by reusing
 * previously instantiated entries and hiding any left over, so the same widget can be refilled.
 * Replay loads the replay scene for battleId, and ShowPlayerProfile opens the profile panel for
 * the opponent id stored by SetInfo. PopUpWillShow moves the popup under the mail panel at the
 * menu position, and HidePopup closes it.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using System;
using GameSparks.Core;
using SimpleJSON;

public class Widget_MailEntry : MonoBehaviour
{
	
	/// <summary>
	/// SetInfo does not set this; it must be assigned separately before Replay is used.
	/// </summary>
	public string battleId = string.Empty;
	/// <summary>
	/// Set from the id argument of SetInfo and read by ShowPlayerProfile.
	/// </summary>
	string enemyId = string.Empty;
	
	
	[SerializeField]
	private UI2DSprite enemySecretary;
	
	public UILabel nameLabel;
	public UILabel trophiesLabel;
	public UILabel goldLabel;
	public UILabel elixirLabel;
	
	[SerializeField] private UILabel darkElixirLabel;
	
	[SerializeField]
	private UILabel timeLabel;
	[SerializeField]
	private UISprite leagueIcon;
	public UILabel resultLabel;
	[SerializeField]
	private UISprite resultWinBG;
	[SerializeField]
	private UISprite resultLoseBG;
	
	[SerializeField]
	private UILabel clanNameLabel;
	[SerializeField]
	private UISprite clanIcon;
	
	[SerializeField]
	UILabel damagePercentLabelWin;
	[SerializeField]
	UILabel damagePercentLabelLose;
	[SerializeField]
	UISprite damagePercentWinBG;
	[SerializeField]
	UISprite damagePercentLoseBG;
	[SerializeField]
	UISprite starLeft;
	[SerializeField]
	UISprite starRight;
	[SerializeField]
	UISprite starCenter;
	
	
	[SerializeField]
	UIGrid troopGrid;
	[SerializeField]
	TroopInBattleLog troopRootEntry;
	[SerializeField]
	UIGrid heroGrid;
	[SerializeField]
	HeroInBattleLog heroRootEntry;
	
	/// <summary>
	/// Pools of instantiated rows kept across SetInfo calls; entry i of a list shows the i-th hero
	/// or troop.
	/// </summary>
	List<HeroInBattleLog> heroItems = new List<HeroInBattleLog>();
	List<TroopInBattleLog> troopItems = new List<TroopInBattleLog>();
	
	
	//POPUP
	[SerializeField]
	GameObject popUp;
	[SerializeField]
	Transform menu;
	public UIButton replay;
	public UIButton revenge;
	
	DateTime time;
	
	PlayerProfilePanel profilePanel;
	
	void Start ()
	{
		profilePanel = FindObjectOfType<PlayerProfilePanel>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void SetInfo (string name ,
		string secretary ,
		string id ,
		string leagueName ,
		string timestamp ,
		string clanName ,
		string clanIconSprite,
		JSONArray heroes,
		JSONClass troops,
		JSONClass troopsLevel,
		int trophies,
		int gold,
		int elixir,
		int darkElixir,
		bool result,
		int stars,
		float damagePercent,
		bool isAttackLog = false)
	{
		
		enemyId = id;
		DateTime.TryParse (timestamp , out time);
		// Elapsed seconds between the parsed timestamp and the local clock are passed to
		// GameConfig.FormatDate.
		timeLabel.text = GameConfig.FormatDate ((float)(DateTime.Now - time).TotalSeconds);
		
		CharacterDefinition characterDef = CharacterDatabase.instance.GetCharacter (secretary);
		
		// Falls back to the takenoko database for secretaries not in the main one. If both lookups
		// miss, the icon is cleared.
		if (characterDef == null) {
			characterDef = CharacterDatabase.takenokoInstance.GetCharacter (secretary);
		}
		
		if (characterDef != null) {
			enemySecretary.sprite2D = characterDef.LoadIconSprite ();
		} else {
			enemySecretary.sprite2D = null;
		}
		
		
		
		nameLabel.text = name;
		
		// Positive changes get a plus sign: 12 shows +12, -8 shows -8, and zero shows 0.
		if (trophies == 0) {
			trophiesLabel.text = "0";
		}
			
		else {
			trophiesLabel.text = trophies > 0 ? "+" + trophies : trophies.ToString ();
		}
		
		goldLabel.text = gold.ToString ();
		elixirLabel.text = elixir.ToString ();
		darkElixirLabel.text = darkElixir.ToString ();
		
		leagueIcon.gameObject.SetActive (true);
		switch (leagueName) {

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
				// An unknown league hides the icon; it is shown again above on the next call.
				leagueIcon.gameObject.SetActive (false);
				break;

		}
		
		// The literal "[none]" marks a player without a clan and leaves the label blank.
		if (clanName != "[none]") {
			clanNameLabel.text = clanName;
		} else {
			clanNameLabel.text = string.Empty;
		}
		
		clanIcon.spriteName = clanIconSprite;
		
		
		
		//hero grid
		int i;
		// Reuses pooled entry i when present, otherwise instantiates a copy of heroRootEntry and
		// appends it. The loop leaves i at heroes.Count, so the next loop hides the pool's
		// surplus; for example, 2 heroes with 4 pooled entries hides entries 2 and 3.
		for (i = 0; i < heroes.Count; ++i) {
			
			HeroInBattleLog heroLogEntry = null;
			
			if (i < heroItems.Count && (heroItems [i] != null)) {
				
				heroLogEntry = heroItems [i];
			} else {
				heroLogEntry = Instantiate (heroRootEntry) as HeroInBattleLog;
				heroItems.Add (heroLogEntry);
			}
			
			heroLogEntry.gameObject.SetActive (true);
			heroLogEntry.transform.parent = heroGrid.transform;
			heroLogEntry.transform.localScale = Vector3.one;
			heroLogEntry.SetInfo (heroes [i]["characterId"].Value , heroes [i]["level"].AsInt);
		}
		heroGrid.repositionNow = true;
		for (; i < heroItems.Count; ++i) {
			heroItems [i].gameObject.SetActive (false);
		}
		
		
		
		//troops grid
		i = 0;
		// Uses the same pooling as the hero grid, but keyed by troop id in dictionary order; a
		// troop missing from troopsLevel shows level 1.
		foreach (string key in troops.dict.Keys) {
			
			TroopInBattleLog troopLogEntry = null;
			
			if (i < troopItems.Count) {
				
				troopLogEntry = troopItems [i];
			} else {
				troopLogEntry = Instantiate (troopRootEntry) as TroopInBattleLog;
				troopItems.Add (troopLogEntry);
			}
			
			troopLogEntry.gameObject.SetActive (true);
			troopLogEntry.transform.parent = troopGrid.transform;
			troopLogEntry.transform.localScale = Vector3.one;
			int troopLevel = 1;
			if (troopsLevel.dict.ContainsKey(key))
			{
				troopLevel = troopsLevel[key].AsInt;
			}
			troopLogEntry.SetInfo (key , troops [key].AsInt , troopLevel);
			++i;
		}
		troopGrid.repositionNow = true;
		for (; i < troopItems.Count; ++i) {
			troopItems [i].gameObject.SetActive (false);
		}
		
		
		// Stars are hidden from the right and centre inward, after all are shown again for a reused
		// entry.
		starLeft.alpha = starRight.alpha = starCenter.alpha = 1f;
		// Values above 3 or below 0 leave all three stars visible.
		switch (stars) {
		
		case 0:
			starLeft.alpha = 0f;
			starRight.alpha = 0f;
			starCenter.alpha = 0f;
			break;
		case 1:
			starRight.alpha = 0f;
			starCenter.alpha = 0f;
			break;
		case 2:
			starCenter.alpha = 0f;
			break;
		case 3:
			break;
		}
		
		
		
		// damagePercent is a fraction, so 0.42 shows as 42%; both labels get the same text and
		// only their alpha differs below.
		damagePercentLabelWin.text = (damagePercent * 100f).ToString ("0") + "%";
		damagePercentLabelLose.text = (damagePercent * 100f).ToString ("0") + "%";
		
		
		if (result) {
			
			resultLabel.text = "勝利";
			resultWinBG.alpha = 1f;
			resultLoseBG.alpha = 0f;
			
			damagePercentLabelWin.alpha = 1f;
			damagePercentLabelLose.alpha = 0f;
			
			damagePercentWinBG.alpha = 1f;
			damagePercentLoseBG.alpha = 0f;
			
		} else {
			
			resultLabel.text = "敗北";
			resultWinBG.alpha = 0f;
			resultLoseBG.alpha = 1f;
			
			damagePercentLabelWin.alpha = 0f;
			damagePercentLabelLose.alpha = 1f;
			
			damagePercentWinBG.alpha = 0f;
			damagePercentLoseBG.alpha = 1f;
			
		}
		
		
		
		// Replay and revenge buttons start hidden on every row.
		replay.gameObject.SetActive (false);
		revenge.gameObject.SetActive (false);
		
	}
	
	public void Replay ()
	{
		BattleReplayController.battleId = battleId;
		Application.LoadLevel ("BattleReplay");
	}
	
	public void ShowPlayerProfile ()
	{
		HidePopup ();
		// Searches the scene again if the panel found at Start was missing or destroyed.
		if (!profilePanel) {
			profilePanel = FindObjectOfType<PlayerProfilePanel> ();
		}
		PlayerProfilePanel.playerId = enemyId;
		GuiController.instance.PushHomePanel (profilePanel);
	}
	
	
	public void PopUpWillShow ()
	{
		var mailPanel = FindObjectOfType<MailPanel>();
		if (mailPanel != null)
		{
			// Nothing moves when no MailPanel exists; otherwise the popup is reparented first and
			// then placed at the menu's world position.
			popUp.transform.parent = mailPanel.transform;
			popUp.transform.position = menu.position;
		}
	}
	
	public void HidePopup ()
	{
		menu.GetComponent<UIToggle> ().value = false;
		popUp.SetActive (false);
	}
	
}
