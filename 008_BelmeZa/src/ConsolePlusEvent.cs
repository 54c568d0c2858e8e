/*
 * Holds one log entry as a plain serializable data object: message texts, level, logger and thread
 * names, two time stamps, location, exception, identity fields and an optional Unity object, each
 * exposed through a get/set property.
 */
using System;

namespace BelmeZa
{
    [Serializable]
    public class ConsolePlusEvent
    {
        #region Constants n' Variables


        private string mLoggerName;

        private string mRenderedMessage;

        private string mThreadName;

        private string mLaidOutMessage;

        private UnityEngine.Object mUnityContext;

        private LevelIndices mLevelIndex;

        private DateTime mTimeStamp;

        /// <summary>
        /// A separate millisecond count; nothing here keeps it in step with mTimeStamp.
        /// </summary>
        private long mTimeStamp_ms;

        /// <summary>
        /// May be null; ConsolePlusAlert checks it before rendering stack frames, while the
        /// location renderers dereference it.
        /// </summary>
        private LocationInfo mLocationInformation;

        private Exception mExceptionObject;

        private static readonly string[] mLevelNames = {"DEBUG", "INFO", "WARN", "ERROR", "FATAL"};

        private string mUserName;

        private string mDomain;

        private string mIdentity;

        #endregion

        public string LoggerName{ get { return mLoggerName; } set { mLoggerName = value; } }
        public string RenderedMessage{ get { return mRenderedMessage; } set { mRenderedMessage = value; } }
        public string ThreadName { get { return mThreadName; } set { mThreadName = value; } }
        public DateTime TimeStamp { get { return mTimeStamp; } set { mTimeStamp = value; } }
        public long TimeStamp_ms { get { return mTimeStamp_ms; } set { mTimeStamp_ms = value; } }
        public LocationInfo LocationInformation { get { return mLocationInformation; } set { mLocationInformation = value; } }
        public Exception ExceptionObject { get { return mExceptionObject; } set { mExceptionObject = value; } }
        public string UserName {  get { return mUserName; } set { mUserName = value; } }
        public string Domain { get { return mDomain; } set { mDomain = value; } }
        public string Identity {get { return mIdentity; } set { mIdentity = value; } }
        public string LaidOutMessage {get { return mLaidOutMessage; } set { mLaidOutMessage = value; } }
        public UnityEngine.Object UnityContext { get { return mUnityContext; } set { mUnityContext = value; } }
        public LevelIndices LevelIndex { get { return mLevelIndex; } set { mLevelIndex = value; } }
        /// <summary>
        /// Casts the level to int and indexes mLevelNames, so a value of 3 gives "ERROR" and any
        /// value outside 0 to 4 throws IndexOutOfRangeException.
        /// </summary>
        public string LevelDisplayName { get { return mLevelNames[(int) mLevelIndex]; } }
    }
}
