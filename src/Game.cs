using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using GameSparks.Core;

/// <summary>
/// The player's state for the session: resources, troops, heroes, mails, flags and the village map.
/// Created on first use and kept across scene loads. It is also the default troop, altar-hero,
/// hero and village-info source; a battle controller or the map editor sets itself in its place.
/// </summary>
public class Game : MonoBehaviour, ITroopSource, IAltarHeroSource, IHeroSource, IVillageInfoSource
{
    private static Game _instance;
    public static Game instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObject = new GameObject("Game");
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<Game>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set by the map editor: LevelLoader runs offline and replays rebuild heroes from their events.
    /// </summary>
    public static bool editorMode;

    public string playerId;
    public string displayName;
    public string country;
    public string shieldExpiry;
    public int level = 1;
    public int exp;
    public int attackWonCount;

    public float gold { get; set; }
    public float elixir { get; set; }
    public float darkElixir { get; set; }
    public float gems { get; set; }
    public float maxGold { get { return Capacity(UnitPropertyType.GoldCapacity); } }
    public float maxElixir { get { return Capacity(UnitPropertyType.ElixirCapacity); } }
    public float maxDarkElixir { get { return Capacity(UnitPropertyType.DarkElixirCapacity); } }
    public float maxGems { get { return gems; } }
    public int medals { get; set; }
    public int trophies { get; set; }

    public int revivePotion;
    public int gachaTickets;
    public int exchangedPotions;
    public System.DateTime gachaDailyTime;
    public int collectedHeroesR;
    public int collectedHeroesSR;
    public int collectedHeroesSSR;

    public JSONNode campaignData;
    public List<JSONNode> inboxMails = new List<JSONNode>();
    public List<JSONNode> attackMails = new List<JSONNode>();
    public List<JSONNode> defenseMails = new List<JSONNode>();
    public List<JSONNode> newDefenseMails = new List<JSONNode>();
    public int noticeNewMail;
    public int noticeEarnArchivement;

    public List<HeroInstance> heroes = new List<HeroInstance>();
    public Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Troop counts and the player's troop levels, by unit id.
    /// </summary>
    public Dictionary<string, int> troopCounts = new Dictionary<string, int>();
    public Dictionary<string, int> troopLevels = new Dictionary<string, int>();

    public BattleControllerBase battleController;

    private ITroopSource _troopSource;
    private IAltarHeroSource _altarHeroSource;
    private IHeroSource _heroSource;
    private IVillageInfoSource _villageInfoSource;
    public ITroopSource troopSource { get { return _troopSource ?? this; } set { _troopSource = value; } }
    public IAltarHeroSource altarHeroSource { get { return _altarHeroSource ?? this; } set { _altarHeroSource = value; } }
    public IHeroSource heroSource { get { return _heroSource ?? this; } set { _heroSource = value; } }
    public IVillageInfoSource villageInfoSource { get { return _villageInfoSource ?? this; } set { _villageInfoSource = value; } }

    private Map _map;
    /// <summary>
    /// The player's village: the one last saved, or an empty one.
    /// </summary>
    public Map map
    {
        get
        {
            if (_map == null)
            {
                string saved = PlayerPrefs.GetString("map", null);
                _map = saved != null ? new Map(JSON.Parse(saved)) : new Map(0);
            }
            return _map;
        }
        set { _map = value; }
    }

    public void SaveMap()
    {
        PlayerPrefs.SetString("map", map.ToJSON().ToString());
        PlayerPrefs.Save();
    }

    public void TemporaryHackToKeepMapDataUpToDate(Map map)
    {
        _map = map;
    }

