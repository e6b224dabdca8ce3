// The village part of the Main scene: its controller, the "main" pool and the grid holding the
// player's buildings from Game's map, placed as the controllers place them.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AddVillage(Transform sceneRoot)
		{
			Add<GameController>(sceneRoot, "GameController");
			AddMainPool(sceneRoot);
			Grid grid = Add<Grid>(sceneRoot, "Grid");
			foreach (MapObject mapObject in Game.instance.map)
			{
				GameObject prefab = mapObject.unit ? mapObject.unit.prefab : null;
				if (!prefab)
				{
					Debug.LogError("No prefab for map object " + mapObject.idString);
					continue;
				}
				GridObject gridObject = ((GameObject)Object.Instantiate(prefab)).GetComponent<GridObject>();
				gridObject.name = mapObject.idString + "_" + mapObject.uniqueId;
				gridObject.transform.position = new Vector3(mapObject.x + gridObject.size.x * 0.5f, 0, mapObject.y + gridObject.size.y * 0.5f);
				gridObject.mapObject = mapObject;
				grid.Add(gridObject);
				gridObject.SnapToGrid();
			}
		}
	}
}
