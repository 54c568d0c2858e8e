/*
 * Implements Unity's logger interface on top of another ILogger, which supplies the enabled flag,
 * the filter level and the allow check, while output goes to a replaceable handler. Each message
 * that passes the check is wrapped in a LogItem carrying its level, optional tag, format and
 * arguments. The item is handed to the handler as the only argument of the format "{0}". The
 * handler's formatting therefore calls LogItem.ToString, and a handler such as LogHandlerBase can
 * find the item in the first argument slot. Exceptions skip the type check and need only the
 * enabled flag.
 */
using System;
using UnityEngine;

namespace BelmeZa.Logging
{
  	public class Logger : ILogger, ILogHandler
	{
		#region Fields (3)

		/// <summary>
		/// Used twice. As the LogItem format, it inserts a plain message verbatim so braces in it
		/// are not parsed; as the handler format, it makes the handler render just the item.
		/// </summary>
		protected const string FLAT_FORMAT_STR = "{0}";
		/// <summary>
		/// Logger keeps no filter state itself; logEnabled, filterLogType and IsLogTypeAllowed all
		/// read and write this logger.
		/// </summary>
		protected readonly ILogger m_UnityLoggerIntf;
		protected ILogHandler m_LogHandler;

		#endregion Fields

		#region Constructors (1)

		public Logger(ILogger aUnityLoggerIntf, ILogHandler aLogHandlerIntf)
		{
			if (aUnityLoggerIntf == null)
			{
				throw new ArgumentNullException("aUnityLoggerIntf");
			}

			m_UnityLoggerIntf = aUnityLoggerIntf;
			// Assigned through the property; the handler can be replaced at any time, and each
			// call uses whichever handler is current.
			this.logHandler = aLogHandlerIntf;
		}

		#endregion Constructors

		#region Properties (3)

		public ILogHandler logHandler
		{
            get { return m_LogHandler; }
			set { m_LogHandler = value; }
		}

		/// <summary>
		/// Writes go straight to the wrapped logger, so with Debug's setup, changing this also
		/// changes UnityEngine.Debug's logger.
		/// </summary>
		public bool logEnabled
        {
            get { return m_UnityLoggerIntf.logEnabled; }
            set { m_UnityLoggerIntf.logEnabled = value; }
        }

        public UnityEngine.LogType filterLogType
        {
            get { return m_UnityLoggerIntf.filterLogType; }
            set { m_UnityLoggerIntf.filterLogType = value; }
        }

		#endregion Properties

		#region Methods (16)

		#region Public Methods (16)

		public bool IsLogTypeAllowed(UnityEngine.LogType aLogType)
		{
			return m_UnityLoggerIntf.IsLogTypeAllowed(aLogType);
		}

		public void Log(UnityEngine.LogType aLogType, object aMessage)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				// Level is a BelmeZa LogType, so the Unity type is converted through its table.
				// Unity's Assert becomes the Error level here, while the handler below still
				// receives Assert as its log type.
				var logItem = new LogItem()
				{
					Level = aLogType,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(aLogType, null, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(UnityEngine.LogType aLogType, object aMessage, UnityEngine.Object aContext)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				var logItem = new LogItem()
				{
					Level = aLogType,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(aLogType, aContext, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(UnityEngine.LogType aLogType, string aTag, object aMessage)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				// With a tag, the item renders as "Tag: message"; tag "Net" and message "down"
				// give "Net: down".
				LogItem logItem = new LogItem()
				{
					Level = aLogType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(aLogType, null, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(UnityEngine.LogType aLogType, string aTag, object aMessage, UnityEngine.Object aContext)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				LogItem logItem = new LogItem()
				{
					Level = aLogType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(aLogType, aContext, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(object aMessage)
		{
			// The level converts to Unity's Log for the allow check and converts back again when
			// passed to the handler.
			LogType logType = LogType.Log;

			if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(logItem.Level, null, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(string aTag, object aMessage)
		{
			LogType logType = LogType.Log;

			if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Log, null, FLAT_FORMAT_STR, logItem);
			}
		}

		public void Log(string aTag, object aMessage, UnityEngine.Object aContext)
		{
			LogType logType = LogType.Log;

			if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Log, aContext, FLAT_FORMAT_STR, logItem);
			}
		}

		public void LogWarning(string aTag, object aMessage)
        {
            LogType logType = LogType.Warning;

            if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Warning, null, FLAT_FORMAT_STR, logItem);
			}
        }

        public void LogWarning(string aTag, object aMessage, UnityEngine.Object aContext)
        {
        	LogType logType = LogType.Warning;

            if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Warning, aContext, FLAT_FORMAT_STR, logItem);
			}
        }

        public void LogError(string aTag, object aMessage)
        {
        	LogType logType = LogType.Error;

            if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Error, null, FLAT_FORMAT_STR, logItem);
			}
        }

        public void LogError(string aTag, object aMessage, UnityEngine.Object aContext)
        {
        	LogType logType = LogType.Error;

            if (IsLogTypeAllowed(logType))
			{
				var logItem = new LogItem()
				{
					Level = logType,
					Tag = aTag,
					Format = FLAT_FORMAT_STR,
					Args = new object[] { aMessage }
				};
				this.logHandler.LogFormat(LogType.Error, aContext, FLAT_FORMAT_STR, logItem);
			}
        }

		public void LogFormat(UnityEngine.LogType aLogType, string aFormat, params object[] aArgs)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				// The caller's format and arguments go into the item unformatted, so formatting
				// happens only for messages that passed the check; the argument array is kept by
				// reference.
				var logItem = new LogItem()
				{
					Level = aLogType,
					Format = aFormat,
					Args = aArgs
				};
				// The handler sees "{0}" and not aFormat, so braces in aFormat are interpreted
				// only once, by LogItem.ToString.
				this.logHandler.LogFormat(aLogType, null, FLAT_FORMAT_STR, logItem);
			}
		}

		public void LogFormat(UnityEngine.LogType aLogType, UnityEngine.Object aContext, string aFormat, params object[] aArgs)
		{
			if (IsLogTypeAllowed(aLogType))
			{
				var logItem = new LogItem()
				{
					Level = aLogType,
					Format = aFormat,
					Args = aArgs
				};
				this.logHandler.LogFormat(aLogType, aContext, FLAT_FORMAT_STR, logItem);
			}
		}

		public void LogException(Exception aException)
		{
			if (this.logEnabled)
			{
				this.logHandler.LogException(aException, null);
			}
		}

		public void LogException(Exception aException, UnityEngine.Object aContext)
		{
			if (this.logEnabled)
			{
				this.logHandler.LogException(aException, aContext);
			}
		}
		#endregion Public Methods

		#endregion Methods
	}
}
