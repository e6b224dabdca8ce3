/*
 * Drives the online attack through the test host: each test queues backend replies or pushes,
 * calls scene objects, and steps frames or seconds with Run, then checks the requests taken from
 * Backend and the game state. The constructor starts the player, answers the login check and runs
 * 40 frames, then drains what was sent, so each test sees only its own requests. Match loads Bob's
 * map with the six buildings of Buildings into the attack grid. Destroy knocks buildings down
 * through their Health. Finish ends the battle and returns the endData of the one PVP_END request.
 */
using System;
using System.Globalization;
using System.Linq;
using GameSparks;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The online battle from the match to its end, the battle replay, and the rules they rest on.</summary>
public class BattleTests : World
{
	/// <summary>
	/// Buildings are found under this path by their idString plus "(Clone)", as Destroy and the
	/// loot test build the names.
	/// </summary>
	const string Grid = "OnlinePlayerAttack/Grid/";
	// A town hall (level 3) and two storages holding loot, a gold mine with collected gold, a wall and an X-Bow.
	const string Buildings = "[{\"uniqueId\":1,\"idString\":\"town_hall\",\"level\":3,\"x\":10,\"y\":10,\"properties\":{\"gold\":300}}," +
		"{\"uniqueId\":2,\"idString\":\"gold_storage\",\"level\":1,\"x\":2,\"y\":2,\"properties\":{\"gold\":1000}}," +
		"{\"uniqueId\":3,\"idString\":\"elixir_storage\",\"level\":1,\"x\":20,\"y\":2,\"properties\":{\"elixir\":500}}," +
		"{\"uniqueId\":4,\"idString\":\"gold_mine\",\"level\":1,\"x\":2,\"y\":20,\"resources\":400}," +
		"{\"uniqueId\":5,\"idString\":\"walls\",\"level\":1,\"x\":8,\"y\":8}," +
		"{\"uniqueId\":6,\"idString\":\"xbow\",\"level\":1,\"x\":16,\"y\":4,\"ammoLeft\":100}]";

	public BattleTests()
	{
		player.Start();
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40");
		Backend.TakeSent();
	}

	/// <summary>
	/// Takes what was sent since the last take, one request per line, so a call made only to drain
	/// earlier traffic keeps later asserts clean.
	/// </summary>
	static string Sent() { return string.Join("\n", Backend.TakeSent()); }

	/// <summary>
	/// Reads a value by its dotted path through the host and trims the surrounding whitespace, so
	/// it compares directly with plain strings such as "True".
	/// </summary>
	string Get(string path) { return Run("get " + path).Trim(); }

	static OnlineBattleController Battle { get { return OnlineBattleController.instance; } }

	/// <summary>
	/// Builds a 40 by 40 map of type 1 from Buildings, with the given heroes and metadata;
	/// overrides such as troopOverride or heroOverride travel in the metadata.
	/// </summary>
	static string MapJson(string metadata = "{}", string heroes = "[]")
	{
		return "{\"type\":1,\"width\":40,\"height\":40,\"mapObjects\":" + Buildings + ",\"heroes\":" + heroes + ",\"metadata\":" + metadata + "}";
	}

	/// <summary>The match reply for the enemy Bob, then find match on the main screen: the battle scene with the enemy's map.</summary>
	void Match(string metadata = "{}")
	{
		// The first test reads these numbers back: 812 enemy trophies, 12 trophies for a win and
		// 2000 enemy gold; 35 frames run after FindMatch before anything is checked.
		Run("reply PVP_MATCH {\"scriptData\":{\"type\":\"PVP_MATCH\",\"isNPC\":false,\"enemy\":{\"opponentId\":\"p2\",\"map\":" + MapJson(metadata) +
			",\"opponentHeroes\":[{\"uniqueId\":21,\"altarId\":1,\"experience\":0,\"level\":1,\"synthCount\":0,\"characterId\":\"sora\",\"health\":300," +
			"\"leaderType\":\"None\",\"timeTillRevive\":0}]},\"enemyTrophies\":812,\"anOpponentName\":\"Bob\",\"enemySecretary\":\"sora\"," +
			"\"enemySecretaryLevel\":2,\"enemyLeagueName\":\"Bronze\",\"changeInTrophiesWin\":12,\"changeInTrophiesLose\":-8,\"enemyGold\":2000," +
			"\"enemyElixir\":1500,\"enemyDarkElixir\":0}}", "call \"UI Root\" FindMatch", "frames 35");
	}

