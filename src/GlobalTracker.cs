/*
 * Gives scene-wide access to one TargetTracker through a lazily found singleton whose cached
 * lookups are refreshed after a new instance awakes.
 */
using UnityEngine;

public class GlobalTracker : MonoBehaviour
{
	private static GlobalTracker _instance;
	
	public static GlobalTracker instance {
		get {
			if(_instance == null)
				_instance = FindObjectOfType<GlobalTracker>();
			return _instance;
		}
	}
	
	void Awake()
	{
		// Clearing the cache makes the next instance access search the scene again.
		_instance = null;
	}
	
    private PathologicalGames.TargetTracker _tracker;
    public PathologicalGames.TargetTracker tracker
    {
        get
        {
            // If uninitialized, get component
            if (_tracker == null)
                _tracker = gameObject.GetComponent<PathologicalGames.TargetTracker>();
            return _tracker;
        }
    }
	
	public PathologicalGames.TargetList targets { get { return tracker.targets; } }
}
