using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A village map: its buildings, the heroes kept with it and string metadata ("troopOverride",
/// "heroOverride", troop counts and levels by unit id). Keys of its JSON that it does not know are
/// kept and written back.
/// </summary>
public class Map : IEnumerable<MapObject>, IHeroSource
{
    /// <summary>
    /// The number the map was made with; kept with it as "type".
    /// </summary>
    public int type;
    public int width;
    public int height;
    public List<MapObject> mapObjects = new List<MapObject>();
    public List<HeroInstance> heroes = new List<HeroInstance>();
    public Dictionary<string, string> metadata = new Dictionary<string, string>();
    private JSONClass json = new JSONClass();

    public Map(int type)
    {
        this.type = type;
    }

    public Map(JSONNode json)
    {
        this.json = (JSONClass)json;
        type = json["type"].AsInt;
        width = json["width"].AsInt;
        height = json["height"].AsInt;
        for (int i = 0; i < json["mapObjects"].Count; i++)
            mapObjects.Add(new MapObject(json["mapObjects"][i]));
        for (int i = 0; i < json["heroes"].Count; i++)
        {
            HeroInstance hero = new HeroInstance();
            hero.FromJSON(json["heroes"][i]);
            heroes.Add(hero);
        }
        ReadStrings(json["metadata"], metadata);
    }

    public JSONNode ToJSON()
    {
        json.Add("type", new JSONData(type));
        json.Add("width", new JSONData(width));
        json.Add("height", new JSONData(height));
        JSONArray objects = new JSONArray();
        foreach (MapObject mapObject in mapObjects)
            objects.Add(mapObject.ToJSON());
        json.Add("mapObjects", objects);
        JSONArray heroList = new JSONArray();
        foreach (HeroInstance hero in heroes)
            heroList.Add(hero.ToJSON());
        json.Add("heroes", heroList);
        json.Add("metadata", WriteStrings(metadata));
        return json;
    }

    internal static void ReadStrings(JSONNode node, Dictionary<string, string> strings)
    {
        JSONClass values = node as JSONClass;
        if (values != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in values)
                strings[pair.Key] = pair.Value;
        }
    }

    internal static JSONClass WriteStrings(Dictionary<string, string> strings)
    {
        JSONClass values = new JSONClass();
        foreach (KeyValuePair<string, string> pair in strings)
            values.Add(pair.Key, pair.Value);
        return values;
    }

    public void Add(MapObject mapObject)
    {
        mapObjects.Add(mapObject);
    }

    /// <summary>
    /// A map keeps one hero per character (the editor's hero grid has a row each, ticked again on a load).
    /// </summary>
    public void AddHero(HeroInstance hero)
    {
        if (!heroes.Exists(h => h.characterId == hero.characterId))
            HeroInstance.AddTo(heroes, hero);
    }

    public void RemoveHero(int uniqueId)
    {
        heroes.RemoveAll(h => h.uniqueId == uniqueId);
    }

    public IEnumerator<MapObject> GetEnumerator()
    {
        return mapObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public static implicit operator bool(Map map)
    {
        return (object)map != null;
    }
}
