using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Apex.Services;
using OBREZA;

/// <summary>
/// Shared part of the battle scenes: spawns the defender's buildings on the grid, keeps the loot,
/// damage and star count, places the attacker's troops and heroes, and records the battle.
/// </summary>
public abstract class BattleControllerBase : MonoBehaviour, ITroopSource, IAltarHeroSource
{
	/// <summary>
	/// The last recording made, read back by LoadRecording (the editor's replay).
	/// </summary>
	private static JSONNode lastRecording;

	[SerializeField] private Grid _grid;
	protected Grid grid
	{
		get
		{
			if(!_grid) _grid = (Grid)FindObjectOfType(typeof(Grid));
			return _grid;
		}
	}

	protected float availableGold;
	protected float availableElixir;
	protected float availableDarkElixir;
	protected float totalGold;
	protected float totalElixir;
	protected float totalDarkElixir;

	protected bool started;
	protected bool finished;
	protected float battleDuration;
	protected JSONNode battleInstance;

	protected List<HeroValuePair> spawnedHeroList = new List<HeroValuePair>();
	protected List<TroopValuePair> spawnedTroops = new List<TroopValuePair>();

	private int buildingCount;
	private int destroyedCount;
	private bool townHallDestroyed;
	private JSONClass recording;
	private JSONArray recordedEvents;

	public abstract BattleMode mode { get; }
	public abstract int GetTroops(UnitDefinition unitDefinition);
	public abstract void SetTroops(UnitDefinition unitDefinition, int count);
	public abstract bool ConsumeTroops(UnitDefinition unitDefinition, int count);
	public abstract int GetTroopLevel(UnitDefinition unitDefinition);
	public abstract HeroInstance GetHeroForAltarId(int altarId);
	public abstract List<HeroInstance> GetAltarHeroes();
	public abstract bool SetHeroToAltar(int uniqueId, int altarId);

	public virtual bool shouldShowExpGet { get { return false; } }

	/// <summary>
	/// Share of the buildings destroyed, 0 to 1. Walls are not counted, since their health is not hooked.
	/// </summary>
	protected float damageRate { get { return buildingCount > 0 ? (float)destroyedCount / buildingCount : 0; } }

	/// <summary>
	/// One star for half the buildings, one for the town hall, one for all of them.
	/// </summary>
	public int starRating
	{
		get
		{
			return (damageRate >= 0.5f ? 1 : 0) + (townHallDestroyed ? 1 : 0) + (damageRate >= 1 ? 1 : 0);
		}
	}

	/// <summary>
	/// Resets the battle and makes this controller Game's troop and altar-hero source.
	/// </summary>
	protected void Initialize()
	{
		Game.instance.troopSource = this;
		Game.instance.altarHeroSource = this;
		started = finished = townHallDestroyed = false;
		battleDuration = 0;
		buildingCount = destroyedCount = 0;
		spawnedHeroList.Clear();
		spawnedTroops.Clear();
	}

	protected void UpdateBattle()
	{
		if(started && !finished)
		{
			battleDuration += GameTime.deltaTime;
		}
		else if(finished && recording != null)
		{
			SaveRecording();
		}
	}

	public virtual void StartBattle()
	{
		if(started) return;
		started = true;
		// Each boss tower holding a hero shows its cut-in as the battle starts.
		foreach(BossTower tower in BossTower.bossTowers)
			if(tower.heroAltar != null && tower.heroAltar.heroInstance != null)
				tower.StartCoroutine(tower.BattleStartCutin());
		GameServices.messageBus.Post<GameMessage>(new GameMessage{type = GameMessage.Type.DidStartBattle});
	}

	public virtual void FinishBattle()
	{
		if(finished) return;
		finished = true;
		GameServices.messageBus.Post<GameMessage>(new GameMessage{type = GameMessage.Type.DidFinishBattle});
	}

	/// <summary>
	/// A tap on the battlefield with a unit chosen on the attack screen: unitId is a troop's idString
	/// or a hero's uniqueId; x and y are the ground point (world x and z). False when nothing is placed.
	/// </summary>
	public bool PlaceUnit(string unitId, float x, float y)
	{
		if(finished) return false;
		Vector3 point = new Vector3(x, 0, y);
		UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(unitId);
		if(unitDefinition)
		{
			if(!unitDefinition.prefab || !ConsumeTroops(unitDefinition, 1)) return false;
			GameObject troop = Instantiate(unitDefinition.prefab, point, Quaternion.identity) as GameObject;
			Character character = troop.GetComponent<Character>();
			character.level = GetTroopLevel(unitDefinition);
			character.enabled = true;
			StartBattle();
			OnTroopSpawn(unitDefinition, point);
			return true;
		}
		int uniqueId;
		if(!int.TryParse(unitId, out uniqueId)) return false;
		HeroInstance heroInstance = Game.instance.heroes.Find(h => h.uniqueId == uniqueId);
		if(heroInstance == null || heroInstance.health <= 0 || spawnedHeroList.Exists(p => p.hero == heroInstance)) return false;
		GameObject prefab = heroInstance.definition != null ? heroInstance.definition.prefab : null;
		if(!prefab) return false;
		Hero hero = (Instantiate(prefab, point, Quaternion.identity) as GameObject).GetComponent<Hero>();
		hero.hero = heroInstance;
		hero.GetComponent<Character>().enabled = true;
		StartBattle();
		OnHeroSpawn(hero, point);
		return true;
	}

