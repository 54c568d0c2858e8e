using System;

namespace BelmeZa
{

    /// <summary>
    /// Adapted from log4net.
    /// 
    /// The internal representation of caller location information.
    /// </summary>
    [Serializable]
    public class LocationInfo
    {
        /// <summary>
        /// "?" stands for any caller field that is not known.
        /// </summary>
        private const string NA = "?";

        /// <summary>
        /// Class name.
        /// </summary>
        private string mClassName;

        /// <summary>
        /// Method name.
        /// </summary>
        private string mMethodName;

        /// <summary>
        /// File name.
        /// </summary>
        private string mFileName;
        
        /// <summary>
        /// Line number	
        /// </summary>
        private string mLineNumber;
        
        /// <summary>
        /// StackFrame
        /// </summary>
        private StackFrameItem[] mStackFrames;
        
        /// <summary>
        /// Class name.
        /// </summary>
        public string ClassName { get { return mClassName; } set { mClassName = value; } }
        
        /// <summary>
        /// Method name.
        /// </summary>
        public string MethodName { get { return mMethodName; } set { mMethodName = value; } }
        
        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get { return mFileName; } set { mFileName = value; } }
        
        /// <summary>
        /// Line number	
        /// </summary>
        public string LineNumber { get { return mLineNumber; } set { mLineNumber = value; } }

        /// <summary>
        /// StackFrames
        /// </summary>
        public StackFrameItem[] StackFrames { get { return mStackFrames; } }
        
        /// <summary>
        /// All available caller information, set to <c>NA</c>.
        /// </summary>
        public LocationInfo()
        {
            mClassName = NA;
            mMethodName = NA;
            mFileName = NA;
            mLineNumber = NA;
            // An empty array, not null, so callers can iterate with no null check.
            mStackFrames = new StackFrameItem[0];
        }
        
        /// <summary>
        /// The array has the given size but its slots start as null, so the caller must fill every
        /// slot.
        /// </summary>
        public LocationInfo(int aCallStackSize)
        {
            mClassName = NA;
            mMethodName = NA;
            mFileName = NA;
            mLineNumber = NA;
            mStackFrames = new StackFrameItem[aCallStackSize];
        }
    }
}
