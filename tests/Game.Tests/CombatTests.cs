/*
 * Checks the defence towers and the boss tower in an online battle against an NPC map whose troop
 * override supplies the units. Battle logs in, queues a PVP_MATCH reply carrying the map objects,
 * and loads the OnlinePlayerAttack scene. Place drops one unit through the controller and returns
 * the health of the newest Character. Time moves forward only through frames and seconds lines, so
 * the asserted hit points trace each tower's damage, cooldown, range and mode at known moments.
 */
using System.Linq;
using OBREZA;
using UnityEngine;
using Xunit;

/// <summary>The defence towers and the boss tower against units placed in an online battle.</summary>
public class CombatTests : World
{
	const string Controller = "OnlinePlayerAttack";

	/// <summary>An online battle on a map of the given objects; the troops come from the map's override.</summary>
	void Battle(string mapObjects)
	{
		player.Start();
		// The override allows 9 each of eno, buna and tru.
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40",
			"reply PVP_MATCH {\"scriptData\":{\"type\":\"PVP_MATCH\",\"isNPC\":true,\"enemy\":{\"opponentId\":\"npc\",\"map\":{\"type\":1,\"mapObjects\":["
			+ mapObjects + "],\"metadata\":{\"troopOverride\":\"true\",\"eno\":\"9\",\"buna\":\"9\",\"tru\":\"9\"}}}}}",
			"load " + Controller, "frames 10");
	}

	Health Place(string unit, float x, float y)
	{
		Run("call " + Controller + " PlaceUnit " + unit + " " + x + " " + y);
		// The new unit is taken as the last entry in Character.AllInstances, so units are placed
		// one at a time.
		return Character.AllInstances.Last().health;
	}

	[Fact]
	public void ArcherTowerTurnsToAPlacedTroopAndShootsItOnCooldownUntilItDies()
	{
		Battle("{\"idString\":\"archer_tower\",\"level\":1,\"x\":10,\"y\":10}");
		Health troop = Place("eno", 11.5f, 18);
		ArcherTower tower = Object.FindObjectOfType<ArcherTower>();
		Run("seconds 0.5");
		// An eno has 100 hit points. The first shot lands within half a second (100 - 11 = 89),
		// and the next comes a second later (78).
		Assert.Equal(89f, troop.hitpoints);
		Assert.True(Vector3.Distance(Vector3.forward, tower.archer.forward) < 1e-4f);
		Run("seconds 1");
		Assert.Equal(78f, troop.hitpoints);
		Run("seconds 10");
		// Every troop is dead by now, and the tower has itself taken damage.
		Assert.Empty(Character.AllInstances);
		Assert.True(tower.health.hitpoints < tower.health.maxHitpoints);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TowerUnderConstructionOrDeadStaysQuiet(bool underConstruction)
	{
		// The cannon is looked up as an ArcherTower. It stays silent either while under
		// construction for 60 seconds or after 1000 damage has killed it.
		Battle("{\"idString\":\"cannon\",\"level\":1,\"x\":10,\"y\":10,\"constructionTime\":" + (underConstruction ? 60 : 0) + "}");
		if (!underConstruction)
			Object.FindObjectOfType<ArcherTower>().health.Damage(1000, SpecialAttackType.None, 1);
		Health troop = Place("eno", 11.5f, 16);
		Run("seconds 3");
		Assert.Equal(100f, troop.hitpoints);
	}

	[Fact]
	public void XBowSpendsItsRoundsReloadsForElixirAndReachesByMode()
	{
		Battle("{\"idString\":\"xbow\",\"level\":1,\"x\":10,\"y\":10,\"ammoLeft\":3,\"xbowMode\":\"Ground\"},{\"idString\":\"gold_storage\",\"level\":1,\"x\":10,\"y\":24}");
		XBow xbow = OnlineBattleController.instance.listXBows.Single();
		Health troop = Place("eno", 11.5f, 24);
		Run("seconds 2");
		// Three rounds of 19 damage each give 100 - 57 = 43. The rounds are then spent, and a
		// reload costs 1000 elixir.
		Assert.Equal(100f - 3 * 19, troop.hitpoints);
		Assert.Equal(0f, xbow.rounds);
		Assert.Equal(1000f, xbow.reloadCost);

		// 999 elixir is short of 1000, so the reload fails, the rounds stay at 0 and the UI Error
		// sound plays.
		Run("push {\"data\":{\"type\":\"elixir\",\"value\":999}}", "frames 1", "call " + Controller + "/Grid/xbow(Clone) Reload");
		Assert.Equal(0f, xbow.rounds);
		Assert.Equal(999f, Game.instance.elixir);
		Assert.Equal("UI Error", MasterAudio.playedSounds.Last());

		// 2500 elixir pays the 1000 reload and leaves 1500. The reload also gives 1500 rounds in
		// AirAndGround mode.
		Run("push {\"data\":{\"type\":\"elixir\",\"value\":2500}}", "frames 1", "call " + Controller + "/Grid/xbow(Clone) SwitchMode",
			"call " + Controller + "/Grid/xbow(Clone) Reload", "seconds 2");
		Assert.Equal(1500f, Game.instance.elixir);
		Assert.Equal(XBow.Mode.AirAndGround, xbow.mode);
		Assert.Equal(1500f, xbow.rounds);
		Assert.Equal(43f, troop.hitpoints);
	}

	[Theory]
	[InlineData("SingleTarget", true)]
	[InlineData("MultiTarget", false)]
	public void InfernoBeamRampsOnlyInSingleTargetMode(string mode, bool ramps)
	{
		Battle("{\"idString\":\"inferno_tower\",\"level\":1,\"x\":10,\"y\":10,\"ammoLeft\":100,\"infernoMode\":\"" + mode + "\"}");
		Health troop = Place("tru", 11, 15);
		Run("frames 2");
		// After two frames the beam has its two end points.
		Assert.Equal(70f, troop.hitpoints);
		Assert.Equal(2, GameObject.Find(Controller + "/Grid/inferno_tower(Clone)/Beam0").GetComponent<LineRenderer>().positions.Count);
		Run("seconds 0.25");
		// Only SingleTarget mode takes the troop below 40 within the next quarter second. Either
		// way, 2 of the 100 rounds are spent.
		Assert.Equal(ramps, troop.hitpoints < 40f);
		Assert.Equal(98f, Object.FindObjectOfType<InfernoTower>().rounds);
	}

	[Fact]
	public void BossTowerTakesARandomHeroAndBombsAUnitInItsZone()
	{
		Battle("{\"idString\":\"boss_tower\",\"level\":2,\"x\":10,\"y\":10,\"properties\":{\"randomHero\":1},\"metadata\":{\"heroId\":\"none\"}}");
		BossTower tower = BossTower.bossTowers.Single();
		// A level 2 tower has 800 hit points, against 650 at level 1.
		Assert.Equal(800f, tower.health.hitpoints);
		// With randomHero set, heroId none is replaced by a real character id, and the spawned
		// altar hero uses that id.
		string heroId = tower.gridObject.mapObject.metadata["heroId"];
		Assert.Contains(CharacterDatabase.instance.characters, c => c.idString == heroId);
		Assert.Equal(heroId, tower.heroAltar.spawnedHero.hero.characterId);
		Health troop = Place("buna", 12, 16);
		Run("seconds 1");
		Assert.Equal(40f, troop.hitpoints);
	}

	[Fact]
	public void TakenokoBossTowerShowsItsHeroCutinWhileGameTimeStopsAsTheBattleStarts()
	{
		// Placing a unit starts the battle. The takenoko hero's cutin shows while GameTime.scale
		// is 0, time resumes within 0.3 seconds, and the view hides a second later.
		Battle("{\"idString\":\"boss_tower\",\"level\":1,\"x\":10,\"y\":10,\"isTakenoko\":true,\"metadata\":{\"heroId\":\"takenoko_b\"}}");
		Place("buna", 30, 30);
		GameObject view = GameObject.Find("AttackGui/Cutin/View");
		Assert.True(view.activeSelf);
		Assert.Equal("takenoko_b_main", view.GetComponent<UI2DSprite>().sprite2D.name);
		Assert.Equal(0f, GameTime.scale);
		Run("seconds 0.3");
		Assert.Equal(1f, GameTime.scale);
		Run("seconds 1");
		Assert.False(view.activeSelf);
	}

	[Fact]
	public void BossTowerParametersDefaultWhenAbsentAndClampBelowZero()
	{
		Battle("{\"idString\":\"boss_tower\",\"level\":1,\"x\":10,\"y\":10,\"properties\":{\"zoneAreaAttackRange\":-2},\"metadata\":{\"heroId\":\"akane\"}}");
		BossTower tower = BossTower.bossTowers.Single();
		MapObject mapObject = tower.gridObject.mapObject;
		// Absent properties take their defaults, and the negative zoneAreaAttackRange of -2 is
		// clamped to 0.
		Assert.Equal(new[] { 14f, 7f, 3f, 0f, 10f, 1f, 0.2f }, new[] { tower.singleTargetAttackRange, tower.areaAttackRange, tower.areaMinAttackRange,
			tower.zoneAreaAttackRange, tower.skillAttackRange, tower.skillAttackMultiplier, tower.skillRequirementMultiplier });
		// The defaulted skillRequirementMultiplier is present as a property of the map object.
		Assert.True(mapObject.HasNonUnitProperty("skillRequirementMultiplier"));
		Assert.False(tower.randomHero);
		Assert.Equal("akane", tower.heroAltar.spawnedHero.hero.characterId);
		Assert.Equal("BossTowerZenmetsu", tower.skillName);
		Assert.IsType<BossTowerZenmetsu>(tower.skill);
		Assert.Equal(650f, tower.health.maxHitpoints);
	}

	[Fact]
	public void DefaultSkillStrikesEveryUnitInSkillRangeOnceTheTowerIsLow()
	{
		Battle("{\"idString\":\"boss_tower\",\"level\":1,\"x\":10,\"y\":10,\"metadata\":{\"heroId\":\"akane\"}}");
		BossTower tower = BossTower.bossTowers.Single();
		Vector3 centre = tower.transform.position;
		// Past the mortar's reach but inside the skill's, and past the skill's.
		Health near = Place("eno", centre.x, centre.z + 9), far = Place("eno", centre.x, centre.z + 13);
		Run("seconds 0.1");
		Assert.False(tower.skill.conditionsMet);
		// 520 damage leaves 130 of 650 hit points, which is exactly 0.2 of the maximum, so the
		// skill's conditions now hold.
		tower.health.Damage(520, SpecialAttackType.None, 1);
		Assert.True(tower.skill.conditionsMet);
		Run("seconds 0.5");
		// The near unit, 9 away, is within the skill range of 10 and drops 55 to 45. The far unit,
		// 13 away, is untouched.
		Assert.Equal((45f, 100f), (near.hitpoints, far.hitpoints));
	}

	[Theory]
	[InlineData(null)]
	[InlineData("BossTowerBomb")]
	public void BossTowerPicksNearestRotatesAbilitiesAndPutsItsSkillFirst(string skill)
	{
		Battle("{\"idString\":\"boss_tower\",\"level\":1,\"x\":10,\"y\":10,\"metadata\":{\"heroId\":\"akane\""
			+ (skill != null ? ",\"skillName\":\"" + skill + "\"" : "") + "}}");
		BossTower tower = BossTower.bossTowers.Single();
		Health far = Place("eno", 12, 20), near = Place("eno", 12, 18.5f);
		// The near unit is 8.5 from the tower and the far one 10, so the first ability targets
		// near.
		Assert.Same(near.gameObject, tower.abilities[0].FindSingleTarget().gameObject);
		Run("seconds 1.2");
		Assert.Equal(100f, near.hitpoints);
		Run("seconds 0.4");
		// Nobody is in the bomb's zone, so the rotation goes on to the mortar, which lands on the ring band a second
		// after the attack event (the default skill waits for the tower to be low); a skill whose conditions hold
		// instead fires whenever it is ready and the abilities wait.
		Assert.Equal(skill == null ? 45f : 100f, near.hitpoints);
		Assert.Equal(near.hitpoints, far.hitpoints);
		// When skillName is missing, the skill defaults to BossTowerZenmetsu.
		Assert.Equal(skill ?? "BossTowerZenmetsu", tower.skill.GetType().Name);
	}
}
