using UnityEngine;

/// <summary>
/// Context view of the building the grid cursor holds; UpdateDisplay hands that building to
/// every IMapObjectDisplay under the scene's ContextWidget.
/// </summary>
public class ContextWidget : MonoBehaviour
{
    public static void UpdateDisplay()
    {
        ContextWidget widget = FindObjectOfType<ContextWidget>();
        if (widget == null)
            return;
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject == null || gridObject.mapObject == null)
            return;
        foreach (MonoBehaviour display in widget.GetComponentsInChildren<MonoBehaviour>())
        {
            if (display is IMapObjectDisplay)
                ((IMapObjectDisplay)display).mapObject = gridObject.mapObject;
        }
    }
}
