using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A building on the grid: its footprint in cells, its unit and the map object it stands for.
/// The map object's x and y are the footprint's corner, the transform is its centre.
/// </summary>
public class GridObject : MonoBehaviour
{
    static List<GridObject> selection = new List<GridObject>();

    public string unitId;
    public Vector2 size = Vector2.one;
    public SpriteRenderer structureSprite;
    public Animation artRootAnimation;
    public MapObject mapObject;

    public static bool HasSelection { get { return selection.Count > 0; } }

    public static List<GridObject> GetSelection()
    {
        return selection;
    }

    public UnitDefinition unitDefinition
    {
        get { return mapObject ? mapObject.unit : UnitDatabase.instance.GetUnitById(unitId); }
    }

    public int level { get { return mapObject ? mapObject.level : 1; } }

    public void SnapToGrid()
    {
        Vector3 position = transform.localPosition;
        position.x = Mathf.Round(position.x - size.x * 0.5f) + size.x * 0.5f;
        position.z = Mathf.Round(position.z - size.y * 0.5f) + size.y * 0.5f;
        transform.localPosition = position;
    }

    public void UpdateMapObjectPosition()
    {
        if (mapObject == null)
            return;
        Vector3 position = transform.localPosition;
        mapObject.x = position.x - size.x * 0.5f;
        mapObject.y = position.z - size.y * 0.5f;
    }

    void OnClick()
    {
        // A tap selects this building alone.
        selection.Clear();
        selection.Add(this);
    }

    void OnDestroy()
    {
        selection.Remove(this);
    }
}
