using System;

/// <summary>
/// Marks a game manager class; carries no behaviour, not inherited by subclasses.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class FrimaManagerAttribute : Attribute
{
}
