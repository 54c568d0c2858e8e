// Engine stand-in: PropertyAttribute, an inspector/serialization annotation with no behaviour here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
}
