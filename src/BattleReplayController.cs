/*
 * Replays a recorded battle: it loads the record, rebuilds the defending map, and then re-runs the
 * recorded troop, hero and skill events at their recorded times. In editor mode the record comes
 * from LoadRecording. Otherwise a BATTLE_REPLAY event request carrying battleId is sent, and
 * BattleReplayResponse parses the reply, builds the map and calls StartBattle. A DidStartBattle
 * message from the message bus starts the RunEvents coroutine. That coroutine waits for
 * eventTimer, which Update advances once the battle has started, to reach each event's time, then
 * waits out the recorded duration and calls FinishBattle. While enabled, the object is also Game's
 * village-info, troop and altar-hero source, with resources taken from the map's loot and fixed
 * answers for troops and altars.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;
using SimpleJSON;
using Apex.Services;
using OBREZA;

public class BattleReplayController : BattleControllerBase, IVillageInfoSource, IHandleMessage<GameMessage> {
	/// <summary>
	/// Assigned in Awake; OnDisable leaves it as it is.
	/// </summary>
	private static BattleReplayController _instance;
	private List<HeroInstance> _heroes = new List<HeroInstance>();
	/// <summary>
	/// Hero components spawned during playback; heroUseSkill events find their caster in this list
	/// by uniqueId.
	/// </summary>
	private List<Hero> recordHeroes = new List<Hero>();
	private Map _map;
	private bool troopOverride;
	/// <summary>
	/// Set in LoadMap; decides whether hero lookups use the map's own heroes or Game's heroes.
	/// </summary>
	private bool heroOverride;

	/// <summary>
	/// Seconds of battle time played so far, compared against each event's "time" and against
	/// battleDuration.
	/// </summary>
	private float eventTimer;
	private float battleDuration;
	/// <summary>
	/// Played strictly in index order, so an event whose time is earlier than the one before it
	/// runs straight after that one.
	/// </summary>
	private JSONArray events;

	public static string battleId = string.Empty;
	public static BattleReplayController instance { get { return _instance; } }
	public Map map { get { return _map; } }
	public override BattleMode mode { get { return BattleMode.Replay; } }

	[SerializeField] private Hero heroPrefab;

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Registers this object with Game, the message bus and the BATTLE_REPLAY event; OnDisable
	/// undoes each registration one for one.
	/// </summary>
	void OnEnable() {
		Game.instance.battleController = this;
		Game.instance.villageInfoSource = this;
		Game.instance.troopSource = this;
		Game.instance.altarHeroSource = this;
		GameServices.messageBus.Subscribe<GameMessage>(this);
		GameClient.SubscribeEvent(BattleReplayResponse, "BATTLE_REPLAY");
	}

	void OnDisable() {
		Game.instance.battleController = null;
		Game.instance.villageInfoSource = null;
		Game.instance.troopSource = null;
		Game.instance.altarHeroSource = null;
		GameServices.messageBus.Unsubscribe<GameMessage>(this);
		GameClient.UnsubscribeEvent(BattleReplayResponse, "BATTLE_REPLAY");
	}

	/// <summary>
	/// In the server path nothing is set up here, because the map and events arrive later through
	/// BattleReplayResponse, while the attack GUI loads in either case.
	/// </summary>
	IEnumerator Start() {
		if(Game.editorMode) {
			BattleSetup();
		}
		else {
				GSRequestData data = new GSRequestData();
				data.AddString("battleId", battleId);
				GameClient.SendEventRequest("BATTLE_REPLAY", "EVENT_DATA", data, false);
		}
		yield return LevelLoader.LoadGui("AttackGui");
	}

	void Update() {
		UpdateBattle();
		// The timer only advances once the battle has started, so events are timed from the battle
		// start rather than from scene load.
		if(started) eventTimer += GameTime.deltaTime;
	}

	/// <summary>
	/// DidStartBattle is the only message that starts playback; every other message type is
	/// ignored.
	/// </summary>
	public void Handle(GameMessage message) {
		switch(message.type)
		{
			case GameMessage.Type.DidStartBattle:
				BattleReplay();
				break;
		}
	}

	public string playerDisplayName { get { return "undefined"; } }
	public string playerClanName { get { return "undefined"; } }
	public string playerClanIconSpriteName { get { return "undefined"; } }

	public float gold { get { return availableGold; } }
	public float elixir { get { return availableElixir; } }
	public float darkElixir { get { return availableDarkElixir; } }
	public float gems { get { return 0; } }

	/// <summary>
	/// The maximum is the loot still on the map plus the recorded totals; with 300 available and
	/// 1000 recorded, maxGold is 1300.
	/// </summary>
	public float maxGold { get { return availableGold + totalGold; } }
	public float maxElixir { get { return availableElixir + totalElixir; } }
	public float maxDarkElixir { get { return availableDarkElixir + totalDarkElixir; } }
	public float maxGems { get { return 0; } }

	public int medals { get { return 0; } }
	public int trophies { get { return 0; } }

	/// <summary>
	/// Any resource type other than the three listed, gems included, reports 0.
	/// </summary>
	public float GetResource(ResourceType resourceType) {
		float resource = 0;
		switch(resourceType)
		{
			case ResourceType.Gold:
				resource = gold;
				break;
			case ResourceType.Elixir:
				resource = elixir;
				break;
			case ResourceType.DarkElixir:
				resource = darkElixir;
				break;
		}
		return resource;
	}

	public float GetResourceMax(ResourceType resourceType) {
		float resource = 0;
		switch(resourceType)
		{
			case ResourceType.Gold:
				resource = maxGold;
				break;
			case ResourceType.Elixir:
				resource = maxElixir;
				break;
			case ResourceType.DarkElixir:
				resource = maxDarkElixir;
				break;
		}
		return resource;
	}

	/// <summary>
	/// A replay has no troop stock: counts are 0, consumption is refused and every unit is level 1.
	/// </summary>
	public override int GetTroops(UnitDefinition unitDefinition) {
		return 0;
	}

	public override void SetTroops(UnitDefinition unitDefinition, int count) {
	}

	public override bool ConsumeTroops(UnitDefinition unitDefinition, int count) {
		return false;
	}

	public override int GetTroopLevel(UnitDefinition unitDefinition) {
		return 1;
	}

	/// <summary>
	/// Logs on every access, and every hero lookup calls it.
	/// </summary>
	private List<HeroInstance> heroes { get {
		Debug.Log( "Hero override: " + heroOverride );
		return  heroOverride ? map.heroes : Game.instance.heroes;
	} }

	/// <summary>
	/// Linear scan returning the first hero whose uniqueId matches, or null when there is none.
	/// </summary>
	private HeroInstance GetHeroInstance(int uniqueId) {
		HeroInstance hero = null;
		foreach(HeroInstance instance in heroes)
		{
			if(instance.uniqueId == uniqueId)
			{
				hero = instance;
				break;
			}
		}
		return hero;
	}

	public override HeroInstance GetHeroForAltarId(int altarId) {
		return null;
	}

	public override List<HeroInstance> GetAltarHeroes() {
		return new List<HeroInstance>();
	}

	public override bool SetHeroToAltar(int uniqueId, int altarId) {
		return false;
	}

	/// <summary>
	/// Reads the same fields as BattleReplayResponse, but from battleInstance, and only when
	/// LoadRecording succeeds; unlike the response path, it does not call StartBattle.
	/// </summary>
	private void BattleSetup() {
		if(LoadRecording())
		{
			Debug.Log ("Battle Instance: " + battleInstance.ToString());
			events = battleInstance["events"].AsArray;
			battleDuration = battleInstance["duration"].AsFloat;
			totalGold = battleInstance["gold"].AsFloat;
			totalElixir = battleInstance["elixir"].AsFloat;
			LoadMap(battleInstance["map"].ToString());
		}
	}

	private void BattleReplay() {
		StartCoroutine(RunEvents());
	}

	private void BattleReplayResponse(GSData data)
	{
		JSONNode replayData = JSON.Parse(data.JSON);
		JSONNode battleInstance = replayData["battleInstance"];

		events = battleInstance["events"].AsArray;
		battleDuration = battleInstance["duration"].AsFloat;
		totalGold = battleInstance["gold"].AsFloat;
		totalElixir = battleInstance["elixir"].AsFloat;

		Debug.Log(events);

		LoadMap(battleInstance["map"].ToString());

		StartBattle();
	}

	/// <summary>
	/// Example: with events at 1.0 and 2.5 and a duration of 30, the first event runs once
	/// eventTimer reaches 1.0 and the second at 2.5. The coroutine then waits until 30 before
	/// finishing. If the duration is shorter than the last event's time, it finishes as soon as
	/// that event has run.
	/// </summary>
	IEnumerator RunEvents() {
		Debug.Log("Starting replay. Duration: " + battleDuration + " Event count: " + events.Count);
		int eventCount = events.Count;
		int eventIndex = 0;
		while(eventIndex < eventCount)
		{
			JSONNode eventNode = events[eventIndex];
			float eventTime = eventNode["time"].AsFloat;
			while(eventTimer < eventTime) yield return null;
			RunEvent(eventNode);
			++eventIndex;
		}
		while(eventTimer < battleDuration) yield return null;
		Debug.Log("END REPLAY !!! @" + eventTimer);
		FinishBattle();
	}

	/// <summary>
	/// The event types are tested one after another, so an unrecognised type does nothing.
	/// </summary>
	void RunEvent(JSONNode eventNode) {
		Debug.Log("Running event " + eventNode.ToString());
		string eventType = (string)eventNode["eventType"];
		if(eventType == "spawnedTroop")
		{
			PlaceTroop(eventNode["troopType"].Value, eventNode["x"].AsFloat, eventNode["y"].AsFloat);
		}
		if(eventType == "spawnedHero")
		{
			// In editor mode there may be no stored hero to look up, so a level-1 instance is
			// built from the event's characterId and hero id.
			if(Game.editorMode) {
				HeroInstance fakeInstance = new HeroInstance();
				fakeInstance.characterId = eventNode["characterId"].Value;
				fakeInstance.uniqueId = eventNode["hero"].AsInt;
				fakeInstance.level = 1;
				// The recorded y value is the ground-plane z coordinate.
				Vector3 position = new Vector3(eventNode["x"].AsFloat,0,eventNode["y"].AsFloat);
				PlaceHero(fakeInstance, position );
			}
			else {
				PlaceHero(eventNode["hero"].AsInt, eventNode["x"].AsFloat, eventNode["y"].AsFloat);
			}
		}
		if(eventType == "heroUseSkill")
		{
			// Every spawned hero with a matching uniqueId casts its skill, not only the first.
			foreach(Hero hero in recordHeroes){
				if(hero.hero.uniqueId == eventNode["uniqueId"].AsInt){
					Debug.LogError("CAST SKILL !!!");
					hero.ActivateSkill();
				}
			}
		}
	}

	/// <summary>
	/// An unknown troop id returns false without logging.
	/// </summary>
	private bool PlaceTroop(string idString, float x, float y) {
		bool success = false;
		UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(idString);
		if(unitDefinition)
		{
			success = PlaceTroop(unitDefinition, new Vector3(x, 0, y));
		}
		return success;
	}

	private bool PlaceTroop(UnitDefinition unitDefinition, Vector3 position) {
		Debug.Log ("Placing troop " + unitDefinition.name);
		bool success = false;
		GameObject prefab = unitDefinition.prefab;
		if(prefab)
		{
			GameObject newTroop = Instantiate(prefab, position, Quaternion.identity) as GameObject;
			Character newCharacter = newTroop.GetComponent<Character>();
			newCharacter.enabled = true;
			success = true;
		}
		else
		{
			Debug.LogError("No prefab found for troop type: " + unitDefinition.name);
		}
		return success;
	}

	/// <summary>
	/// A missing instance or definition is logged and returns false.
	/// </summary>
	private bool PlaceHero(int heroNumber, float x, float y) {
		bool success = false;
		HeroInstance heroInstance = GetHeroInstance(heroNumber);
		if(heroInstance != null)
		{
			CharacterDefinition definition = heroInstance.definition;
			if(definition != null)
			{
				success = PlaceHero(heroInstance, new Vector3(x, 0, y));
			}
			else
			{
				Debug.LogError("Character definition for hero instance #" + heroNumber + " missing.");
			}
		}
		else
		{
			Debug.LogError("Hero instance #" + heroNumber + " missing.");
		}
		return success;
	}

	private bool PlaceHero(HeroInstance hero, Vector3 position) {
		bool success = false;
		// A hero with no health left, or a missing hero prefab, gives false without a log.
		if(hero != null && hero.health > 0 && heroPrefab)
		{
			Hero newHero = Instantiate(heroPrefab, position, Quaternion.identity) as Hero;
			newHero.hero = hero;
			recordHeroes.Add(newHero);
			Character character = newHero.gameObject.GetComponent<Character>();
			character.enabled = true;
			success = true;
		}
		return success;
	}

	public void LoadMap(string mapString) {
		JSONNode mapNode = JSON.Parse(mapString);
		_map = new Map(mapNode);
		// The map is built and handed to Game before the overrides and buildings depend on it.
		Game.instance.TemporaryHackToKeepMapDataUpToDate(_map);

		if(!Game.editorMode)
		{
			// A missing key counts as false; a value that bool.Parse does not accept throws.
			troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
			heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
		}
		else
		{
			troopOverride = true;
			heroOverride = true;
		}

		// ClearMapObjects resets every available amount to zero before spawning (the recorded
		// totals stay), and CreateMapObjects then rebuilds the available amounts.
		ClearMapObjects();
		CreateMapObjects();
	}

	/// <summary>
	/// Empties the grid so buildings from an earlier LoadMap are not kept.
	/// </summary>
	private void ClearMapObjects() {
		grid.Clear();
		availableGold = 0;
		availableElixir = 0;
		availableDarkElixir = 0;
	}

	private void CreateMapObjects() {
		foreach(MapObject mapObject in _map)
		{
			SpawnMapObject(mapObject);
		}
	}

	/// <summary>
	/// Places a new building at the grid point under the screen centre, takes its construction time
	/// from level 0, and spawns it at once.
	/// </summary>
	private void AddNewMapObject(UnitDefinition buildingDef) {
		MapObject newMapObject = new MapObject(5);
		newMapObject.idString = buildingDef.idString;
		newMapObject.constructionTime = buildingDef.levels[0].time;
		Vector3 position = GetCenteredGridPoint();
		newMapObject.x = position.x;
		newMapObject.y = position.z;
		_map.Add(newMapObject);
		SpawnMapObject(newMapObject);
	}

	/// <summary>
	/// Spawns the building prefab for one map entry, registers it with the grid, wires its health
	/// and resource callbacks, and adds its stored loot to the available totals.
	/// </summary>
	private GridObject SpawnMapObject(MapObject mapObject) {
		GridObject newGridObject = null;
		UnitDefinition buildingDef = UnitDatabase.instance.GetUnitById(mapObject.idString);
		if(buildingDef)
		{
			GameObject newBuilding = Instantiate(buildingDef.prefab, Vector3.zero, Quaternion.identity) as GameObject;
			newGridObject = newBuilding.GetComponent<GridObject>();
			// The map coordinates are the building's corner, so the object is centred by half its
			// size; x 10 with size 3 gives 11.5.
			newGridObject.transform.position = new Vector3(mapObject.x + newGridObject.size.x * 0.5f, 0, mapObject.y + newGridObject.size.y * 0.5f);
			newGridObject.mapObject = mapObject;
			newGridObject.SendMessage("EnterAttackMode", SendMessageOptions.DontRequireReceiver);

			grid.Add(newGridObject);
			newGridObject.SnapToGrid();

			Health health = newGridObject.GetComponent<Health>();
			// Buildings named "Walls" get no health callbacks.
			if(health != null && !buildingDef.name.Equals("Walls"))
			{
				health.OnStart += OnBuildingStart;
				health.OnDamaged += OnBuildingDamaged;
				health.OnDeath += OnBuildingDestroyed;
			}

			ResourceStorage[] resourceStorages = newGridObject.GetComponents<ResourceStorage>();
			foreach(ResourceStorage resourceStorage in resourceStorages)
			{
				resourceStorage.OnResourceAward += OnStorageResourceAward;
			}
			ResourceProducer[] resourceProducers = newGridObject.GetComponents<ResourceProducer>();
			foreach(ResourceProducer resourceProducer in resourceProducers)
			{
				resourceProducer.OnResourceAward += OnProducerResourceAward;
			}

			// Each spawned building adds its loot, which makes the available totals the sum over
			// the whole map.
			availableGold += mapObject["gold"];
			availableElixir += mapObject["elixir"];
			availableDarkElixir += mapObject["darkElixir"];
		}
		else
		{
			Debug.LogError("No Building Definition with id: " + mapObject.idString);
		}
		return newGridObject;
	}

	private Vector3 GetCenteredGridPoint() {
		Ray aimRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		Vector3 point = RayToGridPoint(aimRay);
		// The point is rounded to whole grid units; 4.6 becomes 5.
		point.x = Mathf.Round(point.x);
		point.z = Mathf.Round(point.z);
		return point;
	}

	private Vector3 RayToGridPoint(Ray ray) {
		// Distance along the ray to the y = 0 plane; an origin at height 10 with a direction y of
		// -0.5 gives 20.
		float distanceToXZPlane = -ray.origin.y / ray.direction.y;
		Vector3 point = ray.GetPoint(distanceToXZPlane);
		return grid.transform.TransformPoint(point);
	}
}
