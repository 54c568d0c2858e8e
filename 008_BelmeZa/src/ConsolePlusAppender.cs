/*
 * Publishes every message the engine logs as a ConsolePlusEvent, once Attach has subscribed to
 * Application.logMessageReceived. For each message, OnLogMessageReceived takes the thread name,
 * the wall-clock and real-time stamps, and a level mapped from the engine's LogType. It also walks
 * the current stack to find the first frame outside the engine and the logging code, and stores
 * that frame as the location.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Turns every line the program logs (the engine's log callback) into a ConsolePlusEvent
    /// published through ConsolePlusMsgListener. The location is taken from the first caller
    /// outside the engine and the logging code.
    /// </summary>
    public static class ConsolePlusAppender
    {
        private const string LOGGER_NAME = "Unity";
        /// <summary>
        /// Set once and never cleared, so the handler is added at most one time and no message is
        /// published twice.
        /// </summary>
        private static bool s_Attached;

        public static void Attach()
        {
            if (!s_Attached)
            {
                s_Attached = true;
                Application.logMessageReceived += OnLogMessageReceived;
            }
        }

        private static void OnLogMessageReceived(string aCondition, string aStackTrace, UnityEngine.LogType aLogType)
        {
            // RenderedMessage and LaidOutMessage both hold the raw condition text. An unnamed
            // thread is shown by its managed id. TimeStamp_ms is real time since startup in
            // milliseconds, so 1.5 s becomes 1500.
            var theEvent = new ConsolePlusEvent
            {
                LoggerName = LOGGER_NAME,
                RenderedMessage = aCondition,
                LaidOutMessage = aCondition,
                ThreadName = Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(),
                TimeStamp = DateTime.Now,
                TimeStamp_ms = (long)(Time.realtimeSinceStartup * 1000f),
                LevelIndex = ToLevel(aLogType),
                LocationInformation = GetLocation(),
            };
            ConsolePlusMsgListener.PublishLoggingEvent(null, theEvent);
        }

        private static LevelIndices ToLevel(UnityEngine.LogType aLogType)
        {
            // Log maps to Debug and Warning to Warn. Error, Assert, Exception and any other value
            // all map to Error.
            switch (aLogType)
            {
                case UnityEngine.LogType.Log: return LevelIndices.Debug;
                case UnityEngine.LogType.Warning: return LevelIndices.Warn;
                default: return LevelIndices.Error;
            }
        }

        private static LocationInfo GetLocation()
        {
            // Skipping 2 frames drops GetLocation and OnLogMessageReceived. Passing true captures
            // file and line data. A null frame array becomes empty, so FindIndex below gives -1.
            StackFrame[] frames = new StackTrace(2, true).GetFrames() ?? new StackFrame[0];
            int first = Array.FindIndex(frames, f => !IsLoggingFrame(f));
            // Every frame belongs to the logging code, or there are none, so an empty location is
            // returned.
            if (first < 0)
            {
                return new LocationInfo();
            }

            // Keeps the frames from the first caller outward: with 10 frames and first = 3 there
            // are 7 items, and item 0 is frames[3].
            var theLocation = new LocationInfo(frames.Length - first);
            for (int i = first; i < frames.Length; i++)
            {
                var method = frames[i].GetMethod();
                theLocation.StackFrames[i - first] = new StackFrameItem
                {
                    ClassName = method.DeclaringType == null ? "?" : method.DeclaringType.FullName,
                    MethodName = method.Name,
                    FileName = frames[i].GetFileName() ?? "?",
                    LineNumber = frames[i].GetFileLineNumber().ToString(),
                };
            }
            // The top-level class, method, file and line repeat item 0, the caller closest to the
            // log call.
            StackFrameItem theCaller = theLocation.StackFrames[0];
            theLocation.ClassName = theCaller.ClassName;
            theLocation.MethodName = theCaller.MethodName;
            theLocation.FileName = theCaller.FileName;
            theLocation.LineNumber = theCaller.LineNumber;
            return theLocation;
        }

        private static bool IsLoggingFrame(StackFrame aFrame)
        {
            Type type = aFrame.GetMethod() == null ? null : aFrame.GetMethod().DeclaringType;
            // A frame counts as logging code if it has no method or declaring type, belongs to
            // this class, is in any namespace starting with "UnityEngine", or is in exactly
            // "BelmeZa.Logging", which is where TaggedLogger lives.
            return type == null || type == typeof(ConsolePlusAppender) || (type.Namespace ?? "").StartsWith("UnityEngine") || type.Namespace == "BelmeZa.Logging";
        }
    }
}
