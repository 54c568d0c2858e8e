// Engine stand-in: SerializeField, an inspector/serialization annotation with no behaviour here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
