// Stand-in for UnityEngine.Application (the Unity engine is not available here): folders set by the player, the
// platform, version and language (a mobile game on Android by default), OpenURL recorded and Quit flagged.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public static string dataPath { get; set; } = "";
        public static string streamingAssetsPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = "";
        public static void SetPaths(string data, string streaming, string persistent)
        {
            dataPath = data; streamingAssetsPath = streaming; persistentDataPath = persistent;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Every URL the game asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }

        /// <summary>Set by Quit; the player ends the program when it sees it.</summary>
        public static bool quitRequested { get; set; }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }
}
