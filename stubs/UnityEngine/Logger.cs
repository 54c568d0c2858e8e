// Engine stand-in: the engine's ILogger, filtering by type and passing messages to its handler.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Logger : ILogger
    {
        const string kTagFormat = "{0}: {1}";

        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
        {
            if (!logEnabled) return false;
            if (logType == LogType.Exception) return true;
            return filterLogType != LogType.Exception && logType <= filterLogType;
        }

        static string GetString(object message)
        {
            if (message == null) return "Null";
            IFormattable f = message as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }

        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", GetString(message)); }
        public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", GetString(message)); }
        public void Log(LogType logType, string tag, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, kTagFormat, tag, GetString(message)); }
        public void Log(LogType logType, string tag, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, kTagFormat, tag, GetString(message)); }
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(string tag, object message) { Log(LogType.Log, tag, message); }
        public void Log(string tag, object message, Object context) { Log(LogType.Log, tag, message, context); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag, message); }
        public void LogWarning(string tag, object message, Object context) { Log(LogType.Warning, tag, message, context); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag, message); }
        public void LogError(string tag, object message, Object context) { Log(LogType.Error, tag, message, context); }
        public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception) { if (logEnabled) logHandler.LogException(exception, null); }
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
    }
}
