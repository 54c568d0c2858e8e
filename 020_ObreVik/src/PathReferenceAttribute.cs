using System;

namespace ObreVik
{
	/// <summary>
	/// Indicates that a parameter is a path to a file or a folder; base of the path annotations.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public class PathReferenceAttribute : Attribute { }
}
