using UnityEngine;
using System.Collections.Generic;

namespace BelmeZa
{

    public class LogMessageUtils
    {

        /// <summary>
        /// 12 * 1024 = 12288 characters per piece; this fits in ushort.
        /// </summary>
        public const ushort mMaxLengthMessage = 12*1024;
        /// <summary>
        /// Crops a string into a list of string. Use this method to break 
        /// large string into smaller strings when setting them to game object
        /// so Inspector protection such as a 4K length protection
        /// would not truncate them.
        /// </summary>
        /// <param name="aStr"></param>
        /// <returns></returns>
        public static List<string> Crop(string aStr)
        {
            // Strings that fit in one piece are returned whole.
            var fullNumStrings = aStr.Length / mMaxLengthMessage;
            var ret = new List<string>(fullNumStrings);

            if (aStr.Length <= mMaxLengthMessage)
            {
                ret.Add(aStr);
            }
            else
            {
                // Example: 30000 characters give pieces 0–12287, 12288–24575 and 24576–29999, each
                // followed by a note of its range.
                for (int i = 0; i < aStr.Length; i += mMaxLengthMessage)
                {
                    var endIdx = Mathf.Min(i + mMaxLengthMessage - 1, aStr.Length - 1);
                    ret.Add(string.Format("{0}\nThis message was too long and was cropped from {1:N0} to {2:N0} characters.", aStr.Substring(i, endIdx - i + 1), i, endIdx));
                }
            }
            return ret;
        } 
        /// <summary>
        /// Fast cropping of string
        /// </summary>
		/// <param name="aStr">The string to crop</param>
		/// <param name="aMaxLength">Max length of the message</param>
		/// <returns> return: string that has been cropped to a certain maximum length</returns>
        public static string CropString(string aStr, int aMaxLength = mMaxLengthMessage)
        {
            if (string.IsNullOrEmpty(aStr))
            {
                return string.Empty;
            }
            // The outer Max stops a negative aMaxLength from throwing in Substring.
            return aStr.Substring(0, Mathf.Max(0, Mathf.Min(aMaxLength, aStr.Length)));
        }
        /// <summary>
        /// Crops the log message and then output with the supplied log handler.
        /// </summary>
        /// <param name="aStr">A string.</param>
        /// <param name="aLogHandler">A log handler.</param>
        /// <param name="aLogType">A log type.</param>
		/// <param name="aParam">Parameter used when displaying the log messages in Unity console; this can be null if no object really is involved</param>
		public static void CropAndLog(string aStr, ILogHandler aLogHandler, LogType aLogType, Object aParam=null)
        {
            // Short messages are logged once; longer ones go through Crop.
            if (aStr.Length <= mMaxLengthMessage)
            {
                aLogHandler.LogFormat(aLogType, aParam, "{0}", aStr);
                return;
            }

            foreach (var str in Crop(aStr))
            {
                aLogHandler.LogFormat(aLogType, aParam, "{0}", str);
            }
        }
    }
}
