// Stands in for UnityEngine.AssetBundle: a zip archive whose entries are the assets.
//   NAME.prefab  a GameObject: one node a line, "root/child/node|Comp1 Comp2". The path is split on '/',
//                its first segment is the root; "|" and the space-separated component type names after it
//                are optional (UnityEngine types by short name, else a type of that full name in any loaded
//                assembly). Nodes on the way are created as needed. Names may hold spaces, not '/' or '|'.
//   NAME.unity   a scene, listed the same way (several roots allowed); see SceneManager.
//   NAME.shader  a Shader named NAME.   Any other entry (NAME.bytes/.txt/.lua...): a TextAsset named NAME.
// Prefabs load as templates: kept out of GameObject.Find and the player loop; Instantiate makes live copies.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Null when the bytes are not a zip archive.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            AssetBundle b = new AssetBundle();
            try
            {
                using (ZipArchive z = new ZipArchive(new MemoryStream(binary)))
                    foreach (ZipArchiveEntry e in z.Entries)
                    {
                        if (e.Name.Length == 0) continue;
                        MemoryStream m = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(m);
                        b.entries[e.Name] = m.ToArray();
                    }
            }
            catch (InvalidDataException) { return null; }
            loaded.Add(b);
            return b;
        }

        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null; }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string key in entries.Keys)
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = load(key);
                if (o != null && type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        // Done at once.
        public AssetBundleRequest LoadAllAssetsAsync()
        {
            List<Object> all = new List<Object>();
            foreach (string key in entries.Keys)
            {
                Object o = load(key);
                if (o != null) all.Add(o);
            }
            return new AssetBundleRequest(all.ToArray());
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (Object o in assets.Values) Destroy(o);
            destroyed = true;
        }

        Object load(string key)
        {
            Object o;
            if (assets.TryGetValue(key, out o)) return o;
            string ext = Path.GetExtension(key).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(key);
            if (ext == ".unity") return null;
            if (ext == ".prefab") o = build(entries[key], true)[0];
            else if (ext == ".shader") o = new Shader { name = name };
            else o = new TextAsset(name, entries[key]);
            return assets[key] = o;
        }

        // Creates the nodes listed in a .prefab/.unity entry; returns the roots in order.
        internal static List<GameObject> build(byte[] data, bool template)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (string raw in Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                int bar = line.IndexOf('|');
                string[] path = (bar < 0 ? line : line.Substring(0, bar)).Split('/');
                GameObject go = roots.Find(r => r.name == path[0]);
                if (go == null) roots.Add(go = node(path[0], null, template));
                for (int i = 1; i < path.Length; i++)
                {
                    Transform t = go.transform.Find(path[i]);
                    go = t != null ? t.gameObject : node(path[i], go, template);
                }
                if (bar < 0) continue;
                foreach (string c in line.Substring(bar + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = componentType(c);
                    if (type != typeof(Transform)) go.Attach((Component)Activator.CreateInstance(type, true), !template);
                }
            }
            return roots;
        }

        static GameObject node(string name, GameObject parent, bool template)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (template) GameObject.all.Remove(go);
            return go;
        }

        static Type componentType(string name)
        {
            Type t = typeof(Object).Assembly.GetType("UnityEngine." + name);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (t == null) t = a.GetType(name);
            if (t == null) throw new Exception("AssetBundle: unknown component type " + name);
            return t;
        }
    }
}
