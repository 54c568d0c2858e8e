/*
 * Marker attribute with no members, usable only on classes and not inherited by subclasses.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class AllalorManagerLauncher : Attribute
{

}
