// Engine stand-in: MeshRenderer, a Renderer for the mesh of a MeshFilter.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
