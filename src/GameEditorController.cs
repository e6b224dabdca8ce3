/*
 * Runs the map editor scene: it turns on Game's editor mode, adds the editor GUI scene, and keeps
 * the current Map, which it also sets as Game's hero source. Loading a map from a JSON file clears
 * the Grid and spawns one GridObject per MapObject; saving first has every GridObject write its
 * position back into its MapObject. A new building is created at the grid point under the screen
 * centre and handed to GridCursor. CommitBuilding then gives it a MapObject and detaches it, while
 * CancelBuilding destroys it.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;

public class GameEditorController : MonoBehaviour
{
    private static GameEditorController _instance;
    /// <summary>
    /// Falls back to a scene search when read before Awake has set the field.
    /// </summary>
    static public GameEditorController instance
    {
        get
        {
            if(_instance == null)
                _instance = (GameEditorController)FindObjectOfType(typeof(GameEditorController));

            return _instance;
        }
    }

	private Grid _grid;
	/// <summary>
	/// The scene search runs only until a Grid is found; after that the cached one is returned.
	/// </summary>
	public Grid grid
	{
		get
		{
			if(_grid == null)
				_grid = (Grid)FindObjectOfType(typeof(Grid));

			return _grid;
		}
	}

    private Map _map;
    public Map map
    {
        get { return _map; }
    }

    void Awake()
    {
        // LevelLoader reads this flag to force offline mode and to skip waiting for login.
        Game.editorMode = true;
        _instance = this;
    }
    
    void OnDestroy()
    {

    }

    void Start()
    {
		// Additive loading keeps the editor scene's own objects alive next to the GUI.
		Application.LoadLevelAdditive( "EditorGui" );

        NewMap();
    }

	private void NewMap()
	{
		_map = new Map(3);
		_map.width = 40;
		_map.height = 40;
		// Game reads heroes from this map, so every replacement of _map must set it again, as
		// LoadMap does.
		Game.instance.heroSource = _map;
	}

    public void LoadMap(string filename)
    {
        JSONNode json = JSON.Parse(File.ReadAllText(filename));
        _map = new Map(json);
        Game.instance.heroSource = _map;

        // The grid is cleared only after the new map is built, and the message is posted last so
        // listeners see the spawned objects.
        ClearMapObjects();
        SpawnMapObjects();

        Apex.Services.GameServices.messageBus.Post(new MapMessage { type = MapMessage.Type.DidDeserializeMap });
    }

    public void SaveMap(string filename)
    {
        if(_map)
        {
            // Without this sync the JSON would hold the positions objects had when spawned, not
            // where they were dragged.
            foreach(GridObject gridObject in grid)
                gridObject.UpdateMapObjectPosition();

            string json = _map.ToJSON().ToString();

            if(File.Exists(filename))
                File.Delete(filename);

            File.WriteAllText(filename, json);
        }
    }

    void SpawnMapObjects()
    {
        // Unknown unit ids yield null from SpawnMapObject and are skipped without a layer change.
        foreach(MapObject mapObject in _map)
        {
            GridObject buildingObj = SpawnMapObject(mapObject);
            if(buildingObj != null)
                buildingObj.gameObject.layer = LayerMask.NameToLayer("PlayerUnit");
        }
    }

    void ClearMapObjects()
    {
        grid.Clear();
    }

    void AddNewMapObject(UnitDefinition buildingDef)
    {
        MapObject mapObject = new MapObject(2);
        mapObject.idString = buildingDef.idString;
        mapObject.constructionTime = buildingDef.levels[0].time;

        // The ground is the XZ plane, so the map's y coordinate comes from world z; the point is
        // rounded to whole cells.
        Vector3 pos = GetCenteredGridPoint();
        mapObject.x = pos.x;
        mapObject.y = pos.z;

        _map.Add(mapObject);
        SpawnMapObject(mapObject);
    }

    /// <summary>
    /// Builds the prefab for a MapObject's unit id, parents it to the grid and offsets by half its
    /// size, so map coordinates mark a corner. For example, size (2,2) at map (10,5) gives local
    /// (11, 0.01, 6) before snapping. Returns null when the id has no definition.
    /// </summary>
    GridObject SpawnMapObject(MapObject mapObject)
    {
        UnitDatabase db = UnitDatabase.instance;
        UnitDefinition buildingDef = db.GetUnitById(mapObject.idString);

        if(buildingDef == null)
        {
            Debug.LogError("No Building Definition with name: " + mapObject.idString);
            return null;
        }

        Debug.Log("Spawning " + mapObject.idString);
        GameObject buildingObject = (GameObject)Instantiate(buildingDef.prefab, Vector3.zero, Quaternion.identity);
        GridObject gridObject = buildingObject.GetComponent<GridObject>();
        gridObject.transform.parent = grid.transform;
        gridObject.transform.localPosition = new Vector3(mapObject.x + (gridObject.size.x * 0.5f), 0.01f, mapObject.y + (gridObject.size.y * 0.5f));
        gridObject.SnapToGrid();

        buildingObject.SendMessage("EnterPassiveMode", SendMessageOptions.DontRequireReceiver);

        gridObject.mapObject = mapObject;

        return gridObject;
    }

    /// <summary>
    /// Places the prefab unrounded under the screen centre and leaves it on the cursor without a
    /// MapObject; CommitBuilding or CancelBuilding finishes it.
    /// </summary>
    public void SpawnBuilding(GameObject buildingPrefab, bool addToMap = true)
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        Vector3 pos = RayToGridPoint(ray);
        pos.y = 0;
        GameObject newBuilding = (GameObject)Instantiate(buildingPrefab, grid.transform.TransformPoint(pos), Quaternion.identity);
        GridObject gridObj = newBuilding.GetComponent<GridObject>();
        gridObj.SendMessage("EnterPassiveMode", SendMessageOptions.DontRequireReceiver);
        gridObj.transform.parent = grid.transform;
        gridObj.SnapToGrid();
        GridCursor.instance.Attach(gridObj);
    }

    public void CommitBuilding()
    {
        GridObject gridObject = GridCursor.instance.gridObject;

        if(gridObject == null)
        {
            Debug.LogError("Trying to commit null building");
            return;
        }

        if(gridObject.mapObject != null)
        {
            Debug.LogError("Trying to commit building that already has a map object");
            return;
        }

        UnitDefinition buildingDef = UnitDatabase.instance.GetUnitById(gridObject.unitId);

        if(buildingDef == null)
        {
            Debug.Log("No building definition for " + gridObject.unitId);
            return;
        }

        // No x or y is set here; SaveMap fills the position through UpdateMapObjectPosition.
        MapObject mapObject = new MapObject(4);
        mapObject.level = 1;
        mapObject.idString = buildingDef.idString;
        mapObject.constructionTime = 0;
        map.Add(mapObject);

        gridObject.mapObject = mapObject;

        GridCursor.instance.Detach();
    }

    public void CancelBuilding()
    {
        GridObject gridObject = GridCursor.instance.gridObject;
        // Detaching comes before destroying so the cursor never keeps a destroyed object.
        GridCursor.instance.Detach ();
        if(gridObject != null)
            Destroy(gridObject.gameObject);
    }

    Vector3 GetCenteredGridPoint()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        Vector3 pos = RayToGridPoint(ray);
        pos.x = Mathf.Round(pos.x);
        pos.z = Mathf.Round(pos.z);

        return pos;
    }

    Vector3 RayToGridPoint(Ray ray)
    {
        // Distance along the ray to the plane y = 0, e.g. origin y 10 and direction y -0.5 give
        // 20. A ray parallel to the plane gives an infinite or NaN distance.
        float dist = -ray.origin.y / ray.direction.y;
        Vector3 p = ray.GetPoint(dist);
        // The hit point is returned in grid-local space, not world space.
        p = grid.transform.InverseTransformPoint(p);
        return p;
    }
}
