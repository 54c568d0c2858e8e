// Engine stand-in: ParticleSystemRenderer keeping its render mode and mesh.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public Mesh mesh { get; set; }
	}
}
