// Stand-in for the Unity engine: Resources and TextAsset, reading the shipped data files.
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
    }

    public sealed class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

        /// <summary>
        /// The type is ignored: only .json or .txt files load, always as a TextAsset, while Unity
        /// loads any asset type.
        /// </summary>
        public static Object Load(string path, System.Type type)
        {
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(Host.resourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }
}
