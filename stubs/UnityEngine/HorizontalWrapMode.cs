// Engine stand-in: HorizontalWrapMode, whether text wraps or overflows sideways.
namespace UnityEngine
{
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
}
