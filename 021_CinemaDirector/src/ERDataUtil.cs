using System;
using System.Reflection;
using BelmeZa;

/// <summary>
/// Turns an enum value marked [ERData] into the RData of its asset.
/// </summary>
public static class ERDataUtil
{
    /// <summary>
    /// Null when the value carries no [ERData].
    /// </summary>
    public static RData ToRData(this Enum aValue)
    {
        FieldInfo vField = aValue.GetType().GetField(aValue.ToString());
        ERDataAttribute vAttribute = vField == null ? null : (ERDataAttribute)Attribute.GetCustomAttribute(vField, typeof(ERDataAttribute));
        return vAttribute == null ? null : new RData(vAttribute.m_Path, vAttribute.m_Name, vAttribute.m_Type);
    }
}
