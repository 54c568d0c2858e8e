using UnityEngine;

namespace BelmeZa.Logging
{
    /// <summary>
    /// A named logger, as LogManager hands them out.
    /// </summary>
    public interface ILog
    {
        bool CanLog(UnityEngine.LogType aLogType);
        void Log(object aMessage);
        void Log(object aMessage, Object aContext);
        void LogWarning(object aMessage);
        void LogWarning(object aMessage, Object aContext);
        void LogError(object aMessage);
        void LogError(object aMessage, Object aContext);
        void LogFormat(UnityEngine.LogType aLogType, string aFormat, params object[] aArgs);
        void LogFormat(UnityEngine.LogType aLogType, Object aContext, string aFormat, params object[] aArgs);
    }
}
