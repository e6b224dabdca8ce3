/*
 * Builds the village at Start. Each MapObject in Game's map becomes an instance of its unit
 * definition's prefab, centred on its footprint and parented and snapped under the scene's Grid.
 * Troops are then topped up to the counts Game reports, and any loading panels are dismissed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller of the village scene. It places the player's buildings from Game's map on the scene's
/// grid, and trained troops get a village Troop each, which walks to an army camp with room.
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
        SpawnMapObjects();
        SpawnUpdatedTroops();
        // The village is up: the loading panels that covered its load go.
        if (LevelLoader.instance != null)
            LevelLoader.instance.DismissLoadingPanels();
    }

    void SpawnMapObjects()
    {
        Grid grid = (Grid)FindObjectOfType(typeof(Grid));
        foreach (MapObject mapObject in Game.instance.map)
        {
            UnitDefinition buildingDef = UnitDatabase.instance.GetUnitById(mapObject.idString);
            // A map object whose id has no definition is logged and skipped, so the rest of the
            // map still loads.
            if (!buildingDef)
            {
                Debug.LogError("No Building Definition with id: " + mapObject.idString);
                continue;
            }
            GameObject building = (GameObject)Instantiate(buildingDef.prefab, Vector3.zero, Quaternion.identity);
            GridObject gridObject = building.GetComponent<GridObject>();
            gridObject.name = mapObject.idString + "_" + mapObject.uniqueId;
            // Map x and y are the footprint corner, so half the size is added: x=3 with size.x=2
            // centres at 4, and SnapToGrid then keeps 4.
            gridObject.transform.position = new Vector3(mapObject.x + gridObject.size.x * 0.5f, 0, mapObject.y + gridObject.size.y * 0.5f);
            gridObject.mapObject = mapObject;
            building.SendMessage("InitForVillage", SendMessageOptions.DontRequireReceiver);
            grid.Add(gridObject);
            // Snapping rounds localPosition, so it comes after Add parents the building under the
            // grid.
            gridObject.SnapToGrid();
        }
    }

    public void SpawnUpdatedTroops()
    {
        // Troops already in the scene are counted per unit, so a repeat call spawns only the
        // difference: 5 reported and 3 present gives 2 new ones.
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
            // Units without a prefab spawn none, and surplus troops are not removed.
            for (int i = count; i < Game.instance.GetTroops(unit) && unit.prefab; i++)
            {
                GameObject troopObject = (GameObject)Instantiate(unit.prefab, transform.position, Quaternion.identity);
                Troop troop = troopObject.GetComponent<Troop>();
                troop.unitDefinition = unit;
            }
        }
    }
}
