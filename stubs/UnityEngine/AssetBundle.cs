// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here): a bundle is a folder or a zip file of
// text assets. An asset is named by its path inside the bundle, or its file name with or without the extension,
// ignoring case.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, TextAsset> m_loaded = new Dictionary<string, TextAsset>();

        /// <summary>Opens a folder or a zip file; null (with an error logged) when it is neither.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            var ab = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                if (Directory.Exists(path))
                    foreach (var f in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                        ab.m_files[Path.GetRelativePath(path, f).Replace('\\', '/')] = File.ReadAllBytes(f);
                else if (File.Exists(path))
                    using (var zip = ZipFile.OpenRead(path))
                        foreach (var e in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                            using (var s = e.Open())
                            using (var m = new MemoryStream()) { s.CopyTo(m); ab.m_files[e.FullName.Replace('\\', '/')] = m.ToArray(); }
                else { Debug.LogError("Unable to open archive file: " + path); return null; }
            }
            catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
            return ab;
        }

        string Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Replace('\\', '/');
            if (m_files.ContainsKey(name)) return m_files.Keys.First(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
            bool Match(string k) => k.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase) || Path.GetFileName(k).Equals(name, StringComparison.OrdinalIgnoreCase)
                || Path.ChangeExtension(k, null).Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase)
                || Path.ChangeExtension(k, null).EndsWith("/" + name, StringComparison.OrdinalIgnoreCase);
            return m_files.Keys.FirstOrDefault(Match);
        }
        TextAsset Asset(string key)
        {
            if (!m_loaded.TryGetValue(key, out var t) || !t) m_loaded[key] = t = new TextAsset(m_files[key], Path.GetFileNameWithoutExtension(key));
            return t;
        }

        public bool Contains(string name) => Find(name) != null;
        public string[] GetAllAssetNames() => m_files.Keys.Select(k => k.ToLowerInvariant()).ToArray();
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            var key = Find(name);
            return key != null && type.IsAssignableFrom(typeof(TextAsset)) ? Asset(key) : null;
        }
        public Object[] LoadAllAssets() => m_files.Keys.Select(Asset).ToArray<Object>();
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets().OfType<T>().ToArray();

        /// <summary>Frees the bundle; with true the text assets already loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var t in m_loaded.Values) DestroyImmediate(t);
            m_loaded.Clear();
            m_files.Clear();
        }
    }
}
