using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelmeZa.Core.Utils
{
    /// <summary>
    /// Iterates over the possible options for the specified enum type.
    /// </summary>
    /// <typeparam name="T">The enum type.</typeparam>
    public class EnumOptionsEnumerator<T> : IEnumOptionsEnumerator
    {
        /// <summary>
        /// Pairs an option's name with its boxed value so GetName can compare without reading the
        /// field again.
        /// </summary>
        private struct EnumValue
        {
            public string m_Name;
            public object m_Value;
        }

        private IEnumerator m_FieldEnumerator;
        private EnumValue m_CurrentEnumValue;
        private readonly bool m_IsFlag;

        public string Current { get { return m_CurrentEnumValue.m_Name; } }
        object IEnumerator.Current { get { return Current; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumOptionsEnumerator{T}"/> class.
        /// </summary>
        public EnumOptionsEnumerator()
        {
            // Checked once, with inherited attributes included. It decides whether GetName and
            // Parse combine several options.
            m_IsFlag = typeof(T).GetCustomAttributes(typeof(FlagsAttribute), true).Length > 0;
            Reset();
        }

        /// <summary>
        /// Attempts to move to the next option, skipping options that are excluded.
        /// </summary>
        /// <returns>True if there is another option which <see cref="Current"/> can return,
        /// false if there are no more options.</returns>
        public bool MoveNext()
        {
            FieldInfo fieldInfo;
            do
            {
                // Fields come from GetFields, so the order follows reflection and is not sorted by
                // value.
                if (!m_FieldEnumerator.MoveNext())
                {
                    return false;
                }
                fieldInfo = (FieldInfo)m_FieldEnumerator.Current;
            } while (IsExcludedOption(fieldInfo));

            m_CurrentEnumValue = new EnumValue
            {
                m_Name = fieldInfo.Name,
                m_Value = fieldInfo.GetValue(typeof(T))
            };
            return true;
        }

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        public void Reset()
        {
            // Public static fields only, so the instance value__ field of the enum is left out.
            m_FieldEnumerator = typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public).GetEnumerator();
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            m_FieldEnumerator = null;
        }

        /// <summary>
        /// Gets all the option names.
        /// </summary>
        /// <returns>An enumerable containing all of the option names of the enum.</returns>
        public IEnumerable<string> GetNames()
        {
            List<string> names = new List<string>();
            // Rewinds the shared field enumerator. Calling this while an outside loop is using
            // Current will disturb that loop.
            Reset();
            while (MoveNext())
            {
                names.Add(Current);
            }
            return names;
        }

        /// <summary>
        /// Gets the name for the specified value.
        /// </summary>
        /// <param name="aValue">The value to get the name for.</param>
        /// <returns>
        /// The name for the specified value if the current enum type is not a flags-type enum,
        /// otherwise the union of all names with flags set in <paramref name="aValue"/> joined together
        /// using ','. If no matching option is found, returns null.
        /// </returns>
        public string GetName(object aValue)
        {
            Reset();
            List<string> listValues = m_IsFlag ? new List<string>() : null;

            while (MoveNext())
            {
                // Object.Equals needs the same boxed type, so passing an int instead of a T never
                // matches here.
                if (object.Equals(m_CurrentEnumValue.m_Value, aValue))
                {
                    return m_CurrentEnumValue.m_Name;
                }
                // The cast to int throws for enums whose underlying type is not int. A zero-valued
                // option is never added by this test.
                if (listValues != null && ((int)m_CurrentEnumValue.m_Value & (int)aValue) != 0)
                {
                    listValues.Add(m_CurrentEnumValue.m_Name);
                }
            }
            // For a non-flags enum with no match this returns null. For a flags enum it returns an
            // empty string when no bits overlap.
            return listValues == null ? null : string.Join(",", listValues.ToArray());
        }

        /// <summary>
        /// Converts a string value into the corrosponding enum value.
        /// </summary>
        /// <param name="aInput">The string value to parse.</param>
        /// <param name="aDefaultValue">The default value to return if none of the enums match input.</param>
        /// <returns>
        /// The enum value which matches the input.
        /// If the current enum type is a flags-type enum, the individual enum values are parsed and ored together.
        /// </returns>
        public object Parse(string aInput, object aDefaultValue = null)
        {
            if (string.IsNullOrEmpty(aInput))
            {
                return aDefaultValue;
            }

            int value = 0;
            bool found = false;
            // Names are matched exactly, so "A, B" with a space fails on " B". Unknown names are
            // ignored.
            string[] listInputValues = aInput.Split(',');
            foreach (string option in GetNames())
            {
                if (listInputValues.Contains(option))
                {
                    value |= (int)Enum.Parse(typeof(T), option);
                    found = true;
                    if (!m_IsFlag)
                    {
                        // For a non-flags enum, the first listed option that appears in the input
                        // wins.
                        break;
                    }
                }
            }
            // Returns aDefaultValue unchanged, which may be null, when no name matched.
            return found ? (T)(object)value : aDefaultValue;
        }

        /// <summary>
        /// Determines if a field info should not be considered as an option.
        /// </summary>
        /// <param name="aFieldInfo">The field info to be tested.</param>
        /// <returns>True if it should be excluded, false if included.</returns>
        protected virtual bool IsExcludedOption(FieldInfo aFieldInfo)
        {
            // Obsolete constants are hidden from listing, naming and parsing. Subclasses can
            // override to widen this rule.
            return Attribute.IsDefined(aFieldInfo, typeof(ObsoleteAttribute));
        }
    }
}
