// Engine stand-in: ExecuteInEditMode, an inspector/serialization annotation with no behaviour here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
