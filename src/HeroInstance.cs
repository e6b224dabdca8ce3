using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One hero the player (or a map) holds: which character it is, its level, experience, health and
/// the altar or leader role it has.
/// </summary>
public class HeroInstance
{
    public int uniqueId;
    public int altarId;
    public string characterId;
    public int level = 1;
    public int experience;
    public int synthCount;
    public float health;
    public double timeTillRevive;
    public LeaderType leaderType;
    public bool isTakenoko;
    public bool isFromDonate;
    public string donatedPlayerId;

    public CharacterDefinition definition
    {
        get { return (isTakenoko ? CharacterDatabase.takenokoInstance : CharacterDatabase.instance).GetCharacter(characterId); }
    }

    public float maxHealth { get { return definition.GetHealth(level); } }
    public int maxLevel { get { return definition.maxLevel; } }
    public int expForLevelUp { get { return definition.ExpRequiredForLevel(level + 1); } }

    public void FullHeal()
    {
        health = maxHealth;
        timeTillRevive = 0;
    }

    /// <summary>
    /// Reads the server's hero keys; isTakenoko is written by maps only.
    /// </summary>
    public void FromJSON(JSONNode json)
    {
        uniqueId = json["uniqueId"].AsInt;
        altarId = json["altarId"].AsInt;
        characterId = json["characterId"];
        level = json["level"].AsInt;
        experience = json["experience"].AsInt;
        synthCount = json["synthCount"].AsInt;
        health = json["health"].AsFloat;
        timeTillRevive = json["timeTillRevive"].AsDouble;
        leaderType = json["leaderType"] == null ? LeaderType.None : System.Enum.Parse<LeaderType>(json["leaderType"]);
        donatedPlayerId = json["donatedPlayerId"];
        isTakenoko = json["isTakenoko"].AsBool;
    }

    public JSONNode ToJSON()
    {
        JSONClass json = new JSONClass();
        json.Add("uniqueId", new JSONData(uniqueId));
        json.Add("altarId", new JSONData(altarId));
        json.Add("characterId", characterId);
        json.Add("level", new JSONData(level));
        json.Add("experience", new JSONData(experience));
        json.Add("synthCount", new JSONData(synthCount));
        json.Add("health", new JSONData(health));
        json.Add("timeTillRevive", new JSONData(timeTillRevive));
        json.Add("leaderType", leaderType.ToString());
        if (donatedPlayerId != null)
            json.Add("donatedPlayerId", donatedPlayerId);
        json.Add("isTakenoko", new JSONData(isTakenoko));
        return json;
    }

    /// <summary>
    /// Adds the hero to the list, giving it the next free uniqueId when it has none (0).
    /// </summary>
    public static void AddTo(List<HeroInstance> heroes, HeroInstance hero)
    {
        if (hero.uniqueId == 0)
        {
            foreach (HeroInstance other in heroes)
                hero.uniqueId = System.Math.Max(hero.uniqueId, other.uniqueId);
            hero.uniqueId++;
        }
        heroes.Add(hero);
    }
}
