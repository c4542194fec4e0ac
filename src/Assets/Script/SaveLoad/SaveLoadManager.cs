using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.SaveLoad
{
    /// <summary>
    /// Saves and restores the participants: the managers named below that are present now (a live script of that
    /// class or a subclass, or a created singleton) and have Serialize/Deserialize. Each is stored under its name in
    /// one of two JSON files under persistentDataPath: the global file (scenario progress, settings, notifications,
    /// sound mutes) and the game file (the scenario being played, made by New inside a scenario, removed by Delete);
    /// IsSaveExist reports the game file. Participants absent at save time keep what the file held.
    /// </summary>
    public class SaveLoadManager : Singleton<SaveLoadManager>
    {
        private const string SOUND = "SoundManager";
        private static readonly string[] s_global = { "ScenarioManager", "GlobalSettings", "LocalNotificationManager" };
        private static readonly string[] s_game =
        {
            "GameSettings", "TimeManager", "TutorialManagerTemp", "WorldManager", "LandscapeManager", "AbilityManager",
            "DarkForceManager", "DisasterManager", "DisasterSequenceManager", "SequenceManager", "CharacterManager",
            "AIManager", "NewsManager", "CameraControl",
        };
        private readonly SerializationContext m_context = new SerializationContext();

        private static string GlobalPath { get { return Application.persistentDataPath + "/save_global.json"; } }
        private static string GamePath { get { return Application.persistentDataPath + "/save_game.json"; } }

        public bool IsSaveExist()
        {
            return File.Exists(GamePath);
        }

        /// <summary>Writes the global file, and the game file when it exists and a scenario is on (not with globalOnly).</summary>
        public void Save(bool globalOnly = false)
        {
            Write(GlobalPath, s_global);
            if (!globalOnly && IsSaveExist() && ScenarioManager.Instance != null && ScenarioManager.Instance.IsInScenario)
            {
                Write(GamePath, s_game);
            }
        }

        public void Load()
        {
            Read(GlobalPath, s_global);
            Read(GamePath, s_game);
        }

        /// <summary>Starts a new save from the current state: inside a scenario a fresh game file, which later saves keep
        /// up to date; withGlobal first restores the global progress kept from earlier games.</summary>
        public void New(bool withGlobal = true)
        {
            if (withGlobal)
            {
                Read(GlobalPath, s_global);
            }
            Delete(false);
            Write(GlobalPath, s_global);
            if (ScenarioManager.Instance != null && ScenarioManager.Instance.IsInScenario)
            {
                Write(GamePath, s_game);
            }
        }

        /// <summary>Deletes the game file, and the global one too with withGlobal.</summary>
        public void Delete(bool withGlobal)
        {
            if (File.Exists(GamePath)) File.Delete(GamePath);
            if (withGlobal && File.Exists(GlobalPath)) File.Delete(GlobalPath);
        }

        private void Write(string path, string[] names)
        {
            Dictionary<string, object> file = ReadFile(path);
            foreach (var p in Participants(names))
            {
                object data = p.Value.Item2.Invoke(p.Value.Item1, new object[] { m_context });
                if (data != null) file[p.Key] = data;
            }
            if (names == s_global && SoundManager.Instance != null)
            {
                file[SOUND] = new Dictionary<string, object> { { "0", SoundManager.Instance.mutedMusic }, { "1", SoundManager.Instance.mutedSFX } };
            }
            File.WriteAllText(path, Json.Serialize(file));
        }

        private void Read(string path, string[] names)
        {
            Dictionary<string, object> file = ReadFile(path);
            foreach (var p in Participants(names))
            {
                object data;
                if (file.TryGetValue(p.Key, out data) && data is Dictionary<string, object>)
                {
                    p.Value.Item3.Invoke(p.Value.Item1, new object[] { m_context, new CWDictionary<string, object>((Dictionary<string, object>)data) });
                }
            }
            object sound;
            if (names == s_global && SoundManager.Instance != null && file.TryGetValue(SOUND, out sound) && sound is Dictionary<string, object>)
            {
                var mutes = (Dictionary<string, object>)sound;
                if (Convert.ToBoolean(mutes["0"]) != SoundManager.Instance.mutedMusic) SoundManager.MuteMusic();
                if (Convert.ToBoolean(mutes["1"]) != SoundManager.Instance.mutedSFX) SoundManager.MuteSFX();
            }
        }

        private static Dictionary<string, object> ReadFile(string path)
        {
            var data = File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
            return data ?? new Dictionary<string, object>();
        }

        /// <summary>Name -> (object, Serialize, Deserialize) of each named participant present now.</summary>
        private static Dictionary<string, Tuple<object, MethodInfo, MethodInfo>> Participants(string[] names)
        {
            var found = new Dictionary<string, Tuple<object, MethodInfo, MethodInfo>>();
            var candidates = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Cast<object>().ToList();
            foreach (Type t in typeof(SaveLoadManager).Assembly.GetTypes())
            {
                Type b = t.BaseType;
                if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>) && names.Contains(t.Name))
                {
                    object instance = b.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    if (instance != null) candidates.Add(instance);
                }
            }
            foreach (object o in candidates)
            {
                string name = null;
                for (Type t = o.GetType(); t != null && name == null; t = t.BaseType)
                {
                    if (names.Contains(t.Name)) name = t.Name;
                }
                if (name == null || found.ContainsKey(name)) continue;
                MethodInfo ser = o.GetType().GetMethod("Serialize", new[] { typeof(SerializationContext) });
                MethodInfo des = o.GetType().GetMethods().FirstOrDefault(m => m.Name == "Deserialize" && m.GetParameters().Length == 2
                    && m.GetParameters()[1].ParameterType.IsAssignableFrom(typeof(CWDictionary<string, object>)));
                if (ser != null && des != null) found[name] = Tuple.Create(o, ser, des);
            }
            return found;
        }
    }
}
