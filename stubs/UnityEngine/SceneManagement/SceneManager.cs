// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available here). Scenes hold no data here: a load
// happens at the end of the frame, destroys every root object not kept with DontDestroyOnLoad, and raises
// sceneLoaded, on which the game's start code builds that scene's objects.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        static Scene s_active = new Scene("", 0);
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly List<string> s_buildScenes = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Always 1, even after additive loads; Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount => 1;
        /// <summary>
        /// Counts only the scenes loaded so far, unlike Unity's fixed build list.
        /// </summary>
        public static int sceneCountInBuildSettings => s_buildScenes.Count;
        public static Scene GetActiveScene() => s_active;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => s_pending.Add((name, mode, new AsyncOperation()));
        public static void LoadScene(int index) => LoadScene(NameOf(index));
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation { progress = 0.9f };
            s_pending.Add((name, mode, op));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(NameOf(index));
        /// <summary>
        /// An unknown index becomes its number as the name; Unity reports an error.
        /// </summary>
        static string NameOf(int index) => index >= 0 && index < s_buildScenes.Count ? s_buildScenes[index] : index.ToString();
        static int IndexOf(string name) { int i = s_buildScenes.IndexOf(name); if (i < 0) { s_buildScenes.Add(name); i = s_buildScenes.Count - 1; } return i; }

        internal static void ProcessPending()
        {
            while (s_pending.Count > 0)
            {
                var (name, mode, op) = s_pending[0];
                s_pending.RemoveAt(0);
                var old = s_active;
                if (mode == LoadSceneMode.Single)
                {
                    Engine.UnloadScene();
                    sceneUnloaded?.Invoke(old);
                }
                // Additive loads also become active here; Unity keeps the active scene and raises
                // no activeSceneChanged.
                s_active = new Scene(name, IndexOf(name));
                Time.LevelLoaded();
                op.progress = 1f;
                op.isDone = true;
                activeSceneChanged?.Invoke(old, s_active);
                sceneLoaded?.Invoke(s_active, mode);
            }
        }

        /// <summary>Forgets the scenes and handlers (a fresh start, for tests).</summary>
        public static void Reset() { s_pending.Clear(); s_active = new Scene("", 0); sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}
