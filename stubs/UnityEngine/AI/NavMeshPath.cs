// Engine stand-in: UnityEngine.AI.NavMeshPath, the corners of a path NavMesh worked out.
namespace UnityEngine.AI
{
	public class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
	}
}
