/// <summary>
/// A storage; it holds the amount its map object stores under the resource's name.
/// </summary>
public class ResourceStorage : ResourceHolder<ResourceStorage>
{
    void Start()
    {
        MapObject mapObject = GetComponent<GridObject>().mapObject;
        string key = resourceType == ResourceType.Gold ? "gold" : resourceType == ResourceType.Elixir ? "elixir" : "darkElixir";
        if (mapObject && mapObject.HasNonUnitProperty(key))
            resource = mapObject[key];
    }
}
