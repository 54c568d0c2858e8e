namespace BelmeZa.Logging
{
    /// <summary>
    /// A named logger, as LogManager hands them out.
    /// </summary>
    public interface ILog
    {
        bool CanLog(UnityEngine.LogType aLogType);
        void Log(object aMessage);
        void LogFormat(UnityEngine.LogType aLogType, string aFormat, params object[] aArgs);
    }
}
