using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller of the village scene. Trained troops get a village Troop each, which walks to an
/// army camp with room.
/// </summary>
public class GameController : SceneController
{
    public static GameController instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SpawnUpdatedTroops();
        // The village is up: the loading panels that covered its load go.
        if (LevelLoader.instance != null)
            LevelLoader.instance.DismissLoadingPanels();
    }

    public void SpawnUpdatedTroops()
    {
        Dictionary<UnitDefinition, int> spawned = new Dictionary<UnitDefinition, int>();
        foreach (Troop troop in FindObjectsOfType<Troop>())
        {
            int count;
            spawned.TryGetValue(troop.unitDefinition, out count);
            spawned[troop.unitDefinition] = count + 1;
        }

        foreach (UnitDefinition unit in UnitDatabase.instance.units)
        {
            int count;
            spawned.TryGetValue(unit, out count);
            for (int i = count; i < Game.instance.GetTroops(unit) && unit.prefab; i++)
            {
                GameObject troopObject = (GameObject)Instantiate(unit.prefab, transform.position, Quaternion.identity);
                Troop troop = troopObject.GetComponent<Troop>();
                troop.unitDefinition = unit;
            }
        }
    }
}
