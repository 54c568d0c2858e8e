// Engine stand-in: ParticleSystemRenderMode, how particles are drawn.
namespace UnityEngine
{
	public enum ParticleSystemRenderMode { Billboard = 0, Mesh = 4 }
}
