// Engine stand-in: Debug logging through unityLogger (console output + Application log callbacks); drawing is a no-op.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public class Debug
    {
        static readonly Logger s_Logger = new Logger(new DebugLogHandler());

        public static ILogger unityLogger { get { return s_Logger; } }
        public static ILogger logger { get { return s_Logger; } }
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, format, args); }
        public static void LogFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Log, context, format, args); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, format, args); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, context, format, args); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Error, format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Error, context, format, args); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception, context); }

        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(object message) { s_Logger.Log(LogType.Assert, message); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(object message, Object context) { s_Logger.Log(LogType.Assert, message, context); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition, object message, Object context) { if (!condition) s_Logger.Log(LogType.Assert, message, context); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void DebugBreak() { }
        public static void ClearDeveloperConsole() { }
    }
}
