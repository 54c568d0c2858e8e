// Engine stand-in: RenderTextureFormat, the pixel format of a render texture.
namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }
}
