// Stand-in for the Unity engine: Application and scene loading through the builders the host registered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs registered scene builders instead of loading scene files; isEditor and isPlaying are
    /// fixed at false and true, and Quit only logs.
    /// </summary>
    public sealed class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Host.sceneNames.Count) Debug.LogError("Level " + index + " couldn't be loaded: not registered");
            else LoadLevel(Host.sceneNames[index]);
        }

        public static void LoadLevel(string name) { Scenes.Request(name, false, null); }
        public static void LoadLevelAdditive(string name) { Scenes.Request(name, true, null); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return Scenes.Request(levelName, false, new AsyncOperation()); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Scenes.Request(levelName, true, new AsyncOperation()); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    static class Scenes
    {
        class Load { public string name; public bool additive; public AsyncOperation op; }
        static readonly List<Load> pending = new List<Load>();

        internal static AsyncOperation Request(string name, bool additive, AsyncOperation op)
        {
            if (!Host.scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered");
                if (op != null) { op.isDone = true; op.progress = 1; }
                return op;
            }
            var load = new Load { name = name, additive = additive, op = op };
            if (op == null && !Host.inFrame) Perform(load); else pending.Add(load);
            return op;
        }

        internal static void EndOfFrame()
        {
            foreach (Load load in pending.ToArray())
            {
                // Progress is faked here: an async load rises by 0.3 per frame end up to a cap of
                // 0.9, and it is performed at the first frame end that finds it at 0.9.
                if (load.op != null && load.op.progress < 0.9f) { load.op.progress = System.Math.Min(0.9f, load.op.progress + 0.3f); continue; }
                pending.Remove(load);
                Perform(load);
            }
        }

        static void Perform(Load load)
        {
            if (!load.additive)
            {
                foreach (GameObject go in Host.objects.Where(g => g.transform.parent == null && !g.isPrefab && !g.keep).ToArray())
                    Host.DestroyNow(go);
                Application.loadedLevel = Host.sceneNames.IndexOf(load.name);
                Application.loadedLevelName = load.name;
            }
            Host.building++;
            try { Host.scenes[load.name](); }
            finally { Host.building--; }
            foreach (GameObject go in Host.objects.Where(g => g.transform.parent == null).ToArray()) Host.Wake(go);
            Host.FlushDestroys();
            if (load.op != null) { load.op.progress = 1; load.op.isDone = true; }
        }

        internal static void Clear()
        {
            pending.Clear();
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
        }
    }
}