	static HeroInstance AddHero(int uniqueId, string characterId, int level, LeaderType leaderType)
	{
		// The hero is healed to full before it joins Game.instance.heroes, and PlaceUnit later
		// picks it by uniqueId, as "PlaceUnit 7 5 5" does.
		var hero = new HeroInstance { uniqueId = uniqueId, characterId = characterId, level = level, leaderType = leaderType };
		hero.FullHeal();
		Game.instance.heroes.Add(hero);
		return hero;
	}

	static void Destroy(params string[] buildings)
	{
		// Deals 1e6 damage to each named building; a name with no match under Grid makes Find
		// return null, and the call then throws.
		foreach (string building in buildings)
			GameObject.Find(Grid + building + "(Clone)").GetComponent<Health>().Damage(1e6f, SpecialAttackType.None, 1f);
	}

	/// <summary>Finishes the battle and gives the PVP_END data sent.</summary>
	JSONNode Finish()
	{
		Run("call OnlinePlayerAttack FinishBattle", "frames 20");
		// Single fails unless exactly one PVP_END request was sent; every other request taken here
		// is dropped.
		string end = Backend.TakeSent().Single(s => s.StartsWith("LogEventRequest PVP_END "));
		return JSON.Parse(end.Substring("LogEventRequest PVP_END ".Length))["endData"];
	}

	[Fact]
	public void OnlineBattleFromTheMatchToItsEndAndTheLeagueBonus()
	{
		// Three matu are in the army and all three are placed below, so the troop count must fall
		// to 0.
		Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("matu"), 3);
		HeroInstance akane = AddHero(7, "akane", 2, LeaderType.Secretary);
		Match();
		Assert.Contains("LogEventRequest PVP_MATCH {}", Sent());
		Assert.Equal(("Bob", 812, 12, 2000f), (Battle.enemyDisplayName, Battle.enemyTrophies, Battle.battleTrophiesWin, Battle.enemyGold));
		// One grid child per map object: six entries in Buildings give six children.
		Assert.Equal(6, GameObject.Find("OnlinePlayerAttack/Grid").transform.childCount);
		Assert.Equal("2000", Run("get OnlineBattleController.instance.availableGold").Trim());
		Assert.NotNull(GameObject.Find("AttackGui/Cutin"));

		// The troops are placed by unit id and the hero by its uniqueId 7; PVP_START must come
		// first, ahead of the spawn events, which carry time 0.
		Run("call OnlinePlayerAttack PlaceUnit matu 18 8", "call OnlinePlayerAttack PlaceUnit matu 15 8", "call OnlinePlayerAttack PlaceUnit matu 20 7",
			"call OnlinePlayerAttack PlaceUnit 7 5 5", "frames 12");
		string sent = Sent();
		Assert.StartsWith("LogEventRequest PVP_START", sent);
		Assert.Contains("PVP_EVENT {\"EVENT_DATA\":{\"eventType\":\"spawnedTroop\",\"troopType\":\"matu\",\"time\":0,\"x\":15,\"y\":8}}", sent);
		Assert.Contains("PVP_EVENT {\"EVENT_DATA\":{\"eventType\":\"spawnedHero\",\"hero\":7,\"characterId\":\"akane\",\"level\":2,\"time\":0,\"x\":5,\"y\":5}}", sent);
		Assert.Equal(0, Game.instance.GetTroops(UnitDatabase.instance.GetUnitById("matu")));

