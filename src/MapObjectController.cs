using UnityEngine;

/// <summary>
/// Base of a building's behaviour: reaches its grid object and map object and shows a timer
/// popup over it.
/// </summary>
public class MapObjectController : MonoBehaviour
{
    GridObject _gridObject;
    public GridObject gridObject
    {
        get
        {
            if (_gridObject == null)
                _gridObject = GetComponent<GridObject>();
            return _gridObject;
        }
    }

    public MapObject mapObject { get { return gridObject ? gridObject.mapObject : null; } }

    public virtual string displayName { get { return gridObject.unitDefinition.name; } }

    protected HUDTimer hudTimer;

    protected void SetupTimerPopup()
    {
        hudTimer = new GameObject("HUDTimer").AddComponent<HUDTimer>();
        hudTimer.transform.parent = transform;
        hudTimer.transform.localPosition = Vector3.up;
        hudTimer.HideTimer();
    }

    protected void ReleaseTimerPopup()
    {
        Destroy(hudTimer.gameObject);
        hudTimer = null;
    }
}
