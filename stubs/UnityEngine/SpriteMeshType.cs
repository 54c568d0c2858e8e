// Engine stand-in: sprite mesh types.
namespace UnityEngine
{
	public enum SpriteMeshType { FullRect, Tight }
}
