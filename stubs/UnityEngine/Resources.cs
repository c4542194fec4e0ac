// Stand-in for UnityEngine.Resources (the Unity engine is not available here): text assets are read from
// <Application.dataPath>/Resources/<path>.<txt|xml|json|csv|bytes>; any other asset type is a blank placeholder
// (a prefab is an inactive GameObject kept out of the scene), the same object for every load of a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Unity also reads .html, .htm, .yaml and .fnt files as text assets.
        /// </summary>
        static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".csv", ".bytes" };
        static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var key = (Application.dataPath + "|" + path.ToLowerInvariant(), type);
            if (s_loaded.TryGetValue(key, out var asset) && asset) return asset;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = FindText(path);
                asset = file == null ? null : new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
            }
            else asset = Placeholder(type, Path.GetFileName(path));
            if (asset != null) s_loaded[key] = asset;
            return asset;
        }

        /// <summary>
        /// Frees nothing and is done at once, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        static string FindText(string path)
        {
            var root = Path.Combine(Application.dataPath, "Resources");
            if (!Directory.Exists(root)) return null;
            foreach (var ext in s_textExtensions)
                if (File.Exists(Path.Combine(root, path + ext))) return Path.Combine(root, path + ext);
            // Unity's resource paths ignore case.
            var want = path.Replace('\\', '/');
            return Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).FirstOrDefault(f =>
            {
                var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                return s_textExtensions.Any(e => rel.Equals(want + e, StringComparison.OrdinalIgnoreCase));
            });
        }

        /// <summary>
        /// Makes a blank object of a concrete type for any path; Unity's Load returns null when no
        /// asset is there.
        /// </summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = new GameObject(name) { m_isPrefabAsset = true, m_activeSelf = false };
                return type == typeof(GameObject) ? go : go.GetComponent(type) ?? Engine.AddComponent(go, type, true);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            Object obj;
            try { obj = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { obj = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            obj.name = name;
            return obj;
        }
    }
}
