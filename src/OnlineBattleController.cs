/*
 * Runs an online attack on another player's base. On start it ends the player's shield, asks the
 * server for a match and waits, builds the enemy base from the returned map JSON, and then reports
 * battle events to the server as they happen. Server replies come through handlers subscribed in
 * Awake and removed in OnDestroy; the match handler clears waitingForMatch, which lets the Start
 * coroutine continue. Troop counts and levels come from the match map's metadata when it carries a
 * true troopOverride entry, otherwise from the player's own game state. FinishBattle sends the
 * whole result in one PVP_END request, and the PVP_END reply pays the league bonus and trophies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBREZA;

using OBREZA.UI;
using OBREZA.UI.Attack;
using SimpleJSON;
using Apex.Services;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class OnlineBattleController : BattleControllerBase
{
	/// <summary>
	/// Set in Awake, so the most recently awakened controller is the one returned by instance.
	/// </summary>
	private static OnlineBattleController _instance;

	/// <summary>
	/// Refreshed from map metadata by GetTroops, SetTroops and ConsumeTroops; GetTroopLevel reads
	/// the stored value without refreshing it, so its answer follows whichever of those ran last.
	/// </summary>
	public bool troopOverride;
	
	private Map _map;
	
	private List<TroopValuePair> spawnedTroopList = new List<TroopValuePair>();
	
	private List<HeroInstance> _heroes = new List<HeroInstance>();

	// loaded
	private string downloadedMap = string.Empty;
	/// <summary>
	/// Filled from the match reply; the display, secretary and league fields below are only filled
	/// when the opponent is not an NPC.
	/// </summary>
	public string opponentId = string.Empty;
	public string enemyDisplayName = string.Empty;
	public string enemySecretary = string.Empty;
	public string enemyLeagueName = string.Empty;

	/// <summary>
	/// Sent as a number list in the PVP_END request.
	/// </summary>
	public List<int> triggedTraps = new List<int>();

	/// <summary>
	/// Set true by GetPvpMatch and cleared by PvpMatchResponse on any reply, error replies
	/// included.
	/// </summary>
	private bool waitingForMatch;
	/// <summary>
	/// Last star rating already reported to the server; Update compares starRating against it.
	/// </summary>
	private int _star;
	
	/// <summary>
	/// Each entry's remaining rounds are reported by uniqueId when the battle finishes; the inferno
	/// tower list is reported the same way.
	/// </summary>
	public List<XBow> listXBows = new List<XBow>();

	public List<InfernoTower> listInfernoTowers = new List<InfernoTower>();

	/// <summary>
	/// Trophy changes for a win and a loss, taken from the match reply for non-NPC opponents.
	/// </summary>
	public int battleTrophiesWin = 0;
	public int battleTrophiesLose = 0;
	public int enemySecretaryLevel;
	public int enemyTrophies = 0;

	/// <summary>
	/// Copied into the available loot by LoadMap, so they must be set by the match reply before the
	/// map loads; for NPC opponents they keep their earlier values.
	/// </summary>
	public float enemyGold = 0;
	public float enemyElixir = 0;
	public float enemyDarkElixir = 0;

	public bool enemyInfoReceived = false;

	/// <summary>
	/// Summed from resource producers as they spawn; ClearMapObjects leaves these untouched, so
	/// each map load adds to the earlier totals.
	/// </summary>
	public float additionGold = 0;
	public float additionElixir = 0;
	public float additionDarkElixir = 0;
	
	public static OnlineBattleController instance { get { return _instance; } }

	public Map map { get { return _map; } }

	/// <summary>
	/// Town hall level times 100: a level 7 town hall gives 700. With no town hall the result is 0;
	/// with several, the last one in mapObjects decides.
	/// </summary>
	public float baseExp
	{
		get
		{
			float exp = 0;
			foreach (MapObject mapobj in map.mapObjects) 
			{
				if (mapobj.idString == "town_hall") 
				{
					exp = mapobj.level * 100;
				}
			}
			return exp;
		}
	}

	public override BattleMode mode { get { return BattleMode.Online; } }
	
	public List<HeroInstance> heroes { 
		get { return _heroes; }
	}
	
	/// <summary>
	/// With the override on, the count is read from metadata under the unit's idString and parsed
	/// as an int; otherwise the player's own troop count is used.
	/// </summary>
	public override int GetTroops(UnitDefinition unitDefinition)
	{
		int count = 0;
		// With no metadata, troopOverride keeps whatever value it had before.
		if (map.metadata != null) {
			troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]); 
		}
		if (troopOverride)
		{
			count = int.Parse(map.metadata[unitDefinition.idString]);
		}
		else
		{
			count = Game.instance.GetTroops(unitDefinition);
		}
		return count;
	}
	
	/// <summary>
	/// With the override on, the count is stored as a string in metadata, so a later GetTroops
	/// reads it back from there.
	/// </summary>
	public override void SetTroops(UnitDefinition unitDefinition, int count)
	{
		if (map.metadata != null) {
			troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]); 
		}
		if (troopOverride)
		{
			map.metadata[unitDefinition.idString] = count.ToString();
		}
		else
		{
			Game.instance.SetTroops(unitDefinition, count);
		}
	}
	
	/// <summary>
	/// With the override on, troops are taken only when enough remain: 5 stored and 3 asked leaves
	/// 2 and returns true; 6 asked changes nothing and returns false.
	/// </summary>
	public override bool ConsumeTroops(UnitDefinition unitDefinition, int count)
	{
		bool consumed = false;
		troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
		if (troopOverride)
		{
			var troopCount = GetTroops(unitDefinition);
			if (count <= troopCount)
			{
				SetTroops(unitDefinition, troopCount - count);
				consumed = true;
			}
		}
		else
		{
			consumed = Game.instance.ConsumeTroops(unitDefinition, count);
		}
		return consumed;
	}
	
	
	/// <summary>
	/// The level is read from the "&lt;idString&gt;_level" metadata key; a missing key or an
	/// unparsable value both give level 1.
	/// </summary>
	public override int GetTroopLevel(UnitDefinition unitDefinition)
	{
		if(troopOverride)
		{
			string levelKey = unitDefinition.idString + "_level";
			if (map.metadata.ContainsKey(levelKey))
			{
				try
				{
					return int.Parse(map.metadata[levelKey]);
				}
				catch
				{
					Debug.LogError("Failed to parse map metadata for unit level");
					return 1;
				}
			}
			else 
			{
				return 1;
			}
			
		}
		else
		{
			return Game.instance.GetTroopLevel(unitDefinition);
		}
	}
	
	/// <summary>
	/// Returns the first hero on the given altar, or null when no hero matches.
	/// </summary>
	public override HeroInstance GetHeroForAltarId(int altarId)
	{
		foreach(HeroInstance hero in heroes)
		{
			if(hero.altarId == altarId) return hero;
		}
		return null;
	}
	
	public override List<HeroInstance> GetAltarHeroes()
	{
		return heroes;
	}
	
	/// <summary>
	/// Returns false for every call, so no hero is moved to an altar through this controller.
	/// </summary>
	public override bool SetHeroToAltar(int uniqueId, int altarId)
	{
		return false;
	}
	
	/// <summary>
	/// Gives each spawned hero pair the town hall based exp; FinishBattle later overwrites it with
	/// the hero's experience.
	/// </summary>
	protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count)
	{
		HeroValuePair item = base.AddSpawnedHeroes(hero, count);
		item.exp = baseExp;
		return item;
	}
	
	/// <summary>
	/// Registers this controller as the game's battle controller before any server reply can
	/// arrive; each subscription is removed again in OnDestroy.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		Game.instance.battleController = this;
		GameClient.SubscribeEvent(PvpMatchResponse, "PVP_MATCH");
		GameClient.SubscribeEvent(PvpStartResponse, "PVP_START");
		GameClient.SubscribeEvent(PvpEndResponse, "PVP_END");

	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(PvpMatchResponse, "PVP_MATCH");
		GameClient.UnsubscribeEvent(PvpStartResponse, "PVP_START");
		GameClient.UnsubscribeEvent(PvpEndResponse, "PVP_END");

	}

	/// <summary>
	/// League bonus and the trophy change are applied only when the reply holds playerLeagueRank;
	/// the trophy change can be negative after a loss.
	/// </summary>
	void PvpEndResponse(GSData data)
	{
		GSData rankData = data.GetObject("playerLeagueRank");
		long? trophyData = data.GetNumber("trophiesForPlayer");

		if (rankData != null)
		{
			var winBonus = rankData.GetObject("resourceBonus");
			int gold = (int)winBonus.GetNumber("gold");
			int elixir = (int)winBonus.GetNumber("elixir");
			int darkElixir = (int)winBonus.GetNumber("darkElixir");
			Debug.Log("WIN BONUS FROM LEAGUE RANK: "+ gold +" GOLD, " + elixir + " ELIXIR, " + darkElixir + " DARK ELIXIR.");

			Game.instance.gold += gold;
			Game.instance.elixir += elixir;
			Game.instance.darkElixir += darkElixir;
			Game.instance.trophies += (int)trophyData;

			// rank update
			new LogEventRequest().SetEventKey("RANK_UPDATE")
				.SetEventAttribute("TROPHIES", Game.instance.trophies)
					.SetEventAttribute("COUNTRY", Game.instance.country)
					.SetEventAttribute("PLAYER_ID", "skip")
					.Send((response) => {
			});

			var requestAchievement = new GSRequestData();
			// the achievement whose threshold this change crossed
			int trophiesBefore = Game.instance.trophies - (int)trophyData;
			// Example: 950 trophies plus 60 gives 1010, so 1000 is crossed. A jump over two
			// thresholds, such as 250 to 1050, matches only the first case, 300. With no threshold
			// crossed, the request is queued without a shortCode.
			switch(Game.instance.trophies)
			{
			case int trophies when trophiesBefore < 300 && trophies >= 300:
				requestAchievement.AddString("shortCode", "AR_TROPHIES_300");
				break;
			case int trophies when trophiesBefore < 1000 && trophies >= 1000:
				requestAchievement.AddString("shortCode", "AR_TROPHIES_1000");
				break;
			case int trophies when trophiesBefore < 2000 && trophies >= 2000:
				requestAchievement.AddString("shortCode", "AR_TROPHIES_2000");
				break;
			}
			GameClient.QueueEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", requestAchievement);
		}
	}
	
	/// <summary>
	/// Order matters: the map can only load after the match reply has filled downloadedMap and the
	/// enemy resources, and recording starts only once the map exists.
	/// </summary>
	private IEnumerator Start()
	{
		Initialize();
		
		// quick fix: we want the loader to load this level
		if (LevelLoader.instance == null)
		{
			// Reached when this scene is opened without the loader, for example straight from the
			// editor; server requests wait until the client is authenticated.
			yield return Application.LoadLevelAdditiveAsync("LoadingGui");
			while(GameClient.IsAuthenticated == false)
			{
				yield return null;
			}
		}
		
		// Returns only after PvpMatchResponse runs; an error reply leaves downloadedMap empty.
		yield return StartCoroutine(GetPvpMatch());
		// no enemy map came (an error reply): say so and go back to the village
		if (string.IsNullOrEmpty(downloadedMap))
		{
			AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", (ok) => LevelLoader.LoadLevel("Main", true), false);
			yield break;
		}
		yield return StartCoroutine(LoadMap());
		
		// start recording for demo and possible replay
		StartRecording("Player", "AI", false);
		
		yield return LevelLoader.LoadGui("AttackGui");
		
		// The tutorial runs only until its flag is set.
		if (Game.instance.GetFlag("onlineBattleTutorial") == null)
		{
			StartCoroutine(OnlineBattleTutorial());
		}
	}

	/// <summary>
	/// One earnStar event is sent per increase; if the rating goes from 0 to 2 within one frame, a
	/// single event with stars 2 is sent.
	/// </summary>
	private void Update()
	{
		UpdateBattle();

		// star changed. so send a event to server.
		if(starRating > _star)
		{
			Debug.Log("Earn A Star !!!");
			_star = starRating;
			var starInfo = new GSRequestData();
			starInfo.AddString("eventType", "earnStar");
			starInfo.AddNumber("stars", starRating);
			GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", starInfo);
		}
	}
	
	/// <summary>
	/// The flag is set only after the whole series completes, so if the coroutine stops early the
	/// tutorial shows again next time.
	/// </summary>
	IEnumerator OnlineBattleTutorial()
	{
		yield return Tutorial.DoTutorialSeries("onlinebattle", 6);
		Game.instance.SetFlag("onlineBattleTutorial");
	}
	
	IEnumerator OnlineBattleResultTutorial()
	{
		yield return Tutorial.DoTutorialSeries("onlineresult", 3);
		Game.instance.SetFlag("onlineResultTutorial");
	}

	/// <summary>
	/// Setting the shield expiry to now and telling the server ends the shield before matching.
	/// There is no timeout: the loop ends only when PvpMatchResponse clears the flag.
	/// </summary>
	IEnumerator GetPvpMatch()
	{
		Game.instance.shieldExpiry = System.DateTime.Now.ToString();
		Widget_Shield.refresh = true;
		GameClient.SendEventRequest("SHIELD_REMOVE");

		waitingForMatch = true;
		GameClient.SendEventRequest("PVP_MATCH");

		while(waitingForMatch)
			yield return null;
	}
	
	/// <summary>
	/// The flag is cleared first so that even error replies release GetPvpMatch; Start then sees
	/// the empty map and shows the alert.
	/// </summary>
	void PvpMatchResponse(GSData data)
	{
		waitingForMatch = false;
		if (data.GetBoolean("error") == true)
		{
			Debug.LogError(data.GetString("errorMessage"));
			return;
		}
		
		if (data.ContainsKey("enemy") == false)
		{
			Debug.LogError("Missing Enemy Data");
			return;
		}
		
		GSData enemy = data.GetObject("enemy");
		GSData mapData = enemy.GetObject("map");
		downloadedMap = mapData.JSON;
		opponentId = enemy.GetString("opponentId");

		// NPC opponents skip hero sync and all display, trophy and resource fields, which keep
		// their earlier values.
		var isNPC = data.GetBoolean("isNPC").Value;

		// Reset so a missing or non-integer value gives 0 instead of the previous opponent's
		// count.
		enemyTrophies = 0;
		if(data.ContainsKey("enemyTrophies"))
		{
			if(data.GetInt("enemyTrophies").HasValue)
			{
				enemyTrophies = data.GetInt("enemyTrophies").Value;
			}
		}

		if (!isNPC)
		{
			SyncHeroes(enemy);
			enemyDisplayName = data.GetString("anOpponentName");
			enemySecretary = data.GetString("enemySecretary");
			enemySecretaryLevel = (int)data.GetInt("enemySecretaryLevel");
			enemyLeagueName = data.GetString("enemyLeagueName");

			battleTrophiesWin = (int)data.GetInt("changeInTrophiesWin");
			battleTrophiesLose = (int)data.GetInt("changeInTrophiesLose");

			enemyGold = (float)data.GetFloat("enemyGold");
			enemyElixir = (float)data.GetFloat("enemyElixir");
			enemyDarkElixir = (float)data.GetFloat("enemyDarkElixir");

			enemyInfoReceived = true;
			Debug.Log ("OpponentName: " + enemyDisplayName);
		}
	}
	
	/// <summary>
	/// The list is cleared, then donated heroes go in first, then the opponent's own heroes.
	/// Numeric fields arrive as doubles and are truncated to int; leaderType is parsed by enum
	/// name.
	/// </summary>
	private void SyncHeroes(GSData data)
	{
		List<object> opponentHeroes = data.GetObjectList("opponentHeroes");
		List<object> donatedHeroes = data.GetObjectList ("donatedHeroes");
		heroes.Clear();
		if (donatedHeroes != null) {
			for (int i = 0; i < donatedHeroes.Count; i++) {
				Dictionary<string, object> hero = donatedHeroes [i] as Dictionary<string, object>;
				HeroInstance heroInstance = new HeroInstance ();
				// Each numeric field must be present and boxed as a double, or .Value throws and
				// the remaining heroes are not added.
				double uniqueId = (hero ["uniqueId"] as double?).Value;
				double altarId = (hero ["altarId"] as double?).Value;
				double experience = (hero ["experience"] as double?).Value;
				double level = (hero ["level"] as double?).Value;
				double synthCount = (hero ["synthCount"] as double?).Value;
				string characterId = hero ["characterId"] as string;
				double health = (hero ["health"] as double?).Value;
				string leaderType = hero ["leaderType"] as string;
				string donatedPlayerId = hero ["donatedPlayerId"] as string;
				heroInstance.uniqueId = (int)uniqueId;
				heroInstance.altarId = (int)altarId;
				heroInstance.experience = (int)experience;
				heroInstance.level = (int)level;
				heroInstance.synthCount = (int)synthCount;
				heroInstance.health = (float)health;
				heroInstance.characterId = characterId;
				heroInstance.leaderType = (LeaderType)System.Enum.Parse (typeof(LeaderType), leaderType);
				// Marks the hero as donated, so FinishBattle leaves it out of the defender report
				// and OnHeroSpawn treats it as a donated hero.
				heroInstance.isFromDonate = true;
				heroInstance.donatedPlayerId = donatedPlayerId;
				heroes.Add (heroInstance);
			}
		}
		if (opponentHeroes != null) {
			for (int i = 0; i < opponentHeroes.Count; i++) {
				Dictionary<string, object> hero = opponentHeroes [i] as Dictionary<string, object>;
				HeroInstance heroInstance = new HeroInstance ();
				double uniqueId = (hero ["uniqueId"] as double?).Value;
				double altarId = (hero ["altarId"] as double?).Value;
				double experience = (hero ["experience"] as double?).Value;
				double level = (hero ["level"] as double?).Value;
				double synthCount = (hero ["synthCount"] as double?).Value;
				string characterId = hero ["characterId"] as string;
				double health = (hero ["health"] as double?).Value;
				string leaderType = hero ["leaderType"] as string;
				double timeTillRevive = (hero ["timeTillRevive"] as double?).Value;
				heroInstance.uniqueId = (int)uniqueId;
				heroInstance.altarId = (int)altarId;
				heroInstance.experience = (int)experience;
				heroInstance.level = (int)level;
				heroInstance.synthCount = (int)synthCount;
				heroInstance.health = (float)health;
				heroInstance.characterId = characterId;
				heroInstance.leaderType = (LeaderType)System.Enum.Parse (typeof(LeaderType), leaderType);
				heroInstance.timeTillRevive = timeTillRevive;
				heroes.Add (heroInstance);
			}
		}
	}
	
	/// <summary>
	/// Only logs error replies; a good reply needs no action.
	/// </summary>
	private void PvpStartResponse(GSData data)
	{
		if (data.GetBoolean("error") == true)
		{
			Debug.LogError(data.GetString("errorMessage"));
			return;
		}
	}
	
	/// <summary>
	/// Experience is shown only for a battle with at least one star.
	/// </summary>
	public override bool shouldShowExpGet {
		get {
			return starRating != 0;
		}
	}

	/// <summary>
	/// The start request is sent only once, because the base StartBattle sets started.
	/// </summary>
	public override void StartBattle()
	{
		if(started == false)
		{
			var startData = new GSRequestData();
			startData.AddString("startTime", System.DateTime.Now.ToUniversalTime().ToString());
			GameClient.SendEventRequest("PVP_START", "startData", startData, false);
			base.StartBattle();
		}
	}
	
	/// <summary>
	/// Does nothing before the battle starts or after it has finished; finished is set near the
	/// end, so a second call is ignored.
	/// </summary>
	public override void FinishBattle()
	{
		if(!started || finished)
			return;
		
		var endData = new GSRequestData();
		endData.AddDate("finishTime", System.DateTime.Now);
		endData.AddNumber("duration", battleDuration);
		endData.AddNumber("stars", starRating);
		endData.AddNumber("gold", totalGold);
		endData.AddNumber("elixir", totalElixir);
		endData.AddNumber("darkElixir", totalDarkElixir);
		endData.AddNumber("damagePercent", damageRate);
		var jsonSpawnedTroops = new JSONClass();
		foreach(var pair in spawnedTroops)
		{
			jsonSpawnedTroops.Add(pair.troopUnitDefinition.idString, pair.count.ToString());
		}
		endData.AddString("spawnedTroops", jsonSpawnedTroops.ToString());

		// add exp for heroes.
		float givenExp = 0;
		bool winSet = false;
		// With baseExp 700: one star gives 175, two give 350, three give 700. Zero stars gives 0
		// and does not count as a win.
		switch(starRating)
		{
		case 1:
			givenExp = baseExp * 0.25f;
			winSet = true;
			break;
		case 2:
			givenExp = baseExp * 0.50f;
			winSet = true;
			break;
		case 3:
			givenExp = baseExp;
			winSet = true;
			break;
		}

		// give experience to secretary
		if (AttackUI.instance != null) {
			AttackUI.instance.SetExperience (Mathf.RoundToInt (givenExp));
		}

		if(winSet)
		{
			Game.instance.attackWonCount++;
			var requestAchievement = new GSRequestData();
			// Achievements are requested only when the win count equals 10, 100 or 1000 exactly.
			switch(Game.instance.attackWonCount)
			{
			case 10:
				requestAchievement.AddString("shortCode", "AR_WIN_ONLINE_10");
				break;
			case 100:
				requestAchievement.AddString("shortCode", "AR_WIN_ONLINE_100");
				break;
			case 1000:
				requestAchievement.AddString("shortCode", "AR_WIN_ONLINE_1000");
				break;
			}
			GameClient.QueueEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", requestAchievement);
		}

		// set spawned heroes exp
		for(int spawnHeroIndex = 0; spawnHeroIndex < spawnedHeroList.Count; spawnHeroIndex++)
		{
			// Replaces the baseExp value given at spawn with each hero's current experience.
			spawnedHeroList[spawnHeroIndex].exp = spawnedHeroList[spawnHeroIndex].hero.experience;
		}

		// Truncated to an int, so 175.6 is sent as 175.
		endData.AddNumber ("expForHero", (int)givenExp);
		
		var jsonXBows = new JSONArray();

		var jsonInfernoTowers = new JSONArray();

		foreach(var xBow in listXBows)
		{
			JSONClass jxbMap = new JSONClass();
			jxbMap.Add("uniqueId", new JSONData(xBow.gridObject.mapObject.uniqueId));
			jxbMap.Add("ammoLeft", new JSONData(xBow.rounds));
			jsonXBows.Add(jxbMap);
		}

		foreach(var infernoTower in listInfernoTowers)
		{
			JSONClass jInfernoMap = new JSONClass();
			jInfernoMap.Add("uniqueId", new JSONData(infernoTower.gridObject.mapObject.uniqueId));
			jInfernoMap.Add("ammoLeft", new JSONData(infernoTower.rounds));
			jsonInfernoTowers.Add(jInfernoMap);
		}
		
		endData.AddString("xbows", jsonXBows.ToString());
		endData.AddString("infernoTowers", jsonInfernoTowers.ToString());

		var jsonSpawnedHeroes = new JSONArray();

		foreach(var hero in spawnedHeroList)
		{
			JSONClass jsonHero = new JSONClass();
			jsonHero.Add("uniqueId", new JSONData(hero.hero.uniqueId));
			jsonHero.Add("characterId", new JSONData(hero.hero.characterId));
			jsonHero.Add("level", new JSONData(hero.hero.level));
			jsonHero.Add("health", new JSONData(hero.hero.health));
			// Revive time scales with missing health: max health 200 and health 50 give 0.75, so a
			// full revive time of 600 becomes 450.
			float percent = (hero.hero.maxHealth - hero.hero.health) / hero.hero.maxHealth;
			float reviveTime = percent * hero.hero.definition.GetReviveTime(hero.hero.level);
			jsonHero.Add("timeTillRevive", new JSONData(reviveTime));
			jsonSpawnedHeroes.Add (jsonHero);

			// save time till revive for game
			for (int i = 0; i < Game.instance.heroes.Count; i++) {
				if (Game.instance.heroes [i].uniqueId == hero.hero.uniqueId) {
					Game.instance.heroes [i].timeTillRevive = reviveTime;

					// set exp
					if (Game.instance.heroes [i].leaderType == LeaderType.Secretary) {
						// Secretaries get 1.5 times the exp, so 350 becomes 525; any hero's total
						// is then capped at expForLevelUp.
						Game.instance.heroes [i].experience += (int)(givenExp * 1.5f);
					} else {
						Game.instance.heroes [i].experience += (int)givenExp;
					}

					// set exp to cap value if exp got exceeded.
					if(Game.instance.heroes [i].experience > Game.instance.heroes[i].expForLevelUp)
						Game.instance.heroes [i].experience = Game.instance.heroes [i].expForLevelUp;
				}
			}
		}

		endData.AddString("spawnedHeroes", jsonSpawnedHeroes.ToString ());

		JSONClass jsonOnlineHeroes = new JSONClass ();

		// Reports the defending heroes placed on an altar, leaving out donated ones, keyed by
		// uniqueId with their end-of-battle health and revive time.
		foreach (HeroInstance hero in heroes) {
			if (hero.altarId != 0 && !hero.isFromDonate) {
				JSONClass info = new JSONClass ();
				info.Add ("health", new JSONData (hero.health));
				info.Add ("timeTillRevive", new JSONData ((hero.maxHealth - hero.health) / hero.maxHealth * hero.definition.GetReviveTime (hero.level)));
				jsonOnlineHeroes.Add (hero.uniqueId.ToString (), info);
			}
		}

		endData.AddString ("opponentHeroes", jsonOnlineHeroes.ToString ());

		Debug.Log (jsonOnlineHeroes.ToString ());

		endData.AddNumberList ("triggedTraps", triggedTraps);

		// Queued; the server's reply is handled by PvpEndResponse.
		GameClient.QueueEventRequest ("PVP_END", "endData", endData);
		finished = true;
		
		// Lets other listeners on the message bus react to the end of the battle.
		GameServices.messageBus.Post<GameMessage> (new GameMessage{type = GameMessage.Type.DidFinishBattle});
		
		if (Game.instance.GetFlag("onlineResultTutorial") == null)
		{
			StartCoroutine(OnlineBattleResultTutorial());
		}
	}
	
	public IEnumerator LoadMap()
	{
		yield return StartCoroutine(LoadMap(downloadedMap));
	}
	
	/// <summary>
	/// The grid and the totals are cleared before the enemy stores are set as available loot,
	/// because ClearMapObjects sets the available amounts to zero.
	/// </summary>
	public IEnumerator LoadMap(string mapString)
	{
		var node = JSON.Parse(mapString);
		_map = new Map(node);
		
		ClearMapObjects();

		availableGold = enemyGold;
		availableElixir = enemyElixir;
		availableDarkElixir = enemyDarkElixir;
		
		yield return StartCoroutine(CreateMapObjects());
	}

	protected override GridObject SpawnMapObject(MapObject mapObject)
	{
		GridObject obj = base.SpawnMapObject (mapObject);

		var resProducer = obj.GetComponent<ResourceProducer>();

		if (resProducer != null)
		{
			// Producers hold half of the map's stored amount: a value of 1000 in "resources" gives
			// 500, which is added to the matching addition total.
			resProducer.resource = mapObject.json ["resources"].AsFloat * 0.5f;

			switch (resProducer.resourceType)
			{
			case ResourceType.Gold:
				additionGold += resProducer.resource;
				break;
			case ResourceType.Elixir:
				additionElixir += resProducer.resource;
				break;
			case ResourceType.DarkElixir:
				additionDarkElixir += resProducer.resource;
				break;
			}
		}
		return obj;
	}

	IEnumerator CreateMapObjects()
	{
		// Every object is spawned within one frame; the coroutine never waits.
		foreach ( MapObject mapObject in _map)
		{
			SpawnMapObject(mapObject);
		}
		yield break;
	}
	
	void ClearMapObjects()
	{
		grid.Clear();
		totalGold = 0;
		totalElixir = 0;
		totalDarkElixir = 0;
		availableGold = 0;
		availableElixir = 0;
		availableDarkElixir = 0;
	}
	
	/// <summary>
	/// Places a new building at the grid point under the screen centre, using the construction time
	/// of its first level.
	/// </summary>
	private void AddNewMapObject(UnitDefinition buildingDef)
	{
		MapObject obj = new MapObject(5);
		obj.idString = buildingDef.idString;
		obj.constructionTime = buildingDef.levels[0].time;
		Vector3 pos = GetCenteredGridPoint();
		obj.x = pos.x;
		obj.y = pos.z;
		
		_map.Add(obj);
		SpawnMapObject(obj);
	}
	
	private Vector3 GetCenteredGridPoint()
	{
		Ray cameraRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		Vector3 gridPoint = RayToGridPoint(cameraRay);
		gridPoint.x = Mathf.Round(gridPoint.x);
		gridPoint.z = Mathf.Round(gridPoint.z);
		return gridPoint;
	}
	
	private Vector3 RayToGridPoint(Ray ray)
	{
		// Solves origin.y + t * direction.y = 0 to find where the ray meets the ground plane:
		// origin height 10 and direction y -0.5 give t = 20.
		float t = -ray.origin.y/ray.direction.y;
		Vector3 worldPoint = ray.GetPoint(t);
		return grid.transform.TransformPoint(worldPoint);
	}
	
	/// <summary>
	/// Each destroyed building reports the new damage percent; buildings with a producer or storage
	/// also report the running loot totals.
	/// </summary>
	protected override void OnBuildingDestroyed(Health health) 
	{
		base.OnBuildingDestroyed(health);
		var damageInfo = new GSRequestData();
		damageInfo.AddString("eventType", "damagePercentUpdate");
		damageInfo.AddNumber("damagePercent", damageRate);
		GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", damageInfo);
		
		ResourceProducer prod = health.GetComponent<ResourceProducer>();
		ResourceStorage storage = health.GetComponent<ResourceStorage>();
		if (prod != null || storage != null)
		{
			var resourceAwardInfo = new GSRequestData();
			resourceAwardInfo.AddString("eventType", "resourceAwardUpdate");
			resourceAwardInfo.AddNumber("gold", totalGold);
			resourceAwardInfo.AddNumber("elixir", totalElixir);
			resourceAwardInfo.AddNumber("darkElixir", totalDarkElixir);
			GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", resourceAwardInfo);
		}
	}
	
	protected override void OnStorageResourceAward(ResourceStorage storage, float amount) 
	{
		base.OnStorageResourceAward(storage, amount);
	}
	
	/// <summary>
	/// Reports the troop type, battle time and ground position, with the world z sent as y.
	/// </summary>
	protected override void OnTroopSpawn(UnitDefinition unitDefinition, Vector3 pt)
	{
		base.OnTroopSpawn(unitDefinition, pt);
		var troopType = unitDefinition.idString;
		var data = new GSRequestData();
		data.AddString("eventType", "spawnedTroop");
		data.AddString("troopType", troopType);
		data.AddNumber("time", battleDuration);
		data.AddNumber("x", pt.x);
		data.AddNumber("y", pt.z);
		GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", data);
	}

	/// <summary>
	/// A donated hero is removed from the player's own hero list and the server is told to remove
	/// it; every hero, donated or not, then sends a spawn event.
	/// </summary>
	protected override void OnHeroSpawn(Hero hero, Vector3 pt)
	{
		base.OnHeroSpawn(hero, pt);

		if (hero.hero.isFromDonate) {
			// Walks backwards so removing an entry does not skip the one after it.
			for (int i = Game.instance.heroes.Count - 1; i >= 0; i--) {
				if (Game.instance.heroes [i].donatedPlayerId == hero.hero.donatedPlayerId && Game.instance.heroes [i].uniqueId == hero.hero.uniqueId) {
					Game.instance.heroes.Remove (Game.instance.heroes[i]);
				}
			}
			var data = new GSRequestData ();
			data.AddNumber ("heroId", hero.hero.uniqueId);
			data.AddString ("characterId", hero.hero.characterId);
			data.AddNumber ("level", hero.hero.level);
			data.AddString ("donatedPlayerId", hero.hero.donatedPlayerId);
			GameClient.QueueEventRequest ("REMOVE_DONATED_HERO", "EVENT_DATA", data);
		}

		var spawnInfo = new GSRequestData();
		spawnInfo.AddString("eventType", "spawnedHero");
		spawnInfo.AddNumber("hero", hero.hero.uniqueId);
		spawnInfo.AddString ("characterId", hero.hero.characterId); 
		spawnInfo.AddNumber("level", hero.hero.level);
		spawnInfo.AddNumber("time", battleDuration);
		spawnInfo.AddNumber("x", pt.x);
		spawnInfo.AddNumber("y", pt.z);
		GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", spawnInfo);
	}
}
