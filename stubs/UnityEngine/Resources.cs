// Stands in for the Unity engine's Resources and TextAsset: text assets are read from the Resources folder next to the program; prefabs are the placeholders the host registered (EngineHost.RegisterPrefab), else null.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
        public byte[] bytes => m_bytes;
        public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml" };

        public static Object Load(string path) { return (Object)EngineHost.LoadPrefab(path) ?? LoadText(path); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // A path the scene never filled in names nothing.
            if (path == null) return null;
            GameObject prefab = EngineHost.LoadPrefab(path);
            if (prefab != null && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
            if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? LoadText(path) : null;
        }

        /// <summary>
        /// The asset is loaded in full during this call, where Unity loads it in the background
        /// over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { m_asset = Load(path) }; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { m_asset = Load<T>(path) }; }
        /// <summary>
        /// Frees nothing, unlike Unity, which unloads assets that nothing references anymore.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Resources paths ignore letter case, so each segment is matched without it.
        static TextAsset LoadText(string path)
        {
            string directory = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && directory != null; i++)
                directory = Directory.Exists(directory) ? Directory.GetDirectories(directory).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            if (directory == null || parts.Length == 0 || !Directory.Exists(directory)) return null;
            string file = Directory.GetFiles(directory).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)
                && TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            return file == null ? null : new TextAsset(parts[parts.Length - 1], File.ReadAllBytes(file));
        }
    }
}
