using UnityEngine;

/// <summary>
/// Carries the building being placed or moved. Dropping a building that was moved snaps it to
/// the grid and sends it OnDragEnd.
/// </summary>
public class GridCursor : MonoBehaviour
{
    static GridCursor _instance;
    public static GridCursor instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GridCursor>() ?? new GameObject("GridCursor").AddComponent<GridCursor>();
            return _instance;
        }
    }

    public GridObject gridObject { get; private set; }
    Vector3 attachedAt;

    public void Attach(GridObject gridObject)
    {
        ForceDetach();
        this.gridObject = gridObject;
        attachedAt = gridObject.transform.position;
    }

    public void Detach()
    {
        GridObject dropped = gridObject;
        gridObject = null;
        if (dropped && dropped.transform.position != attachedAt)
        {
            dropped.SnapToGrid();
            dropped.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void ForceDetach()
    {
        if (gridObject)
            Detach();
    }
}