    #region resources
    public float GetResource(ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Gold: return gold;
            case ResourceType.Elixir: return elixir;
            case ResourceType.DarkElixir: return darkElixir;
            default: return gems;
        }
    }

    public float GetResourceMax(ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Gold: return maxGold;
            case ResourceType.Elixir: return maxElixir;
            case ResourceType.DarkElixir: return maxDarkElixir;
            default: return maxGems;
        }
    }

    void SetResource(ResourceType type, float amount)
    {
        switch (type)
        {
            case ResourceType.Gold: gold = amount; break;
            case ResourceType.Elixir: elixir = amount; break;
            case ResourceType.DarkElixir: darkElixir = amount; break;
            default: gems = amount; break;
        }
    }

    /// <summary>
    /// Takes nothing and returns false when the player holds less than amount.
    /// </summary>
    public bool ChargeResource(ResourceType type, float amount)
    {
        if (GetResource(type) < amount)
            return false;
        SetResource(type, GetResource(type) - amount);
        return true;
    }

    public void AddResource(ResourceType type, float amount)
    {
        SetResource(type, GetResource(type) + amount);
    }

    /// <summary>
    /// Shares the player's amount of the resource evenly among the village's storages of that type.
    /// </summary>
    public void FillStorage(ResourceType type)
    {
        List<ResourceStorage> storages = new List<ResourceStorage>(FindObjectsOfType<ResourceStorage>()).FindAll(s => s.resourceType == type);
        foreach (ResourceStorage storage in storages)
            storage.resource = GetResource(type) / storages.Count;
    }
    #endregion

    #region troops
    public int GetTroops(UnitDefinition unit)
    {
        int count;
        troopCounts.TryGetValue(unit.idString, out count);
        return count;
    }

    public void SetTroops(UnitDefinition unit, int count)
    {
        troopCounts[unit.idString] = count;
    }

    public void AddTroops(UnitDefinition unit, int count)
    {
        SetTroops(unit, GetTroops(unit) + count);
    }

    public bool ConsumeTroops(UnitDefinition unit, int count)
    {
        if (GetTroops(unit) < count)
            return false;
        AddTroops(unit, -count);
        return true;
    }

    /// <summary>
    /// The player's level of a unit type, 1-based.
    /// </summary>
    public int GetTroopLevel(UnitDefinition unit)
    {
        int level;
        return troopLevels.TryGetValue(unit.idString, out level) ? level : 1;
    }

    /// <summary>
    /// The server's troop counts ("playerTroops": {unit id: count}) replace the local ones.
    /// </summary>
    public void SyncTroops(GSData troopData)
    {
        JSONClass counts = JSON.Parse(troopData.GetObject("playerTroops").JSON) as JSONClass;
        foreach (KeyValuePair<string, JSONNode> pair in counts)
            troopCounts[pair.Key] = pair.Value.AsInt;
    }

    /// <summary>
    /// Army space taken: each troop uses its capacity cost, at least 1.
    /// </summary>
    public int troops
    {
        get
        {
            int used = 0;
            foreach (KeyValuePair<string, int> pair in troopCounts)
            {
                UnitDefinition unit = UnitDatabase.instance.GetUnitById(pair.Key);
                used += pair.Value * Mathf.Max(1, unit ? (int)unit.GetProperty(UnitPropertyType.CapacityCost, 1) : 0);
            }
            return used;
        }
    }

    /// <summary>
    /// Army space of the village.
    /// </summary>
    public int maxTroops { get { return (int)Capacity(UnitPropertyType.TroopCapacity); } }

    /// <summary>
    /// What the village holds: the property summed over the buildings of the map at their levels.
    /// </summary>
    float Capacity(UnitPropertyType type)
    {
        float capacity = 0;
        foreach (MapObject mapObject in map)
            capacity += mapObject[type];
        return capacity;
    }
    #endregion

    #region heroes
    public HeroInstance GetHeroLeader(LeaderType leaderType)
    {
        return heroes.Find(h => h.leaderType == leaderType);
    }

    /// <summary>
    /// The hero takes the role from whoever held it.
    /// </summary>
    public void SetHeroToLeader(int uniqueId, LeaderType leaderType)
    {
        foreach (HeroInstance hero in heroes)
        {
            if (hero.uniqueId == uniqueId)
                hero.leaderType = leaderType;
            else if (hero.leaderType == leaderType)
                hero.leaderType = LeaderType.None;
        }
    }

    public HeroInstance GetHeroForAltarId(int altarId)
    {
        return heroes.Find(h => h.altarId == altarId);
    }

    public List<HeroInstance> GetAltarHeroes()
    {
        return heroes.FindAll(h => h.altarId != 0);
    }

    /// <summary>
    /// The hero takes the altar from whoever stood on it; false when no hero has that id.
    /// </summary>
    public bool SetHeroToAltar(int uniqueId, int altarId)
    {
        HeroInstance hero = heroes.Find(h => h.uniqueId == uniqueId);
        if (hero == null)
            return false;
        foreach (HeroInstance other in heroes)
        {
            if (other.altarId == altarId)
                other.altarId = 0;
        }
        hero.altarId = altarId;
        return true;
    }

    public void AddHero(HeroInstance hero)
    {
        HeroInstance.AddTo(heroes, hero);
    }

    public void RemoveHero(int uniqueId)
    {
        heroes.RemoveAll(h => h.uniqueId == uniqueId);
    }
    #endregion

    #region flags
    /// <summary>
    /// Null until SetFlag has marked the flag; flags are kept in PlayerPrefs.
    /// </summary>
    public string GetFlag(string flag)
    {
        return PlayerPrefs.GetString("flag_" + flag, null);
    }

    public void SetFlag(string flag)
    {
        PlayerPrefs.SetString("flag_" + flag, "1");
        PlayerPrefs.Save();
    }
    #endregion

    public string playerDisplayName { get { return displayName; } }
    public string playerClanName { get { return PlayerPrefs.GetString("clanName", string.Empty); } }
    public string playerLeagueName { get { return PlayerPrefs.GetString("playerLeagueName", string.Empty); } }
    public string playerClanIconSpriteName { get { return PlayerPrefs.GetString("clanIconName", string.Empty); } }
}
