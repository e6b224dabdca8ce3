using UnityEngine;
using Apex.Services;

/// <summary>
/// A trained unit idling in the village. It is posted on the message bus once, and the first army
/// camp with room claims it.
/// </summary>
public class Troop : MonoBehaviour
{
    public UnitDefinition unitDefinition;
    public MapObjectController armyCamp;

    void Start()
    {
        GameServices.messageBus.Post(this);
    }
}