		// After 60 seconds the battle must report full damage, a damagePercent of 1, and three
		// stars.
		Run("seconds 60");
		sent = Sent();
		Assert.Contains("{\"eventType\":\"damagePercentUpdate\",\"damagePercent\":1}", sent);
		Assert.Contains("{\"eventType\":\"earnStar\",\"stars\":3}", sent);

		JSONNode end = Finish();
		// With everything destroyed, the end data must give 3 stars, damage 1, 1500 gold and 500
		// elixir, rounded from floats.
		Assert.Equal((3, 1f, 1500, 500), (end["stars"].AsInt, end["damagePercent"].AsFloat, (int)Math.Round(end["gold"].AsFloat), (int)Math.Round(end["elixir"].AsFloat)));
		Assert.Equal("{\"matu\":\"3\"}", (string)end["spawnedTroops"]);
		// The regex allows 10 to 99 ammo for the X-Bow, which starts at 100, so it must have fired
		// but not run dry.
		Assert.Matches("^\\[{\"uniqueId\":6,\"ammoLeft\":[1-9][0-9]}]$", (string)end["xbows"]);
		Assert.Equal(300, end["expForHero"].AsInt);
		Assert.Equal(7, JSON.Parse(end["spawnedHeroes"])[0]["uniqueId"].AsInt);
		// The 300 experience given is also credited to akane and shown on the Experience label.
		Assert.Equal(300, akane.experience);
		Assert.Equal("300", GameObject.Find("AttackGui/Experience").GetComponent<UILabel>().text);

