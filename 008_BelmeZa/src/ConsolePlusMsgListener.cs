using System;
using UnityEngine;
using System.Collections.Generic;

namespace BelmeZa
{
    // ================================================================================
    //  Dispatch incoming logging requests to subscribers.
    public static class ConsolePlusMsgListener
    {
        #region Constants

        // Only the last N messages are kept in the history.
        // All the messages before are erased to prevent performance issues.

        private const int MAX_HISTORY_SIZE = 1024;

        #endregion Constants

        #region Variables

        /// <summary>
        /// A single delegate answers logger name requests; assigning it replaces any earlier
        /// handler.
        /// </summary>
        public static Func<object, IList<string>> OnGetLoggerNames;

        private static readonly Queue<ConsolePlusEvent> mHistory = new Queue<ConsolePlusEvent>(MAX_HISTORY_SIZE);

        // The program's log lines reach the hub from its first use on.
        static ConsolePlusMsgListener()
        {
            ConsolePlusAppender.Attach();
        }

        #endregion Variables

        #region Properties

        /* ======================================================================== */

        private static event Action<object, ConsolePlusEvent> LoggingEventNotififations = null;

        private static event Action<object, string> LoggerCreationEventNotififations = null;

        #endregion Properties

        #region Publishers

        /* ======================================================================== */
        // Publish logging request to the subscribers.

        public static void PublishLoggingEvent(object aSender, ConsolePlusEvent aLoggingEvent)
        {
            // At capacity the oldest event is dropped before the new one is added, so the history
            // never holds more than 1024 events; the 1025th publish drops the first.
            if (mHistory.Count >= MAX_HISTORY_SIZE)
            {
                mHistory.Dequeue();
            }
            mHistory.Enqueue(aLoggingEvent);

            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            Action<object, ConsolePlusEvent> theProxy = LoggingEventNotififations;
            if (theProxy != null)
            {
                theProxy(aSender, aLoggingEvent);
            }
        }

        /* ======================================================================== */
        // Publish logger creation to the subscribers.

        public static void PublishLoggerCreationEvent(object aSender, string aLoggerName)
        {
            // Same local copy as for logging events; with no subscribers the name is simply
            // dropped.
            Action<object, string> theProxy = LoggerCreationEventNotififations;
            if (theProxy != null)
            {
                theProxy(aSender, aLoggerName);
            }
        }

        #endregion Publishers

        #region Subscribers

        /* ======================================================================== */
        // Subscribe to logging request notifications.
        public static void SubscribeToLoggingEvents(Action<object, ConsolePlusEvent> aCallback) { LoggingEventNotififations += aCallback; }
        public static void UnsubscribeFromLoggingEvents(Action<object, ConsolePlusEvent> aCallback) { LoggingEventNotififations -= aCallback; }

        /// <summary>
        /// Returns a copy of the history, so callers can iterate it while new events are published.
        /// </summary>
        public static ICollection<ConsolePlusEvent> GetHistory()
        {
            return mHistory.ToArray();
        }
        public static void ClearHistory()
        {
            mHistory.Clear();
        }

        /* ======================================================================== */
        // Subscribe to Hierarchy notifications.

        public static void SubscribeToLoggerHierarchyChanges(Action<object, string> aCallback) { LoggerCreationEventNotififations += aCallback; }
        public static void UnsubscribeFromLoggerHierarchyChanges(Action<object, string> aCallback) { LoggerCreationEventNotififations -= aCallback; }

        /* ======================================================================== */
        // see if there is a listener that is requesting a list of known loggers
        public static IList<string> GetCurrentLoggerNames()
        {
            // Stays null when no handler is set, so callers must accept a null list.
            IList<string> theList = null;
            if (OnGetLoggerNames != null)
            {
                theList = OnGetLoggerNames(null);
            }
            return theList;
        }

        #endregion Subscribers
    } // class ConsolePlusMsgListener
// ================================================================================
} // namespace BelmeZa
