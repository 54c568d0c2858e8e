// Engine stand-in: ContactPoint, where two colliders touch, with the normal pointing towards the receiving object.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
	}
}