		Game.instance.trophies = 290;
		// 290 trophies plus the 12 pushed make 302, which crosses 300, so a RANK_UPDATE and the
		// AR_TROPHIES_300 achievement must follow; the league bonus lands as 500 gold, 400 elixir
		// and 10 dark elixir.
		Run("push {\"data\":{\"type\":\"PVP_END\",\"playerLeagueRank\":{\"resourceBonus\":{\"gold\":500,\"elixir\":400,\"darkElixir\":10}},\"trophiesForPlayer\":12}}", "frames 3");
		Assert.Equal((500f, 400f, 10f, 302), (Game.instance.gold, Game.instance.elixir, Game.instance.darkElixir, Game.instance.trophies));
		sent = Sent();
		Assert.Contains("LogEventRequest RANK_UPDATE {\"TROPHIES\":302", sent);
		Assert.Contains("REWARD_ACHIEVEMENTS {\"EVENT_DATA\":{\"shortCode\":\"AR_TROPHIES_300\"}}", sent);
	}

	[Fact]
	public void MatchReplyWithAnErrorStopsThere()
	{
		// An error reply leaves only SHIELD_REMOVE and PVP_MATCH sent, with no enemy info and an
		// empty grid, and shows the alert.
		Run("reply PVP_MATCH {\"scriptData\":{\"type\":\"PVP_MATCH\",\"error\":true,\"errorMessage\":\"no opponent\"}}", "call \"UI Root\" FindMatch", "frames 35");
		Assert.Equal("LogEventRequest SHIELD_REMOVE {}\nLogEventRequest PVP_MATCH {}", Sent());
		Assert.False(Battle.enemyInfoReceived);
		Assert.Equal(0, GameObject.Find("OnlinePlayerAttack/Grid").transform.childCount);
		Assert.Equal("エラー", GameObject.Find("LevelLoader/AlertPanel").GetComponent<AlertPanel>().titleLabel.text);
		// Confirming the alert and running 40 frames must bring the game back to the Main level.
		Run("call LevelLoader/AlertPanel Ok", "frames 40");
		Assert.Equal("Main", Get("Application.loadedLevelName"));
	}

	[Fact]
	public void ReplayPlaysTheRecordedEventsAtTheirTimesThenFinishes()
	{
		// The events fall at 1, 2.5 and 4 seconds within a duration of 6, which the steps below
		// bracket.
		string events = "[{\"eventType\":\"spawnedTroop\",\"troopType\":\"buna\",\"time\":1,\"x\":3,\"y\":4}," +
			"{\"eventType\":\"spawnedHero\",\"hero\":7,\"characterId\":\"akane\",\"level\":2,\"time\":2.5,\"x\":5,\"y\":5}," +
			"{\"eventType\":\"heroUseSkill\",\"uniqueId\":7,\"time\":4}]";
		string map = MapJson("{\"heroOverride\":\"true\"}", "[{\"uniqueId\":7,\"characterId\":\"akane\",\"level\":2,\"health\":340}]");
		Run("reply BATTLE_REPLAY {\"scriptData\":{\"type\":\"BATTLE_REPLAY\",\"battleInstance\":{\"events\":" + events +
			",\"duration\":6,\"gold\":1300,\"elixir\":0,\"map\":" + map + "}}}",
			"set \"UI Root/MailPanel/MailEntry.battleId\" b1", "call \"UI Root/MailPanel/MailEntry\" Replay", "frames 2");
		Assert.Equal("LogEventRequest BATTLE_REPLAY {\"EVENT_DATA\":{\"battleId\":\"b1\"}}", Sent());
		Assert.Equal(6, GameObject.Find("BattleReplay/Grid").transform.childCount);
		// The replay's 1300 gold doubles to a maxGold of 2600.
		Assert.Equal(2600f, Game.instance.villageInfoSource.maxGold);

		// Time adds up across the steps: 0.9 seconds shows no troop yet, 1.1 shows the buna due at
		// 1, and 2.6 shows hero 7 due at 2.5.
		Run("seconds 0.9");
		Assert.Empty(Character.AllInstances);
		Run("seconds 0.2");
		Assert.Equal("buna(Clone)", Assert.Single(Character.AllInstances).name);
		Run("seconds 1.5");
		Hero hero = UnityEngine.Object.FindObjectOfType<Hero>();
		Assert.Equal(7, hero.hero.uniqueId);
		// At 5.1 seconds the replay has not finished; at 6.1 it has passed its duration of 6.
		Run("seconds 2.5");
		Assert.Equal("False", Get("BattleReplayController.instance.finished"));
		Run("seconds 1");
		Assert.Equal("True", Get("BattleReplayController.instance.finished"));
	}

	/// <summary>
	/// Walls do not count, so each of the five other buildings is worth 0.2 damage; the town hall
	/// alone gives one star, three buildings (0.6) give one, the town hall with two others gives
	/// two, and all five give three.
	/// </summary>
	[Theory]
	[InlineData("town_hall", 0.2f, 1)]
	[InlineData("walls,gold_storage", 0.2f, 0)]
	[InlineData("gold_storage,elixir_storage,gold_mine", 0.6f, 1)]
	[InlineData("town_hall,gold_storage,elixir_storage", 0.6f, 2)]
	[InlineData("town_hall,gold_storage,elixir_storage,gold_mine,xbow", 1f, 3)]
	public void StarsComeFromHalfTheBuildingsTheTownHallAndAllOfThemWallsLeftOut(string destroyed, float damage, int stars)
	{
		Match();
		Destroy(destroyed.Split(','));
		// damageRate comes back as text, so the expected float is formatted with the invariant
		// culture to match it.
		Assert.Equal((damage.ToString(CultureInfo.InvariantCulture), stars), (Get("OnlineBattleController.instance.damageRate"), Battle.starRating));
	}

	[Fact]
	public void LootIsTakenAsBuildingsAreDamagedAndReportedWhenTheyFall()
	{
		Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("buna"), 1);
		Match();
		Run("call OnlinePlayerAttack PlaceUnit buna 39 39", "frames 3");
		Sent();
		// A quarter of the storage's hitpoints must not send resourceAwardUpdate; the update only
		// comes once buildings fall.
		Health storage = GameObject.Find(Grid + "gold_storage(Clone)").GetComponent<Health>();
		storage.Damage(storage.maxHitpoints / 4, SpecialAttackType.None, 1f);
		Run("frames 3");
		Assert.DoesNotContain("resourceAwardUpdate", Sent());
		Destroy("gold_storage", "gold_mine");
		Run("frames 6");
		// Destroying the storage and the mine reports 1200 gold and no elixir, and the end data
		// repeats those amounts.
		Assert.Contains("{\"eventType\":\"resourceAwardUpdate\",\"gold\":1200,\"elixir\":0,\"darkElixir\":0}", Sent());
		Destroy("walls", "xbow");
		Run("frames 6");
		// Walls and the X-Bow hold no loot, so their fall sends no further update.
		Assert.DoesNotContain("resourceAwardUpdate", Sent());
		JSONNode end = Finish();
		Assert.Equal((1200f, 0f), (end["gold"].AsFloat, end["elixir"].AsFloat));
	}

	[Theory]
	[InlineData("town_hall", 75, 100, 75, 1)]
	[InlineData("walls", 0, 0, 0, 0)]
	public void HeroExperienceFollowsTheStarsAndTheSecretaryGetsHalfAgainCapped(string destroyed, int given, int secretaryExp, int otherExp, int wins)
	{
		HeroInstance secretary = AddHero(7, "akane", 1, LeaderType.Secretary), other = AddHero(8, "sora", 3, LeaderType.None);
		Match();
		// No frames run between placing the heroes and destroying the buildings.
		Run("call OnlinePlayerAttack PlaceUnit 7 39 39", "call OnlinePlayerAttack PlaceUnit 8 39 38");
		Destroy(destroyed);
		JSONNode end = Finish();
		Assert.Equal((given, secretaryExp, otherExp, wins), (end["expForHero"].AsInt, secretary.experience, other.experience, Game.instance.attackWonCount));
		UILabel label = OBREZA.UI.AttackUI.instance.experienceLabel;
		// The label shows the experience given and is visible only when the battle was won.
		Assert.Equal((given.ToString(), wins == 1), (label.text, label.gameObject.activeSelf));
	}

	[Fact]
	public void AMapThatOverridesTroopsGivesTheirCountsAndLevels()
	{
		Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("matu"), 5);
		// The map supplies one matu at level 2, so only the first of the two placements spawns,
		// and it spawns at level 2.
		Match("{\"troopOverride\":\"true\",\"matu\":\"1\",\"matu_level\":\"2\"}");
		Run("call OnlinePlayerAttack PlaceUnit matu 39 39", "call OnlinePlayerAttack PlaceUnit matu 39 38", "frames 6");
		Assert.Equal(1, Sent().Split('\n').Count(s => s.Contains("spawnedTroop")));
		Assert.Equal(2, Assert.Single(Character.AllInstances).level);
		// The map's matu count drops to "0" while the army's 5 stay, so the troops came from the
		// map and not from the army.
		Assert.Equal(("0", 5), (Battle.map.metadata["matu"], Game.instance.GetTroops(UnitDatabase.instance.GetUnitById("matu"))));
	}

	[Fact]
	public void LeagueBonusComesOnlyWithARankAndTrophyMarksEarnAchievements()
	{
		Match();
		Game.instance.trophies = 288;
		// A push without playerLeagueRank leaves both gold and trophies as they were.
		Run("push {\"data\":{\"type\":\"PVP_END\",\"trophiesForPlayer\":12}}", "frames 3");
		Assert.Equal((0f, 288), (Game.instance.gold, Game.instance.trophies));
		// With a rank, the 50 gold bonus arrives and 288 plus 12 reaches exactly 300, which earns
		// AR_TROPHIES_300.
		Run("push {\"data\":{\"type\":\"PVP_END\",\"playerLeagueRank\":{\"resourceBonus\":{\"gold\":50,\"elixir\":0,\"darkElixir\":0}},\"trophiesForPlayer\":12}}", "frames 6");
		Assert.Equal((50f, 300), (Game.instance.gold, Game.instance.trophies));
		Assert.Contains("REWARD_ACHIEVEMENTS {\"EVENT_DATA\":{\"shortCode\":\"AR_TROPHIES_300\"}}", Sent());
	}
}
