// Engine stand-in: texture filtering modes.
namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
}
