// Engine stand-in: VerticalWrapMode, whether text is cut or overflows downwards.
namespace UnityEngine
{
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}
