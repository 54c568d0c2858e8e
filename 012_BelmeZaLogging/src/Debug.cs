/*
 * Mirrors the UnityEngine.Debug static surface. Drawing, pause and developer-console calls go
 * straight to Unity. Every log, warning, error, exception and assertion goes through one shared
 * Logger, built in the static constructor around Unity's own logger and its handler. That Logger
 * reads its enabled flag and filter level from Unity's logger, so both keep working as in Unity,
 * and output reaches Unity's handler as a LogItem inside a plain "{0}" format. Logging methods
 * carry Conditional attributes, so a call and the evaluation of its arguments vanish unless one of
 * the listed symbols is defined where the call is compiled.
 */
using System;
using System.Diagnostics;

using Object = UnityEngine.Object;
using UnityDebug = UnityEngine.Debug;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;
using ILogger = UnityEngine.ILogger;

namespace BelmeZa.Logging
{
    public sealed class Debug
    {
        private static readonly ILogger ALLALOR_LOGGER;

        /// <summary>
        /// Runs once, before the first use of any member, and captures the handler Unity's logger
        /// holds at that moment. A handler assigned to Unity's logger later is not picked up here,
        /// because the wrapper keeps the old reference.
        /// </summary>
        static Debug()
        {
            ALLALOR_LOGGER = new Logger(UnityLoggerIntf, UnityLoggerIntf.logHandler);
        }

        /// <summary>
        /// Unity's default logger holds the filtering state, so this wrapper and UnityEngine.Debug
        /// share one enabled flag and one filter level.
        /// </summary>
        private static ILogger UnityLoggerIntf
        {
            get { return UnityDebug.logger; }
        }

        /// <summary>
        /// Returns the wrapper rather than Unity's logger, so callers get LogItem-based output.
        /// Setting logEnabled or filterLogType on it writes through to Unity's logger.
        /// </summary>
        public static ILogger logger
        {
            get { return ALLALOR_LOGGER; }
        }

        public static bool developerConsoleVisible
        {
            get { return UnityDebug.developerConsoleVisible; }
            set { UnityDebug.developerConsoleVisible = value; }
        }

        public static bool isDebugBuild
        {
            get { return UnityDebug.isDebugBuild; }
        }

        /// <summary>
        /// Passes everything through. A duration of 0 shows the line for a single frame, and depth
        /// testing lets nearer geometry hide it.
        /// </summary>
        public static void DrawLine(Vector3 aStart, Vector3 aEnd, Color aColor, float aDuration = 0.0f, bool aDepthTest = true)
        {
            UnityDebug.DrawLine(aStart, aEnd, aColor, aDuration, aDepthTest);
        }

        public static void DrawLine(Vector3 aStart, Vector3 aEnd)
        {
            UnityDebug.DrawLine(aStart, aEnd, Color.white);
        }

        public static void DrawRay(Vector3 aStart, Vector3 aDir)
        {
            UnityDebug.DrawRay(aStart, aDir, Color.white);
        }

        /// <summary>
        /// Turns the direction into an end point and draws a line, so aDir's length sets the ray's
        /// length: start (1, 0, 0) with direction (0, 2, 0) draws to (1, 2, 0).
        /// </summary>
        public static void DrawRay(Vector3 aStart, Vector3 aDir, Color aColor, float aDuration = 0.0f, bool aDepthTest = true)
        {
            UnityDebug.DrawLine(aStart, aStart + aDir, aColor, aDuration, aDepthTest);
        }

        public static void Break()
        {
            UnityDebug.Break();
        }

        public static void DebugBreak()
        {
            UnityDebug.DebugBreak();
        }

