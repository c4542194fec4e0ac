// Stand-in for UnityEngine.Debug (the Unity engine is not available here): the log goes to the console, or to the
// handler that the player or a test sets.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        /// <summary>Where log lines go; by default the standard output.</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Sink(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Sink(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Sink(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Sink(LogType.Exception, e?.ToString());
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Sink(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Sink(LogType.Assert, message?.ToString()); }
        /// <summary>
        /// The draw calls and Break do nothing here; in Unity the draw calls show lines in the
        /// editor's Scene view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }
}
