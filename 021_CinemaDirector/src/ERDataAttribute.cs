using System;

namespace BelmeZa
{
    /// <summary>
    /// Names the asset an enum value stands for: its folder, its name and its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ERDataAttribute : Attribute
    {
        public readonly string m_Path;
        public readonly string m_Name;
        public readonly Type m_Type;

        public ERDataAttribute(string aPath, string aName, Type aType)
        {
            m_Path = aPath;
            m_Name = aName;
            m_Type = aType;
        }
    }
}