	protected virtual void OnTroopSpawn(UnitDefinition unitDefinition, Vector3 point)
	{
		TroopValuePair pair = spawnedTroops.Find(p => p.troopUnitDefinition == unitDefinition);
		if(pair == null) spawnedTroops.Add(pair = new TroopValuePair{troopUnitDefinition = unitDefinition});
		pair.count++;
		JSONClass e = NewEvent("spawnedTroop", point);
		e.Add("troopType", new JSONData(unitDefinition.idString));
	}

	protected virtual void OnHeroSpawn(Hero hero, Vector3 point)
	{
		AddSpawnedHeroes(hero, 1);
		JSONClass e = NewEvent("spawnedHero", point);
		e.Add("hero", new JSONData(hero.hero.uniqueId));
		e.Add("characterId", new JSONData(hero.hero.characterId));
		e.Add("level", new JSONData(hero.hero.level));
	}

	/// <summary>
	/// Entry of a placed hero; a hero is placed once, so count is not kept.
	/// </summary>
	protected virtual HeroValuePair AddSpawnedHeroes(Hero hero, int count)
	{
		HeroValuePair item = spawnedHeroList.Find(p => p.hero == hero.hero);
		if(item == null) spawnedHeroList.Add(item = new HeroValuePair{hero = hero.hero});
		return item;
	}

	protected virtual GridObject SpawnMapObject(MapObject mapObject)
	{
		UnitDefinition buildingDef = UnitDatabase.instance.GetUnitById(mapObject.idString);
		if(!buildingDef)
		{
			Debug.LogError("No Building Definition with id: " + mapObject.idString);
			return null;
		}
		GameObject newBuilding = Instantiate(buildingDef.prefab, Vector3.zero, Quaternion.identity) as GameObject;
		GridObject newGridObject = newBuilding.GetComponent<GridObject>();
		newGridObject.transform.position = new Vector3(mapObject.x + newGridObject.size.x * 0.5f, 0, mapObject.y + newGridObject.size.y * 0.5f);
		newGridObject.mapObject = mapObject;
		newGridObject.SendMessage("EnterAttackMode", SendMessageOptions.DontRequireReceiver);
		grid.Add(newGridObject);
		newGridObject.SnapToGrid();

		Health health = newGridObject.GetComponent<Health>();
		if(health != null && !buildingDef.name.Equals("Walls"))
		{
			health.OnStart += OnBuildingStart;
			health.OnDamaged += OnBuildingDamaged;
			health.OnDeath += OnBuildingDestroyed;
		}
		foreach(ResourceStorage storage in newGridObject.GetComponents<ResourceStorage>())
		{
			storage.OnResourceAward += OnStorageResourceAward;
		}
		foreach(ResourceProducer producer in newGridObject.GetComponents<ResourceProducer>())
		{
			producer.OnResourceAward += OnProducerResourceAward;
		}
		return newGridObject;
	}

	protected void OnBuildingStart(Health health)
	{
		buildingCount++;
	}

	/// <summary>
	/// Loot comes through the storage and producer events, so damage alone changes nothing here.
	/// </summary>
	protected void OnBuildingDamaged(Health health)
	{
	}

	protected virtual void OnBuildingDestroyed(Health health)
	{
		destroyedCount++;
		GridObject gridObject = health.GetComponent<GridObject>();
		if(gridObject && gridObject.mapObject && gridObject.mapObject.idString == "town_hall") townHallDestroyed = true;
	}

	protected virtual void OnStorageResourceAward(ResourceStorage storage, float amount)
	{
		Loot(storage.resourceType, amount);
	}

	protected void OnProducerResourceAward(ResourceProducer producer, float amount)
	{
		Loot(producer.resourceType, amount);
	}

	private void Loot(ResourceType type, float amount)
	{
		switch(type)
		{
			case ResourceType.Gold: totalGold += amount; availableGold -= amount; break;
			case ResourceType.Elixir: totalElixir += amount; availableElixir -= amount; break;
			case ResourceType.DarkElixir: totalDarkElixir += amount; availableDarkElixir -= amount; break;
		}
	}

	/// <summary>
	/// Starts recording the events of this battle against the map now on the grid; the recording is
	/// kept when the battle finishes. The caller's flag has no visible meaning and changes nothing.
	/// </summary>
	protected void StartRecording(string attackerName, string defenderName, bool flag)
	{
		Map map = new Map(3);
		foreach(GridObject gridObject in grid)
		{
			if(gridObject.mapObject) map.Add(gridObject.mapObject);
		}
		recording = new JSONClass();
		recording.Add("attacker", new JSONData(attackerName));
		recording.Add("defender", new JSONData(defenderName));
		recording.Add("map", map.ToJSON());
		recordedEvents = new JSONArray();
	}

	private JSONClass NewEvent(string eventType, Vector3 point)
	{
		JSONClass e = new JSONClass();
		e.Add("eventType", new JSONData(eventType));
		e.Add("time", new JSONData(battleDuration));
		e.Add("x", new JSONData(point.x));
		e.Add("y", new JSONData(point.z));
		if(recording != null) recordedEvents.Add(e);
		return e;
	}

	private void SaveRecording()
	{
		recording.Add("events", recordedEvents);
		recording.Add("duration", new JSONData(battleDuration));
		recording.Add("gold", new JSONData(totalGold));
		recording.Add("elixir", new JSONData(totalElixir));
		recording.Add("darkElixir", new JSONData(totalDarkElixir));
		lastRecording = recording;
		recording = null;
	}

	/// <summary>
	/// Puts the last finished recording in battleInstance: events, duration, gold, elixir, map.
	/// </summary>
	protected bool LoadRecording()
	{
		battleInstance = lastRecording;
		return battleInstance != null;
	}
}
