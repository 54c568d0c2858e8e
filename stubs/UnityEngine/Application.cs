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
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string identifier { get; set; } = "com.standin.game";
        public static string bundleIdentifier { get { return identifier; } set { identifier = value; } }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        // Stand-in records: Quit() and OpenURL() only note what was asked.
        public static bool quitRequested { get; set; }
        public static string lastOpenedURL { get; set; }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), "TemporaryCache"); } }

        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { lastOpenedURL = url; }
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