        /// <summary>
        /// Plain messages survive only when LOG_ALL, LOG_TRACE or LOG_DEBUG is defined at the call
        /// site. With only LOG_INFO, LOG_WARN or LOG_ERROR defined, the call and its argument
        /// expressions are removed, and at runtime Unity's filter level still applies to what
        /// remains.
        /// </summary>
        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        public static void Log(object aMessage)
        {
            ALLALOR_LOGGER.Log(LogType.Log, aMessage);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        public static void Log(object aMessage, Object aContext)
        {
            ALLALOR_LOGGER.Log(LogType.Log, aMessage, aContext);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        public static void LogFormat(string aFormat, params object[] aArgs)
        {
            // The format and arguments are stored in a LogItem and formatted only when the handler
            // renders it, after the allow check has passed.
            ALLALOR_LOGGER.LogFormat(LogType.Log, aFormat, aArgs);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        public static void LogFormat(Object aContext, string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(LogType.Log, aContext, aFormat, aArgs);
        }

        /// <summary>
        /// Error calls have the widest symbol list. Defining just LOG_ERROR keeps errors and
        /// exceptions while removing warning and plain log calls, and defining LOG_WARN keeps
        /// warnings as well.
        /// </summary>
        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogError(object aMessage)
        {
            ALLALOR_LOGGER.Log(LogType.Error, aMessage);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogError(object aMessage, Object aContext)
        {
            ALLALOR_LOGGER.Log(LogType.Error, aMessage, aContext);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogErrorFormat(string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(LogType.Error, aFormat, aArgs);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogErrorFormat(Object aContext, string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(LogType.Error, aContext, aFormat, aArgs);
        }

        public static void ClearDeveloperConsole()
        {
            UnityDebug.ClearDeveloperConsole();
        }

        /// <summary>
        /// Exceptions go through Logger.LogException, which checks only the enabled flag, so a
        /// filter level set on Unity's logger does not suppress them.
        /// </summary>
        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogException(Exception aException)
        {
            ALLALOR_LOGGER.LogException(aException, null);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        [Conditional("LOG_ERROR")]
        public static void LogException(Exception aException, Object aContext)
        {
            ALLALOR_LOGGER.LogException(aException, aContext);
        }

        /// <summary>
        /// Warnings need one of the symbols up to LOG_WARN; defining only LOG_ERROR removes these
        /// calls.
        /// </summary>
        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        public static void LogWarning(object aMessage)
        {
            ALLALOR_LOGGER.Log(LogType.Warning, aMessage);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        public static void LogWarning(object aMessage, Object aContext)
        {
            ALLALOR_LOGGER.Log(LogType.Warning, aMessage, aContext);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        public static void LogWarningFormat(string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(LogType.Warning, aFormat, aArgs);
        }

        [Conditional("LOG_ALL")]
        [Conditional("LOG_TRACE")]
        [Conditional("LOG_DEBUG")]
        [Conditional("LOG_INFO")]
        [Conditional("LOG_WARN")]
        public static void LogWarningFormat(Object aContext, string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(LogType.Warning, aContext, aFormat, aArgs);
        }

        /// <summary>
        /// Compiled in only when UNITY_ASSERTIONS is defined, independent of the LOG_ symbols. It
        /// logs the fixed text only when aCondition is false, at Unity's Assert type, which the
        /// shared Logger converts to the Error level for its LogItem.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, "Assertion failed");
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition, Object aContext)
        {
            if (!aCondition)
            {
                // The cast to object picks ILogger's message-and-context overload. A bare string
                // here would bind to the tag-and-message overload, making the text a tag and the
                // context the message.
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, (object)"Assertion failed", aContext);
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition, object aMessage)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, aMessage);
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition, string aMessage)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, aMessage);
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition, object aMessage, Object aContext)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, aMessage, aContext);
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool aCondition, string aMessage, Object aContext)
        {
            if (!aCondition)
            {
                // Same cast as above, so aMessage is logged as the message and not as a tag.
                ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, (object)aMessage, aContext);
            }
        }

        /// <summary>
        /// Formatting is deferred: aFormat and aArgs go into a LogItem and are formatted only by
        /// the handler, and only when aCondition is false.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public static void AssertFormat(bool aCondition, string aFormat, params object[] aArgs)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.LogFormat(UnityEngine.LogType.Assert, aFormat, aArgs);
            }
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void AssertFormat(bool aCondition, Object aContext, string aFormat, params object[] aArgs)
        {
            if (!aCondition)
            {
                ALLALOR_LOGGER.LogFormat(UnityEngine.LogType.Assert, aContext, aFormat, aArgs);
            }
        }

        /// <summary>
        /// Unlike Assert, this logs on every call with no condition to test; only the
        /// UNITY_ASSERTIONS symbol decides whether the call exists.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(object aMessage)
        {
            ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, aMessage);
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertion(object aMessage, Object aContext)
        {
            ALLALOR_LOGGER.Log(UnityEngine.LogType.Assert, aMessage, aContext);
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertionFormat(string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(UnityEngine.LogType.Assert, aFormat, aArgs);
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void LogAssertionFormat(Object aContext, string aFormat, params object[] aArgs)
        {
            ALLALOR_LOGGER.LogFormat(UnityEngine.LogType.Assert, aContext, aFormat, aArgs);
        }
    }
}
