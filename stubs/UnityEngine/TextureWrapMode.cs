// Engine stand-in: texture wrap modes.
namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
}
