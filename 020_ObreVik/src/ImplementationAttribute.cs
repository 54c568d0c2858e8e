/*
 * Marks a class as eligible for CurrentDevice's implementation scan.
 */
using System;


namespace ObreVik
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ImplementationAttribute: Attribute
	{
	}
}
