// Engine stand-in: MeshFilter keeping the mesh it is given.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
