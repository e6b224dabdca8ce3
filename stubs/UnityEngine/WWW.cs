// Stand-in for the Unity engine: WWW reading local files only, and AssetBundle.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public byte[] bytes { get; internal set; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class WWW : IDisposable
    {
        // A read takes two frames, half of it arriving on the first.
        readonly int startFrame = Host.frame;
        readonly byte[] data;

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            // Only local paths are read, and any other scheme gets this error, while Unity
            // downloads over the network.
            if (url.Contains("://") && !url.StartsWith("file://")) error = "Cannot resolve destination host: " + url;
            else if (!File.Exists(path)) error = "Couldn't open file " + path;
            else data = File.ReadAllBytes(path);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get; }
        public bool isDone { get { return Host.frame >= startFrame + 2; } }
        public float progress { get { return Math.Min(1f, (Host.frame - startFrame) / 2f); } }
        string err;
        public string error { get { return isDone ? err : null; } private set { err = value; } }
        public byte[] bytes { get { return isDone ? data : null; } }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return bytes == null ? null : new AssetBundle { name = Path.GetFileNameWithoutExtension(url), bytes = bytes }; } }
        public void Dispose() { }
    }
}
