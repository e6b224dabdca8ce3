/// <summary>
/// A view that shows a map object.
/// </summary>
public interface IMapObjectDisplay
{
    MapObject mapObject { set; }
}
