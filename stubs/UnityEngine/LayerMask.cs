// Stand-in for the Unity engine: LayerMask and the project's layer list (the game's Resources/Layers.json, {"name": index}).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct LayerMask
    {
        static Dictionary<string, int> layers;
        public int value;

        static Dictionary<string, int> Layers
        {
            get
            {
                if (layers != null) return layers;
                // A missing or malformed Layers.json makes every layer lookup throw here, where a
                // Unity layer lookup never fails this way.
                return layers = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(Path.Combine(Host.resourcesPath, "Layers.json")));
            }
        }

        public static int NameToLayer(string layerName) { return Layers.TryGetValue(layerName, out int i) ? i : -1; }

        public static string LayerToName(int layer)
        {
            foreach (KeyValuePair<string, int> p in Layers) if (p.Value == layer) return p.Key;
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
            return mask;
        }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
    }
}
