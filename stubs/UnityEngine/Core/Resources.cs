// Stand-in for Unity's Resources (engine not on these machines): Load finds the prefabs that the
// scene code registers and the files under src/Resources (copied beside the program): images load as
// Texture2D, text files as TextAsset. FindObjectsOfTypeAll returns scene components, inactive ones
// included.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Reset() { assets.Clear(); }

        /// <summary>Registers a prefab under its Resources path; the hierarchy leaves the scene.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            EngineHost.MakePrefab(prefab);
            assets[path] = prefab;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out Object found))
            {
                string dir = Path.GetDirectoryName(Path.Combine(Root, path));
                string file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
                if (file == null) return null;
                found = LoadFile(path, file);
            }
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            List<Object> list = new List<Object>();
            if (!Directory.Exists(dir)) return list.ToArray();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string key = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file);
                list.Add(assets.TryGetValue(key, out Object o) ? o : LoadFile(key, file));
            }
            return list.ToArray();
        }

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Object LoadFile(string key, string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object o;
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                o = tex;
            }
            else
            {
                o = new TextAsset(File.ReadAllText(file));
            }
            o.name = Path.GetFileNameWithoutExtension(file);
            assets[key] = o;
            return o;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            // Only components known to the host are searched. Unity also returns GameObjects and
            // loaded assets such as textures, but here asking for those types gives an empty
            // array.
            foreach (Component c in EngineHost.components)
            {
                if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }
    }
}
