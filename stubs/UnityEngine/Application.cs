// Engine stand-in: application settings and paths (persistentDataPath from UNITY_PERSISTENT_DATA_PATH), log callbacks.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static readonly Dictionary<LogType, StackTraceLogType> s_StackTraceTypes = new Dictionary<LogType, StackTraceLogType>();

        static Application()
        {
            RuntimePlatform p;
            string env = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
            platform = !string.IsNullOrEmpty(env) && Enum.TryParse(env, true, out p) ? p : RuntimePlatform.LinuxPlayer;
        }

        // Stand-in settings: the platform the program believes it runs on (env var UNITY_PLATFORM, else LinuxPlayer).
        public static RuntimePlatform platform { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static bool isEditor { get; set; }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string identifier { get; set; } = "com.standin.game";
        public static string bundleIdentifier { get { return identifier; } set { identifier = value; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Unity fixes this path per platform and game and reads no environment variable.
                // This stub takes UNITY_PERSISTENT_DATA_PATH, or else a folder beside the program,
                // and creates that directory on every read.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        /// <summary>
        /// These do nothing here, while Unity closes the player, opens the URL and saves a
        /// screenshot file.
        /// </summary>
        public static void Quit() { }
        public static void OpenURL(string url) { }
        public static void CaptureScreenshot(string filename, int superSize = 0) { }

        public static StackTraceLogType GetStackTraceLogType(LogType logType)
        {
            StackTraceLogType t;
            return s_StackTraceTypes.TryGetValue(logType, out t) ? t : StackTraceLogType.ScriptOnly;
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { s_StackTraceTypes[logType] = stackTraceType; }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback main = logMessageReceived, threaded = logMessageReceivedThreaded;
            if (main != null) main(condition, stackTrace, type);
            if (threaded != null) threaded(condition, stackTrace, type);
        }
    }
}
