// Engine stand-in: UnityEngine.AI.NavMesh. No navigation mesh is baked: the ground is one open area, so every
// position is on it and a path is the straight line from start to end.
namespace UnityEngine.AI
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.m_Corners = new[] { sourcePosition, targetPosition };
			return true;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { m_Position = sourcePosition };
			return true;
		}
	}
}
