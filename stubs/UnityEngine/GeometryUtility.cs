// Engine stand-in: GeometryUtility, a camera's view frustum as six inward-facing planes and the box-in-frustum test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			System.Func<float, float, float, Vector3> P = (x, y, z) => camera.ViewportToWorldPoint(new Vector3(x, y, z));
			Plane[] lPlanes = { new Plane(P(0f, 0f, n), P(0f, 1f, n), P(0f, 0f, f)), new Plane(P(1f, 0f, n), P(1f, 1f, n), P(1f, 0f, f)),
				new Plane(P(0f, 0f, n), P(1f, 0f, n), P(0f, 0f, f)), new Plane(P(0f, 1f, n), P(1f, 1f, n), P(0f, 1f, f)),
				new Plane(camera.transform.forward, P(0.5f, 0.5f, n)), new Plane(-camera.transform.forward, P(0.5f, 0.5f, f)) };
			Vector3 lInside = P(0.5f, 0.5f, (n + f) * 0.5f);
			for (int i = 0; i < 6; i++)
				if (!lPlanes[i].GetSide(lInside)) lPlanes[i] = new Plane(-lPlanes[i].normal, -lPlanes[i].distance);
			return lPlanes;
		}

		/// True when the box is inside or crosses every plane (its farthest corner along each normal is on the inner side).
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane lPlane in planes)
			{
				Vector3 n = lPlane.normal, e = bounds.extents;
				if (lPlane.GetDistanceToPoint(bounds.center + new Vector3(n.x >= 0f ? e.x : -e.x, n.y >= 0f ? e.y : -e.y, n.z >= 0f ? e.z : -e.z)) < 0f) return false;
			}
			return true;
		}
	}
}
