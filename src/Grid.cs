using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The building grid of a scene. Its GridObjects are the ones parented under it.
/// </summary>
public class Grid : MonoBehaviour, IEnumerable<GridObject>
{
    public void Add(GridObject gridObject)
    {
        gridObject.transform.parent = transform;
    }

    public void Clear()
    {
        foreach (GridObject gridObject in this)
        {
            // Unparented at once, since Destroy only takes effect at the end of the frame.
            gridObject.transform.parent = null;
            Destroy(gridObject.gameObject);
        }
    }

    public IEnumerator<GridObject> GetEnumerator()
    {
        List<GridObject> gridObjects = new List<GridObject>();
        foreach (GridObject gridObject in GetComponentsInChildren<GridObject>())
        {
            if (gridObject.transform.parent == transform)
                gridObjects.Add(gridObject);
        }
        return gridObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
