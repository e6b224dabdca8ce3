/*
 * Exercises the Game, Map, MapObject and HeroInstance model directly, with no UI calls. Resource
 * and troop spending, file-backed flags, map JSON round trips, level-based unit properties and
 * hero JSON reading are each checked on inline input.
 */
using System.IO;
using OBREZA;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The data model the game rests on: charging, troops, flags, maps, unit properties and heroes.</summary>
public class ModelTests : World
{
	static UnitDefinition Unit(string id) { return UnitDatabase.instance.GetUnitById(id); }

	[Fact]
	public void ChargingAndConsumingTakeNothingWhenThePlayerHoldsLess()
	{
		Game game = Game.instance;
		game.elixir = 100;
		// Charging 60 of 100 elixir leaves 40; a further 50 fails and takes nothing, so elixir
		// stays 40.
		Assert.True(game.ChargeResource(ResourceType.Elixir, 60));
		Assert.False(game.ChargeResource(ResourceType.Elixir, 50));
		Assert.Equal(40f, game.elixir);
		game.SetTroops(Unit("buna"), 2);
		// Consuming three of two buna fails and keeps both; consuming exactly two leaves zero.
		Assert.False(game.ConsumeTroops(Unit("buna"), 3));
		Assert.Equal(2, game.GetTroops(Unit("buna")));
		Assert.True(game.ConsumeTroops(Unit("buna"), 2));
		game.SetTroops(Unit("name"), 2);
		Assert.Equal((0, 10), (game.GetTroops(Unit("buna")), game.troops));
	}

	[Fact]
	public void FlagsAreNullUntilSetAndLastAcrossRuns()
	{
		// GetTempFileName creates the file, so it is deleted at once and flags start from no file.
		string file = Path.GetTempFileName();
		File.Delete(file);
		try
		{
			PlayerPrefs.file = file;
			Assert.Null(Game.instance.GetFlag("barracksTutorial"));
			Game.instance.SetFlag("barracksTutorial");
			// Pointing PlayerPrefs at the same file again starts a fresh read, so a non-null flag
			// shows SetFlag wrote it out.
			PlayerPrefs.file = file;
			Assert.NotNull(Game.instance.GetFlag("barracksTutorial"));
		}
		finally
		{
			PlayerPrefs.file = null;
			File.Delete(file);
		}
	}

	[Fact]
	public void MapsRoundTripThroughJsonWithMetadataHeroesAndEachObjectsState()
	{
		Map map = new Map(JSON.Parse("{\"type\":3,\"width\":40,\"height\":30,\"metadata\":{\"heroOverride\":\"true\",\"buna\":\"5\"}," +
			"\"heroes\":[{\"uniqueId\":4,\"altarId\":9,\"characterId\":\"akane\",\"level\":3,\"experience\":70,\"isTakenoko\":true}]," +
			"\"mapObjects\":[{\"uniqueId\":9,\"idString\":\"xbow\",\"level\":2,\"x\":3.5,\"y\":4,\"constructionTime\":60,\"ammoLeft\":12," +
			"\"xbowMode\":\"AirAndGround\",\"metadata\":{\"heroId\":\"akane\"},\"properties\":{\"range\":7},\"boostTime\":5}]}"));
		map.Add(BuildersHut.initialMapObject);
		// ToJSON is turned into text and parsed into a new Map, so only what survives text is
		// checked.
		Map back = new Map(JSON.Parse(map.ToJSON().ToString()));
		Assert.Equal((40, 30, "5", "true"), (back.width, back.height, back.metadata["buna"], back.metadata["heroOverride"]));
		HeroInstance hero = Assert.Single(back.heroes);
		Assert.Equal((4, 9, "akane", 3, 70, true), (hero.uniqueId, hero.altarId, hero.characterId, hero.level, hero.experience, hero.isTakenoko));
		MapObject xbow = back.mapObjects[0], hut = back.mapObjects[1];
		Assert.Equal((9, 2, 3.5f, 4f, 12f, XBow.Mode.AirAndGround), (xbow.uniqueId, xbow.level, xbow.x, xbow.y, xbow.ammoLeft, xbow.XbowMode));
		// constructionTime 60 makes the xbow under construction; boostTime is checked through the
		// raw json.
		Assert.Equal((true, "akane", 7f, 5), (xbow.underConstruction, xbow.metadata["heroId"], xbow["range"], xbow.json["boostTime"].AsInt));
		Assert.Equal((true, false, 0f), (xbow.HasNonUnitProperty("range"), xbow.HasNonUnitProperty("gold"), xbow["gold"]));
		Assert.Equal(("builders_hut", 15f, 15f, 1, false), (hut.idString, hut.x, hut.y, hut.level, hut.underConstruction));
	}

	[Theory]
	[InlineData("army_camp", 1, 20f)]
	[InlineData("army_camp", 3, 35f)]
	[InlineData("army_camp", 9, 45f)]
	[InlineData("no_such_unit", 1, 0f)]
	public void AnObjectsUnitPropertyFollowsItsLevel(string id, int level, float capacity)
	{
		// TroopCapacity follows the level: 20 at 1, 35 at 3, 45 at 9; an unknown id reads 0.
		MapObject mapObject = new MapObject(2) { idString = id, level = level };
		Assert.Equal(capacity, mapObject[UnitPropertyType.TroopCapacity]);
		Assert.Equal(0f, mapObject[UnitPropertyType.Damage]);
	}

	[Fact]
	public void AHeroReadsTheServersKeys()
	{
		HeroInstance hero = new HeroInstance();
		hero.FromJSON(JSON.Parse("{\"uniqueId\":7,\"altarId\":3,\"experience\":50,\"level\":2,\"synthCount\":1,\"characterId\":\"akane\"," +
			"\"health\":12.5,\"timeTillRevive\":30.5,\"leaderType\":\"Army\",\"donatedPlayerId\":\"p1\"}"));
		Assert.Equal((7, 3, 50, 2, 1, 12.5f, 30.5), (hero.uniqueId, hero.altarId, hero.experience, hero.level, hero.synthCount, hero.health, hero.timeTillRevive));
		Assert.Equal((LeaderType.Army, "p1", false, "akane"), (hero.leaderType, hero.donatedPlayerId, hero.isTakenoko, hero.definition.idString));
		hero.FullHeal();
		Assert.Equal((hero.maxHealth, 0.0), (hero.health, hero.timeTillRevive));
		// A read without leaderType resets the role to None rather than keeping Army.
		hero.FromJSON(JSON.Parse("{\"characterId\":\"akane\"}"));
		Assert.Equal(LeaderType.None, hero.leaderType);
	}
}
