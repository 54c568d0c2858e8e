// Engine stand-in: UnityEngine.AI.NavMeshHit, the position NavMesh.SamplePosition found.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		internal Vector3 m_Position;

		public Vector3 position { get { return m_Position; } }
	}
}
