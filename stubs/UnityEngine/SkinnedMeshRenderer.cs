// Engine stand-in: SkinnedMeshRenderer, a Renderer for a skinned mesh.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
