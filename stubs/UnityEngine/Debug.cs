// Engine stand-in: Debug logging through unityLogger (console output + Application log callbacks); drawing is a no-op.
using System;

namespace UnityEngine
{
    public class Debug
    {
        static readonly Logger s_Logger = new Logger(new DebugLogHandler());

        public static ILogger unityLogger { get { return s_Logger; } }
        public static ILogger logger { get { return s_Logger; } }
        /// <summary>
        /// Fixed at true in this stub, while Unity gives false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message, context); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void DebugBreak() { }
        public static void ClearDeveloperConsole() { }
    }
}
