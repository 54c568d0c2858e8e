/*
 * Defines six fixed severity levels ordered by an integer value. Each level is tied to a Unity log
 * type, a text pictogram, and a light and a dark colour chosen by one static switch. Equality,
 * hashing and ordering use only the integer. Implicit conversions run both ways with Unity's log
 * types, which is how Logger moves between the two. The round trip is lossy: Info goes out as
 * Unity's Log and comes back as Log, and Fatal comes back as Error.
 */
using System;
using UnityEngine;

namespace BelmeZa.Logging
{
    public sealed class LogType : IEquatable<LogType>, IComparable<LogType>
    {
        #region Log Levels
        /// <summary>
        /// Values step by 0x10 from Trace (16) to Fatal (96), so comparisons follow severity; three
        /// levels share Unity's Log type and two share Error. The first colour is the light one and
        /// the second the dark one, matching the constructor's parameter order.
        /// </summary>
        public static readonly LogType Trace = new LogType("Trace", 0x10, UnityEngine.LogType.Log, "{#}", TangoPalette.ALUMINIUM_1, TangoPalette.ALUMINIUM_4);
        public static readonly LogType Log = new LogType("Log", 0x20, UnityEngine.LogType.Log, "(!)", TangoPalette.SKY_BLUE_1, TangoPalette.SKY_BLUE_3);
        public static readonly LogType Info = new LogType("Info", 0x30, UnityEngine.LogType.Log, "(i)", TangoPalette.CHAMELEON_2, TangoPalette.CHAMELEON_3);
        public static readonly LogType Warning = new LogType("Warning", 0x40, UnityEngine.LogType.Warning, "/!\\", TangoPalette.ORANGE_1, TangoPalette.ORANGE_2);
        public static readonly LogType Error = new LogType("Error", 0x50, UnityEngine.LogType.Error, "[!]", TangoPalette.SCARLET_RED_2, TangoPalette.SCARLET_RED_3);
        public static readonly LogType Fatal = new LogType("Fatal", 0x60, UnityEngine.LogType.Error, "[X]", TangoPalette.PLUM_2, TangoPalette.PLUM_3);
        #endregion

        #region Level conversion table
        /// <summary>
        /// Used by the Unity-to-level conversion: Assert and Exception both become Error, and a
        /// value not listed makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<UnityEngine.LogType, LogType> CONVERSION
            = new System.Collections.Generic.Dictionary<UnityEngine.LogType, LogType>
            {
                { UnityEngine.LogType.Error, Error },
                { UnityEngine.LogType.Assert, Error },
                { UnityEngine.LogType.Warning, Warning },
                { UnityEngine.LogType.Log, Log },
                { UnityEngine.LogType.Exception, Error },
            };
        #endregion

        private readonly string m_String;
        private readonly int m_Value;
        private readonly UnityEngine.LogType m_UnityLogType;
        private readonly string m_Pictogram;
        private readonly Color32 m_DarkColor;
        private readonly Color32 m_LightColor;

        /// <summary>
        /// Shared by all levels, so switching it changes the Color, and with it the PictogramRtf,
        /// of every level at once.
        /// </summary>
        static bool s_UseLightColors = true;

        private LogType(string aString, int aValue, UnityEngine.LogType aUnityLogType, string aPictogram, Color32 aLightColor, Color32 aDarkColor)
        {
            m_String = aString;
            m_Value = aValue;
            m_UnityLogType = aUnityLogType;
            m_Pictogram = aPictogram;
            m_LightColor = aLightColor;
            m_DarkColor = aDarkColor;
        }

        public static bool UseLightColors
        {
            get
            {
                return s_UseLightColors;
            }
            set
            {
                s_UseLightColors = value;
            }
        }

        public string Pictogram
        {
            get
            {
                return m_Pictogram;
            }
        }

