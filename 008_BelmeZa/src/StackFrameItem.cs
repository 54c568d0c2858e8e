using System;

namespace BelmeZa
{

    /// <summary>
    /// StackFrameItem class is the internal representation of the StackTrace. 
    /// </summary>
    [Serializable]
    public class StackFrameItem
    {
        /// <summary>
        /// default string for NA(not applicable)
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
        /// Line number.
        /// </summary>
        private string mLineNumber;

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
        /// Line number.
        /// </summary>
        public string LineNumber { get { return mLineNumber; } set { mLineNumber = value; } }

        /// <summary>
        /// All available caller information, set to <c>NA</c>.
        /// </summary>
        public StackFrameItem()
            : base()
        {
            // Every field starts as "?" so rendering never meets a null field.
            mClassName = NA;
            mMethodName = NA;
            mFileName = NA;
            mLineNumber = NA;
        }
    }
}
