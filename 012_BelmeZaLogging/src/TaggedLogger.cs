/*
 * An ILog that writes every message through the engine's default Logger with a fixed tag. Get
 * returns one cached instance per tag, and every level and format overload forwards the tag, the
 * message and the optional context object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa.Logging
{
    /// <summary>
    /// A logger bound to one tag, writing through the facade's Logger so every line reads
    /// "tag: message" behind its level pictogram. One instance per tag.
    /// </summary>
    public class TaggedLogger : ILog
    {
        /// <summary>
        /// Shared by all callers. Get with an equal tag always returns the same instance, which
        /// then lives for the rest of the program.
        /// </summary>
        private static readonly Dictionary<string, TaggedLogger> s_Loggers = new Dictionary<string, TaggedLogger>();

        private readonly string m_Tag;

        private TaggedLogger(string aTag)
        {
            m_Tag = aTag;
        }

        public static TaggedLogger Get(string aTag)
        {
            TaggedLogger lLogger;
            // A null tag makes the dictionary throw ArgumentNullException.
            if (!s_Loggers.TryGetValue(aTag, out lLogger))
            {
                lLogger = new TaggedLogger(aTag);
                s_Loggers.Add(aTag, lLogger);
            }
            return lLogger;
        }

        private static Logger Logger
        {
            // Debug.logger is read on every call. If it is not a Logger, the cast throws
            // InvalidCastException.
            get { return (Logger)Debug.logger; }
        }

        public bool CanLog(UnityEngine.LogType aLogType)
        {
            // Goes by the Logger's own filter, so it follows any filter change made after this
            // logger was created.
            return Logger.IsLogTypeAllowed(aLogType);
        }

        public void Log(object aMessage)
        {
            Logger.Log(UnityEngine.LogType.Log, m_Tag, aMessage);
        }

        public void Log(object aMessage, Object aContext)
        {
            Logger.Log(UnityEngine.LogType.Log, m_Tag, aMessage, aContext);
        }

        public void LogWarning(object aMessage)
        {
            Logger.LogWarning(m_Tag, aMessage);
        }

        public void LogWarning(object aMessage, Object aContext)
        {
            Logger.LogWarning(m_Tag, aMessage, aContext);
        }

        public void LogError(object aMessage)
        {
            Logger.LogError(m_Tag, aMessage);
        }

        public void LogError(object aMessage, Object aContext)
        {
            Logger.LogError(m_Tag, aMessage, aContext);
        }

        public void LogFormat(UnityEngine.LogType aLogType, string aFormat, params object[] aArgs)
        {
            // The message is formatted before the filter is applied. A placeholder with no
            // matching argument throws FormatException.
            Logger.Log(aLogType, m_Tag, string.Format(aFormat, aArgs));
        }

        public void LogFormat(UnityEngine.LogType aLogType, Object aContext, string aFormat, params object[] aArgs)
        {
            Logger.Log(aLogType, m_Tag, string.Format(aFormat, aArgs), aContext);
        }
    }
}
