// Replacement for the PoolManager and TargetTracker plug-ins: pools spawning the host's prefabs by name, trackers finding targets in range.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The SpawnPools in the scene by name; an unknown name throws KeyNotFoundException.</summary>
    public class SpawnPoolsDict
    {
        internal readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key] { get { return pools[key]; } }
        public bool ContainsKey(string key) { return pools.ContainsKey(key); }
    }

    /// <summary>
    /// A pool registered under poolName (default: its object's name) while it exists. Spawn takes an instance of the
    /// prefab the host registered under that name (Host.GetPrefab), reusing a despawned one if any, places it and
    /// activates it under the pool; Despawn deactivates it and keeps it for the next Spawn.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();
        readonly List<KeyValuePair<string, Transform>> despawned = new List<KeyValuePair<string, Transform>>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools.pools[poolName] = this;
        }

        void OnDestroy()
        {
            SpawnPool p;
            if (PoolManager.Pools.pools.TryGetValue(poolName, out p) && p == this) PoolManager.Pools.pools.Remove(poolName);
        }

        public Transform Spawn(string prefabName) { return Spawn(prefabName, Vector3.zero, Quaternion.identity); }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform t = null;
            int i = despawned.FindIndex(kv => kv.Key == prefabName && kv.Value != null);
            if (i >= 0) { t = despawned[i].Value; despawned.RemoveAt(i); }
            else
            {
                GameObject prefab = Host.GetPrefab(prefabName);
                if (prefab == null) { Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName); return null; }
                t = ((GameObject)Object.Instantiate(prefab, pos, rot)).transform;
            }
            t.parent = transform;
            t.position = pos;
            t.rotation = rot;
            t.gameObject.SetActive(true);
            spawned[t] = prefabName;
            return t;
        }

        public void Despawn(Transform instance)
        {
            string name;
            if (!spawned.TryGetValue(instance, out name)) { Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " is not spawned here"); return; }
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.parent = transform;
            despawned.Add(new KeyValuePair<string, Transform>(name, instance));
        }

        public bool IsSpawned(Transform instance) { return spawned.ContainsKey(instance); }
    }

    /// <summary>Targets of a TargetTracker: GameObjects, nearest first.</summary>
    public class TargetList : List<GameObject> { }

    /// <summary>
    /// Finds targets around itself: while enabled, the active objects on its targetLayers with an enabled collider whose
    /// distance from the tracker is at most range.x, nearest first; recomputed each time targets is read.
    /// </summary>
    public class TargetTracker : MonoBehaviour
    {
        public LayerMask targetLayers;
        public int perimeterLayer { get; set; }
        public Vector3 range { get; set; } = Vector3.one;

        public TargetList targets
        {
            get
            {
                TargetList list = new TargetList();
                if (!enabled || !gameObject.activeInHierarchy) return list;
                Vector3 p = transform.position;
                foreach (Collider c in Object.FindObjectsOfType<Collider>())
                {
                    GameObject go = c.gameObject;
                    if (c.enabled && go != gameObject && !list.Contains(go) && (targetLayers.value & (1 << go.layer)) != 0
                        && Vector3.Distance(go.transform.position, p) <= range.x)
                        list.Add(go);
                }
                list.Sort((a, b) => Vector3.Distance(a.transform.position, p).CompareTo(Vector3.Distance(b.transform.position, p)));
                return list;
            }
        }
    }
}
