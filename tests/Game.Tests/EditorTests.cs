/*
 * Exercises the map editor scene: placing and committing buildings, the hero, altar and boss tower
 * panels, and saving and loading maps through a temp file. The constructor fails the login check
 * and loads MapEditor, so each case starts on a new, empty 40-wide map. Place spawns and commits
 * in one step, and Placed expects exactly one grid object for a unit id. Each case compares the
 * map data, the grid objects and the panel widgets against one another.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The map editor (GameEditorController and its panels in EditorGui).</summary>
public class EditorTests : World
{
	const string Boss = "EditorGui/BossTowerPanel/", Heroes = "EditorGui/PlayerHeroPanel/Heroes/", Altars = "EditorGui/AltarPanel/Heroes/";
	/// <summary>
	/// A fresh temp path per instance, used by SaveMap and LoadMap.
	/// </summary>
	readonly string file = Path.GetTempFileName();

	public EditorTests()
	{
		player.Start();
		Run("fail LoginCheck {}", "load MapEditor", "frames 2");
	}

	static Map map { get { return GameEditorController.instance.map; } }

	static GridObject Placed(string id)
	{
		return Object.FindObjectsOfType<GridObject>().Single(g => g.unitId == id);
	}

	string Place(string id)
	{
		// Returns Run's output text, which a failed call reports as an error line.
		return Run("call MapEditor SpawnBuilding " + id + " true", "call MapEditor CommitBuilding", "frames 1");
	}

	[Fact]
	public void NewMapPlacesBuildingsAndHeroesSavesAndLoadsBack()
	{
		Assert.Equal((40, 0), (map.width, map.mapObjects.Count));
		Place("boss_tower");
		// The cancelled cannon leaves nothing pending, so the later CommitBuilding adds no object.
		Run("call MapEditor SpawnBuilding cannon true", "call MapEditor CancelBuilding", "frames 1");
		Run("call MapEditor CommitBuilding");
		Assert.Single(map.mapObjects);
		// Ticking yui and levelling once gives level 2 in the map's heroes, while the game's own
		// hero list stays empty.
		Run("call \"" + Heroes + "03 yui\" OnClick", "call \"" + Heroes + "03 yui\" LevelUp", "call MapEditor SaveMap " + file);
		Assert.Empty(Game.instance.heroes);

		Run("load MapEditor", "frames 2");
		// A missing file returns an error text and loads nothing.
		Assert.StartsWith("error: Could not find", Run("call MapEditor LoadMap " + file + ".missing"));
		Run("call MapEditor LoadMap " + file, "frames 1");
		MapObject tower = Assert.Single(map.mapObjects);
		// A committed boss tower lands at 18, 18 at level 1.
		Assert.Equal(("boss_tower", 1, 18f, 18f), (tower.idString, tower.level, tower.x, tower.y));
		Assert.Same(tower, Placed("boss_tower").mapObject);
		Assert.DoesNotContain(Object.FindObjectsOfType<GridObject>(), g => g.unitId == "cannon");
		HeroInstance yui = Assert.Single(map.heroes);
		Assert.Equal(("yui", 2, 1), (yui.characterId, yui.level, yui.altarId));
		Assert.True(GameObject.Find(Heroes + "03 yui").GetComponent<UIToggle>().value);
	}

	[Fact]
	public void BossTowerPanelShowsDefaultsThatAreSavedAndWritesWhatParses()
	{
		Run("call MapEditor SpawnBuilding boss_tower true", "frames 1");
		BossTower boss = Placed("boss_tower").GetComponent<BossTower>();
		// Even before commit, the spawned tower has 650 hit points and a BossTowerZenmetsu
		// component.
		Assert.Equal((650f, true), (boss.health.hitpoints, boss.GetComponent<BossTowerZenmetsu>() != null));
		Run("call MapEditor CommitBuilding", "frames 1");
		// PlayForward plus 1.1 seconds lets the panel tween in before its inputs are read.
		Run("call \"MapEditor/Grid/boss_tower(Clone)\" OnClick", "call EditorGui/BossTowerPanel PlayForward", "seconds 1.1");
		string[] shown = { "HitPoints", "AttackPower", "SingleAttackRange", "AreaAttackRange", "AreaAttackMinRange", "ZoneAttackRange",
			"SkillRange", "SkillMultiplier", "SkillCondition", "SpriteFrame", "SkillName" };
		Assert.Equal(new[] { "650", "55", "14", "7", "3", "3", "10", "1", "0.2", "0", "BossTowerZenmetsu" },
			shown.Select(n => GameObject.Find(Boss + n).GetComponent<UIInput>().value));
		MapObject tower = Placed("boss_tower").mapObject;
		// The defaults shown in the panel are also stored on the map object.
		Assert.Equal(14f, tower["singleTargetAttackRange"]);
		Assert.False(GameObject.Find(Boss + "RandomizeHero").GetComponent<UIToggle>().value);

		// 12.5 parses and is written, and abc leaves the range at 14. -4 is clamped to 0,
		// AttackPower stays 55 despite 999, and RandomizeHero is stored as 1.
		Run("set " + Boss + "AreaAttackRange 12.5", "set " + Boss + "SingleAttackRange abc", "set " + Boss + "SkillRange -4",
			"set " + Boss + "AttackPower 999", "set " + Boss + "SkillName BossTowerBomb", "set " + Boss + "RandomizeHero true");
		Assert.Equal((12.5f, 14f, 0f, 55f, "BossTowerBomb", true), (boss.areaAttackRange, boss.singleTargetAttackRange, boss.skillAttackRange,
			boss.attackPower, boss.skillName, boss.randomHero));
		Assert.Equal(1f, tower["randomHero"]);
	}

	[Fact]
	public void AltarTakesTheTickedHeroAtItsLevelAndShowsItWhenSelectedAgain()
	{
		Place("hero_altar");
		// Ticking kaede and then hina leaves only hina on the altar, at level 1, and unticks
		// kaede. Altar heroes are not added to the map's heroes.
		Run("call \"MapEditor/Grid/hero_altar(Clone)\" OnClick", "call \"" + Altars + "06 kaede\" LevelUp", "call \"" + Altars + "06 kaede\" LevelUp",
			"set \"" + Altars + "06 kaede\" true", "set \"" + Altars + "02 hina\" true");
		HeroAltar altar = Placed("hero_altar").GetComponent<HeroAltar>();
		Assert.Equal(("hina", "1"), (altar.heroInstance.characterId, altar.GetComponent<GridObject>().mapObject.metadata["heroLevel"]));
		Assert.False(GameObject.Find(Altars + "06 kaede").GetComponent<UIToggle>().value);
		Assert.Empty(map.heroes);

		Place("hero_altar");
		GridObject first = altar.GetComponent<GridObject>();
		first.mapObject.metadata["heroId"] = "kaede";
		// An unparsable heroLevel of x falls back to level 1 when the altar is selected again.
		first.mapObject.metadata["heroLevel"] = "x";
		first.SendMessage("OnClick");
		Run("call EditorGui/AltarPanel UpdateSelection");
		Assert.True(GameObject.Find(Altars + "06 kaede").GetComponent<UIToggle>().value);
		Assert.Equal(("kaede", 1), (altar.heroInstance.characterId, altar.heroInstance.level));
	}

	[Fact]
	public void HeroGridFollowsTheLoadedMapClampsLevelsAndKeepsHeroOverride()
	{
		// The file holds rin at level 6 with uniqueId 5 and heroOverride True.
		File.WriteAllText(file, "{\"type\":3,\"width\":40,\"height\":40,\"mapObjects\":[],\"heroes\":[{\"uniqueId\":5,\"altarId\":5,\"characterId\":\"rin\",\"level\":6}]," +
			"\"metadata\":{\"heroOverride\":\"True\"}}");
		Run("call MapEditor LoadMap " + file, "frames 1");
		UIToggle rin = GameObject.Find(Heroes + "04 rin").GetComponent<UIToggle>(), over = GameObject.Find("EditorGui/PlayerHeroPanel/Override").GetComponent<UIToggle>();
		Assert.True(rin.value && over.value);
		Assert.Equal("Lv 06", GameObject.Find(Heroes + "04 rin/Level").GetComponent<UILabel>().text);
		Assert.Same(map.heroes[0], rin.GetComponent<MapEditHeroToggle>().hero);
		Assert.Single(map.heroes);

		// Akane's input of 9 is clamped to 5, and akane gets uniqueId 6. Unticking rin leaves one
		// hero, and the Override click stores False.
		Run("set \"" + Heroes + "00 akane/LevelInput\" 9", "call \"" + Heroes + "00 akane\" OnClick", "call \"" + Heroes + "04 rin\" OnClick",
			"call EditorGui/PlayerHeroPanel/Override OnClick");
		HeroInstance akane = Assert.Single(map.heroes);
		Assert.Equal(("akane", 5, 6), (akane.characterId, akane.level, akane.uniqueId));
		Assert.Equal("False", map.metadata["heroOverride"]);
		Assert.Empty(Game.instance.heroes);
	}
}