        /// <summary>
        /// Builds Unity rich text with the active colour as RRGGBBAA hex, two digits per byte
        /// channel. A colour (255, 128, 0, 255) with pictogram "(i)" gives
        /// &lt;color=#FF8000FF&gt;&lt;b&gt;(i)&lt;/b&gt;&lt;/color&gt;.
        /// </summary>
        public string PictogramRtf
        {
            get
            {
                return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}><b>{4}</b></color>", Color.r, Color.g, Color.b, Color.a, m_Pictogram);
            }
        }

        public Color32 Color
        {
            get
            {
                return UseLightColors ? m_LightColor : m_DarkColor;
            }
        }

        public override string ToString()
        {
            return m_String;
        }

        public override bool Equals(object aObj)
        {
            if (!(aObj is LogType))
            {
                return false;
            }

            LogType other = (LogType)aObj;

            // Two instances with the same integer are equal, so equality follows the level value
            // and not the reference.
            return m_Value == other.m_Value;
        }

        public bool Equals(LogType aOther)
        {
            if (aOther == null)
                return false;

            return m_Value == aOther.m_Value;
        }

        /// <summary>
        /// Hashes the same integer that equality compares, so equal levels always land in the same
        /// dictionary bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return m_Value.GetHashCode();
        }

        /// <summary>
        /// Orders by the integer alone: Warning (0x40) compared with Info (0x30) returns 1.
        /// </summary>
        public int CompareTo(LogType aOther)
        {
            if (aOther == null)
                return 1;   // Null is less than anything that's not null.

            int otherVal = aOther.m_Value;

            if (m_Value < otherVal)
                return -1;
            else if (m_Value > otherVal)
                return 1;

            return 0;
        }

        /// <summary>
        /// The reference check covers two nulls first. Otherwise a non-null left side decides
        /// through Equals, which returns false for a null right side.
        /// </summary>
        public static bool operator ==(LogType aLeft, LogType aRight)
        {
            // Check for reference equality
            if (ReferenceEquals(aLeft, aRight))
            {
                return true;
            }

            // Check for null on left side.
            if ((object)aLeft != null)
            {
                return aLeft.Equals(aRight);
            }

            return false;
        }

        public static bool operator !=(LogType aLeft, LogType aRight)
        {
            if (ReferenceEquals(aLeft, aRight))
            {
                return false;
            }

            if ((object)aLeft != null)
            {
                return !aLeft.Equals(aRight);
            }

            return true;
        }

        public static bool operator <(LogType aLeft, LogType aRight)
        {
            if (ReferenceEquals(aLeft, aRight))
                return false;

            if ((object)aLeft == null)
                return false;

            return aLeft.CompareTo(aRight) < 0;
        }

        public static bool operator <=(LogType aLeft, LogType aRight)
        {
            if (ReferenceEquals(aLeft, aRight))
                return true;

            if ((object)aLeft == null)
                return false;

            return aLeft.CompareTo(aRight) <= 0;
        }

        public static bool operator >(LogType aLeft, LogType aRight)
        {
            if (ReferenceEquals(aLeft, aRight))
                return false;

            if ((object)aLeft == null)
                return true;

            return aLeft.CompareTo(aRight) > 0;
        }

        public static bool operator >=(LogType aLeft, LogType aRight)
        {
            if (ReferenceEquals(aLeft, aRight))
                return true;

            if ((object)aLeft == null)
                return true;

            return aLeft.CompareTo(aRight) >= 0;
        }

        /// <summary>
        /// aLogType must not be null, since the conversion reads its field directly.
        /// </summary>
        public static implicit operator UnityEngine.LogType(LogType aLogType)
        {
            return aLogType.m_UnityLogType;
        }

        public static implicit operator LogType(UnityEngine.LogType aLogType)
        {
            return CONVERSION[aLogType];
        }

        /// <summary>
        /// Returns the raw ordering value, e.g. 64 for Warning.
        /// </summary>
        public static explicit operator int(LogType aLogType)
        {
            return aLogType.m_Value;
        }
    }
}
