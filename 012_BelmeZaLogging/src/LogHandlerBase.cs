/*
 * Wraps another ILogHandler and, when the first argument is a LogItem, prefixes the format with
 * that item's coloured level pictogram before passing the call on. Exceptions pass through
 * untouched.
 */
using System;
using UnityEngine;

namespace BelmeZa.Logging
{
    public class LogHandlerBase : ILogHandler
    {
        protected readonly ILogHandler m_UnityLogHandler;

        public LogHandlerBase(ILogHandler aOriginaLogHandler)
        {
            m_UnityLogHandler = aOriginaLogHandler;
        }

        public virtual void LogFormat(UnityEngine.LogType aLogType, UnityEngine.Object aContext, string aFormat, params object[] aArgs)
        {
            string newFormat;

            // Logger passes its LogItem as aArgs[0] with format "{0}", which is what this test
            // keys on; the item's Level must be set.
            if (aArgs.Length > 0 && aArgs[0] is LogItem)
            {
                // The pictogram is escaped because it becomes part of the format string. Trace's
                // "{#}" would otherwise be parsed as a format item; escaped as "{{#}}", it prints
                // as {#}.
                newFormat = string.Format("{0} {1}", EscapeString(((LogItem)aArgs[0]).Level.PictogramRtf), aFormat);
            }
            else
            {
                newFormat = aFormat;
            }

            m_UnityLogHandler.LogFormat(aLogType, aContext, newFormat, aArgs);
        }

        public virtual void LogException(Exception aException, UnityEngine.Object aContext)
        {
            m_UnityLogHandler.LogException(aException, aContext);
        }

        protected virtual string EscapeString(string aString)
        {
            return aString.Replace("{", "{{").Replace("}", "}}");
        }

        protected virtual void EscapeString(object[] aArgs)
        {
            for (int i = 0; i < aArgs.Length; ++i)
            {
                object instance = aArgs[i];
                if (instance != null)
                {
                    aArgs[i] = EscapeString(instance.ToString());
                }
            }
        }
    }
}
