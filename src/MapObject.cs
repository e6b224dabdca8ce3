using System.Collections.Generic;
using SimpleJSON;
using OBREZA;

/// <summary>
/// One building placed on a map. x and y are its footprint's corner in grid cells. Besides its
/// typed fields it holds numeric "non-unit" properties (boss tower ranges, stored loot ...), string
/// metadata ("heroId", "heroLevel", "skillName") and its raw saved state in json (a building's own
/// keys, such as "barracks", "boostTime" and "resources"), all written back by ToJSON.
/// </summary>
public class MapObject
{
    /// <summary>
    /// The number the object was made with; kept with it as "type".
    /// </summary>
    public int type;
    public int uniqueId;
    public string idString;
    public int level;
    public float x;
    public float y;
    public float constructionTime;
    public float ammoLeft;
    public XBow.Mode XbowMode;
    public InfernoTower.Mode infernoMode;
    public bool isTakenoko;
    public Dictionary<string, string> metadata = new Dictionary<string, string>();
    public JSONNode json = new JSONClass();
    private Dictionary<string, float> nonUnitProperties = new Dictionary<string, float>();

    public MapObject(int type)
    {
        this.type = type;
    }

    public MapObject(JSONNode json)
    {
        this.json = json;
        type = json["type"].AsInt;
        uniqueId = json["uniqueId"].AsInt;
        idString = json["idString"];
        level = json["level"].AsInt;
        x = json["x"].AsFloat;
        y = json["y"].AsFloat;
        constructionTime = json["constructionTime"].AsFloat;
        ammoLeft = json["ammoLeft"].AsFloat;
        if (json["xbowMode"] != null)
            XbowMode = System.Enum.Parse<XBow.Mode>(json["xbowMode"]);
        if (json["infernoMode"] != null)
            infernoMode = System.Enum.Parse<InfernoTower.Mode>(json["infernoMode"]);
        isTakenoko = json["isTakenoko"].AsBool;
        Map.ReadStrings(json["metadata"], metadata);
        JSONClass values = json["properties"] as JSONClass;
        if (values != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in values)
                nonUnitProperties[pair.Key] = pair.Value.AsFloat;
        }
    }

    public JSONNode ToJSON()
    {
        json.Add("type", new JSONData(type));
        json.Add("uniqueId", new JSONData(uniqueId));
        json.Add("idString", idString);
        json.Add("level", new JSONData(level));
        json.Add("x", new JSONData(x));
        json.Add("y", new JSONData(y));
        json.Add("constructionTime", new JSONData(constructionTime));
        json.Add("ammoLeft", new JSONData(ammoLeft));
        json.Add("xbowMode", XbowMode.ToString());
        json.Add("infernoMode", infernoMode.ToString());
        json.Add("isTakenoko", new JSONData(isTakenoko));
        json.Add("metadata", Map.WriteStrings(metadata));
        JSONClass values = new JSONClass();
        foreach (KeyValuePair<string, float> pair in nonUnitProperties)
            values.Add(pair.Key, new JSONData(pair.Value));
        json.Add("properties", values);
        return json;
    }

    /// <summary>
    /// Building time still to run; the building is under construction until it is done.
    /// </summary>
    public bool underConstruction { get { return constructionTime > 0; } }

    public UnitDefinition unit { get { return UnitDatabase.instance.GetUnitById(idString); } }

    public bool HasNonUnitProperty(string key)
    {
        return nonUnitProperties.ContainsKey(key);
    }

    /// <summary>
    /// A numeric property kept with this object; 0 when it has none.
    /// </summary>
    public float this[string key]
    {
        get
        {
            float value;
            nonUnitProperties.TryGetValue(key, out value);
            return value;
        }
        set { nonUnitProperties[key] = value; }
    }

    /// <summary>
    /// The unit's property at this object's level; 0 for an unknown unit.
    /// </summary>
    public float this[UnitPropertyType type]
    {
        get
        {
            UnitDefinition definition = unit;
            return definition ? definition.GetProperty(type, level) : 0;
        }
    }

    public static implicit operator bool(MapObject mapObject)
    {
        return (object)mapObject != null;
    }
}
