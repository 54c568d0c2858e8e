/*
 * Copies Unity log messages into a file under the persistent data path while EnableLogFile is on.
 * Messages from Unity's threaded log callback and from the ILogHandler methods all go through
 * OnLogReceived into a string buffer. Errors, asserts and exceptions flush the buffer at once;
 * other entries wait for the next Update.
 */
using System;
using System.IO;
using UnityEngine;
using System.Diagnostics;
using BelmeZa;

internal class LogCatcher : MonoSingleton<LogCatcher>, ILogHandler
{
    private string
	    m_LogBuffer = string.Empty;

    private bool
        m_EnableLogToFile;

    private string
        m_LogFilePath;

    private bool
        m_IsWritingLog;

    private bool
        m_IsInitialisedWithoutProblems;

    private const string
        LOG_FILE_PATH_FORMAT = "{0}/Resources/{1}.log";

    private const string
        LOG_FILE_NAME = "DallaVex";

    private const string
        EOL = "\n";

    private const string
        TIMESTAMP_STRING = "Timestamp : ";

    public bool EnableLogFile
    {
        get
        {
            return m_EnableLogToFile;
        }
        set
        {
            m_EnableLogToFile = value;
        }
    }

    protected override void Init()
    {
        // Returns early on a repeat call so the callback is added only once.
        if(m_IsInitialisedWithoutProblems)
        {
            return;
        }

        m_IsInitialisedWithoutProblems = true;
        m_LogFilePath = string.Format(LOG_FILE_PATH_FORMAT, Application.persistentDataPath, LOG_FILE_NAME);

        // Creates an empty file if it is missing; any exception from that is swallowed.
        if(!File.Exists(m_LogFilePath))
        {
            try
            {
                StreamWriter
                    streamWriter = File.CreateText(m_LogFilePath);

                streamWriter.Close();
            }
            catch(Exception)
            {
            }
        }

        Application.logMessageReceivedThreaded += new Application.LogCallback(OnLogReceived);
    }

    protected void OnDestroy()
    {
        base.OnDestroy();

        Application.logMessageReceivedThreaded -= OnLogReceived;
    }

    private void OnLogReceived(string aLog, string aStackTrace, LogType aLogType)
    {
        if(m_EnableLogToFile)
        {
            AppendLogToBuffer(aLog, aStackTrace, aLogType);

            // With Unity's LogType order this matches Error, Assert and Exception, leaving Warning
            // and Log to the Update flush.
            if((int)aLogType < (int)LogType.Warning || (int)aLogType > (int)LogType.Log)
            {
                FlushBufferIntoFile();
            }
        }
    }

    private void AppendLogToBuffer(string aLog, string aStackTrace, LogType aLogType)
    {
        if(EDebugProperty.TIMESTAMP_ON_LOGS_ACTIVE.BoolValue)
        {
            // Prefixes the local time when that debug property is on.
            aLog = TIMESTAMP_STRING + DateTime.Now + " " + aLog;
        }

        m_LogBuffer += aLog + EOL;

        // Stack traces are kept only for the same three types.
        if((int)aLogType < (int)LogType.Warning || (int)aLogType > (int)LogType.Log)
        {
            m_LogBuffer += aStackTrace + EOL;
        }
    }

    private void FlushBufferIntoFile()
    {
        // A call arriving while a write is underway skips, leaving its text in the buffer for a
        // later flush.
        if(m_LogBuffer != string.Empty && !m_IsWritingLog)
        {
            m_IsWritingLog = true;
            File.AppendAllText(m_LogFilePath, m_LogBuffer);
            m_LogBuffer = string.Empty;
            m_IsWritingLog = false;
        }
    }

    private void Update()
    {
        // This per-frame flush is how Warning and Log entries reach the file.
        if(m_LogBuffer != string.Empty)
        {
            FlushBufferIntoFile();
        }
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
        // Logged as Exception, so it is flushed at once.
        OnLogReceived(exception.Message, exception.StackTrace, LogType.Exception);
    }

    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        OnLogReceived(string.Format(format, args), string.Empty, logType);
    }
}
