// Stand-in for the Unity engine: the host side (frame loop, lifecycle calls, scenes, prefabs, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static float frameStep = 1 / 30f;
        public static int frame;
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static event Action BeforeFrame;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool inFrame;
        internal static int building;

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneNames.Add(name);
            scenes[name] = build;
        }

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name) { prefabRoot = true };
            prefabs[name] = go;
            return go;
        }

        public static GameObject GetPrefab(string name) { return name != null && prefabs.TryGetValue(name, out GameObject go) ? go : null; }

        public static void RunSeconds(float seconds) { Step((int)Math.Ceiling(seconds / frameStep - 1e-4)); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                inFrame = true;
                try { Frame(); }
                finally { inFrame = false; }
            }
        }

        /// <summary>
        /// Frame itself calls only Start and Update on behaviours, with no FixedUpdate or
        /// LateUpdate step as in Unity's player loop.
        /// </summary>
        static void Frame()
        {
            frame++;
            Time.Advance();
            FlushDestroys();
            BeforeFrame?.Invoke();
            for (var fresh = Live(b => !b.started); fresh.Length > 0; fresh = Live(b => !b.started))
                foreach (MonoBehaviour mb in fresh)
                    if (!mb.started && mb.enabledCalled)
                    {
                        mb.started = true;
                        if (Invoke(mb, "Start", null, false) is IEnumerator routine) mb.StartCoroutine(routine);
                    }
            foreach (MonoBehaviour mb in Live(b => b.started))
                if (mb.enabledCalled) Invoke(mb, "Update", null, false);
            Coroutine.Resume(false);
            Coroutine.Resume(true);
            FlushDestroys();
            Scenes.EndOfFrame();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live(b => b.awoken)) Call(mb, "OnApplicationPause", paused, true);
        }

        public static void Reset()
        {
            for (int i = 0; i < 5; i++)
                foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.isPrefab).ToArray()) DestroyNow(go);
            Coroutine.all.Clear();
            pendingDestroy.Clear();
            Scenes.Clear();
            frame = 0;
            Time.Clear();
            PlayerPrefs.DeleteAll();
            Random.InitState(0);
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        static MonoBehaviour[] Live(Func<MonoBehaviour, bool> which) { return behaviours.Where(b => b.enabledCalled && which(b)).ToArray(); }

        internal static void Propagate(GameObject go, bool on)
        {
            if (on && (building > 0 || !go.live)) return;
            if (!on) Coroutine.Stop(c => c.owner.go == go);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (on) Activate(mb); else Deactivate(mb);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Propagate(child.gameObject, on);
        }

        internal static void Wake(GameObject go) { if (go.live) Propagate(go, true); }

        internal static void Activate(MonoBehaviour mb)
        {
            if (building > 0 || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Invoke(mb, "Awake", null, false); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.go.live) { mb.enabledCalled = true; Invoke(mb, "OnEnable", null, false); }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enabledCalled) { mb.enabledCalled = false; Invoke(mb, "OnDisable", null, false); }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.live) Propagate(go, false);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.destroyed = true;
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) { if (!c.go.destroyed) Debug.LogError("Destroying a Transform is not allowed."); else c.destroyed = true; return; }
                Coroutine.Stop(x => x.owner == c);
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    if (mb.awoken) Invoke(mb, "OnDestroy", null, false);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            Invoke(mb, name, arg, hasArg);
            return true;
        }

        static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            int n = m.GetParameters().Length;
            if (n == 1 && !hasArg) { Debug.LogError(name + " needs an argument"); return null; }
            try { return m.Invoke(mb, n == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}
