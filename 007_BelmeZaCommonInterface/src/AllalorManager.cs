/*
 * Class-only attribute, not inherited, whose public flag m_IsMainManager marks a main manager.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class AllalorManager : Attribute
{
    public bool m_IsMainManager;
}
