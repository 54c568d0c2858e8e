// Engine stand-in: UnityEngine.Serialization; files import the namespace but use nothing in it.
using System;

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute
	{
	}
}
