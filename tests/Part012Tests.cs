/*
 * Checks the logging layer: how log levels order and convert to Unity's types, how tagged loggers
 * from `LogManager` write through Unity's logger and respect its filter, and how `LogHandlerBase`
 * prefixes pictograms. Every line Unity receives is recorded as its type plus its message. The
 * filter is global, so `Dispose` sets it back to `Log`.
 */
using System;
using System.Collections.Generic;
using BelmeZa.Logging;
using Xunit;
using LogType = BelmeZa.Logging.LogType;
using UnityLogType = UnityEngine.LogType;

public class Part012Tests : IDisposable
{
    readonly List<string> m_Lines = new List<string>();
    readonly UnityEngine.Application.LogCallback m_Callback;

    public Part012Tests()
    {
        m_Callback = (message, stack, type) => m_Lines.Add(type + " " + message);
        UnityEngine.Application.logMessageReceived += m_Callback;
    }

    public void Dispose()
    {
        UnityEngine.Application.logMessageReceived -= m_Callback;
        UnityEngine.Debug.unityLogger.filterLogType = UnityLogType.Log;
    }

    [Fact]
    public void LevelsOrderAndConvert()
    {
        Assert.True(LogType.Trace < LogType.Info && LogType.Error < LogType.Fatal);
        // Fatal becomes Unity's `Error`, and Unity's `Exception` converts back to `Error`, so the
        // conversion is lossy in both directions.
        Assert.Equal(UnityLogType.Error, (UnityLogType)LogType.Fatal);
        Assert.Equal(LogType.Error, (LogType)UnityLogType.Exception);
        Assert.Equal("<color=#FCAF3EFF><b>/!\\</b></color>", LogType.Warning.PictogramRtf);
    }

    [Fact]
    public void TaggedLoggersFromLogManagerWriteThroughTheFacadeAndFilter()
    {
        ILog log = LogManager.GetLogger(typeof(Part012Tests));
        // Loggers are cached by the type's name, so the same instance comes back from
        // `TaggedLogger.Get`.
        Assert.Same(log, TaggedLogger.Get("Part012Tests"));
        log.LogFormat(UnityLogType.Warning, "{0} left", 3);
        // The tag and a colon come before the formatted message.
        Assert.Equal("Warning Part012Tests: 3 left", m_Lines[0]);

        // With the filter at `Warning`, `Log` entries are dropped, so "hidden" never reaches the
        // callback.
        UnityEngine.Debug.unityLogger.filterLogType = UnityLogType.Warning;
        Assert.False(log.CanLog(UnityLogType.Log));
        log.Log("hidden");
        // Braces in a message with no arguments are passed on unformatted.
        BelmeZa.Logging.Debug.LogError("shown {x}");
        Assert.Equal(new[] { "Warning Part012Tests: 3 left", "Error shown {x}" }, m_Lines);
    }

    [Fact]
    public void HandlerBasePrefixesPictogramsAndPassesPlainArgumentsAsGiven()
    {
        var seen = new List<string>();
        var handler = new LogHandlerBase(new Sink(seen));
        var logger = new Logger(UnityEngine.Debug.unityLogger, handler);
        // Error level adds the error pictogram before the tag.
        logger.LogError("net", "{down}");
        // `Log` level adds no pictogram, and "a{b}" comes through as an argument without being
        // read as a format.
        handler.LogFormat(UnityLogType.Log, null, "{0}", "a{b}");
        Assert.Equal(LogType.Error.PictogramRtf + " net: {down}", seen[0]);
        Assert.Equal("a{b}", seen[1]);
    }

    class Sink : UnityEngine.ILogHandler
    {
        readonly List<string> m_Seen;
        public Sink(List<string> aSeen) { m_Seen = aSeen; }
        /// <summary>
        /// The sink formats the text itself, so `seen` holds the final strings.
        /// </summary>
        public void LogFormat(UnityLogType aType, UnityEngine.Object aContext, string aFormat, params object[] aArgs) { m_Seen.Add(string.Format(aFormat, aArgs)); }
        public void LogException(Exception aException, UnityEngine.Object aContext) { }
    }
}
