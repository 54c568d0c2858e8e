// Engine stand-in: RaycastHit, what a Physics ray or sphere cast touched.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		/// <summary>
		/// Read-only here; in Unity, normal and distance are settable.
		/// </summary>
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { Rigidbody lBody = m_Collider != null ? m_Collider.Body : null; return lBody != null ? lBody.transform : m_Collider != null ? m_Collider.transform : null; } }
	}
}
