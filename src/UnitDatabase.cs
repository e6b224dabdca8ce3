using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The building and troop definitions by id, read from the shipped sheet and replaced by the
/// server's unit data. A definition is made once per id and updated in place, so it can be
/// compared by reference.
/// </summary>
public class UnitDatabase
{
    private static UnitDatabase _instance;
    public static UnitDatabase instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UnitDatabase();
                _instance.FromJSON(JSON.Parse(Resources.Load<TextAsset>("UnitDatabase").text));
            }
            return _instance;
        }
    }

    private Dictionary<string, UnitDefinition> _units = new Dictionary<string, UnitDefinition>();
    public IEnumerable<UnitDefinition> units { get { return _units.Values; } }

    /// <summary>
    /// {id: {"name", "costType", "time": [per level], "cost": [per level], "properties": {type: [per level]}}}
    /// </summary>
    public void FromJSON(JSONNode json)
    {
        foreach (KeyValuePair<string, JSONNode> pair in (JSONClass)json)
        {
            UnitDefinition unit;
            if (!_units.TryGetValue(pair.Key, out unit))
                _units[pair.Key] = unit = new UnitDefinition { idString = pair.Key };
            unit.FromJSON(pair.Value);
        }
    }

    /// <summary>
    /// Null when the id is unknown.
    /// </summary>
    public UnitDefinition GetUnitById(string idString)
    {
        UnitDefinition unit = null;
        if (idString != null)
            _units.TryGetValue(idString, out unit);
        return unit;
    }
}

/// <summary>
/// A building or troop type: its levels (1-based, at levels[level - 1]) and its properties by
/// level. name is the display name; the prefab is registered under the id.
/// </summary>
public class UnitDefinition : Object
{
    public string idString;
    public bool isLockedByQuest;
    public List<UnitLevel> levels = new List<UnitLevel>();
    public List<UnitProperty> properties = new List<UnitProperty>();

    public GameObject prefab { get { return Host.GetPrefab(idString); } }

    public void FromJSON(JSONNode json)
    {
        name = json["name"];
        isLockedByQuest = json["lockedByQuest"].AsBool;
        ResourceType costType = System.Enum.Parse<ResourceType>(json["costType"]);
        levels.Clear();
        for (int i = 0; i < json["time"].Count; i++)
            levels.Add(new UnitLevel { time = json["time"][i].AsFloat, cost = json["cost"][i].AsFloat, costType = costType });
        properties.Clear();
        JSONClass propertyValues = json["properties"] as JSONClass;
        if (propertyValues != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in propertyValues)
            {
                UnitProperty property = new UnitProperty { type = System.Enum.Parse<UnitPropertyType>(pair.Key) };
                for (int i = 0; i < pair.Value.Count; i++)
                    property.values.Add(pair.Value[i].AsFloat);
                properties.Add(property);
            }
        }
    }

    public bool HasProperty(UnitPropertyType type)
    {
        return properties.Exists(p => p.type == type);
    }

    /// <summary>
    /// 0 when the unit has no such property.
    /// </summary>
    public float GetProperty(UnitPropertyType type, int level)
    {
        UnitProperty property = properties.Find(p => p.type == type);
        return property == null ? 0 : property.GetValueForLevel(level);
    }

    /// <summary>
    /// A blank placeholder named after the structure, its level and frame.
    /// </summary>
    public Sprite LoadStructureSprite(int level, int frame, bool takenoko)
    {
        return new Sprite { name = idString + "_" + level + "_" + frame + (takenoko ? "_takenoko" : "") };
    }
}

public class UnitLevel
{
    public float time;
    public float cost;
    public ResourceType costType;
}

public class UnitProperty
{
    public UnitPropertyType type;
    public List<float> values = new List<float>();

    /// <summary>
    /// Levels past the last one keep its value.
    /// </summary>
    public float GetValueForLevel(int level)
    {
        return values[Mathf.Clamp(level - 1, 0, values.Count - 1)];
    }
}
