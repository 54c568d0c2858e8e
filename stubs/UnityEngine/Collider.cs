// Engine stand-in: Collider, a shape in world space (from its transform) that Physics queries and the fixed step use.
// Each shape gives its signed distance (negative inside); closest points, normals and casts are worked from it.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public Bounds bounds { get { return new Bounds(Center, Extents * 2f); } }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float lDistance;
			bool lHit = Cast(ray, 0f, maxDistance, out lDistance);
			hitInfo = lHit ? Hit(ray, 0f, lDistance) : default(RaycastHit);
			return lHit;
		}

		internal bool IsLive { get { return enabled && !m_Destroyed && gameObject.IsLive; } }
		internal Rigidbody Body { get { return GetComponentInParent<Rigidbody>(); } }

		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual Vector3 Extents { get { return Vector3.zero; } }
		internal virtual float Distance(Vector3 p) { return (p - Center).magnitude; }
		/// Reach of the shape from its centre along a unit direction.
		internal virtual float Support(Vector3 dir) { return 0f; }

		internal Vector3 Normal(Vector3 p)
		{
			const float h = 1e-3f;
			return new Vector3(Distance(p + new Vector3(h, 0f, 0f)) - Distance(p - new Vector3(h, 0f, 0f)),
				Distance(p + new Vector3(0f, h, 0f)) - Distance(p - new Vector3(0f, h, 0f)),
				Distance(p + new Vector3(0f, 0f, h)) - Distance(p - new Vector3(0f, 0f, h))).normalized;
		}
		internal Vector3 Closest(Vector3 p) { float d = Distance(p); return d <= 0f ? p : p - Normal(p) * d; }

		/// First distance along the ray (from outside) where a sphere of the radius touches the shape.
		internal bool Cast(Ray ray, float radius, float maxDistance, out float distance)
		{
			distance = 0f;
			float lEnter, lExit;
			Vector3 lMin = bounds.min - Vector3.one * (radius + 0.01f), lMax = bounds.max + Vector3.one * (radius + 0.01f);
			if (!Slab(ray, lMin, lMax, out lEnter, out lExit) || lEnter > maxDistance || Distance(ray.origin) <= radius) return false;
			lExit = Mathf.Min(lExit, maxDistance);
			for (int i = 0; i < 100 && distance <= lExit; i++)
			{
				float d = Distance(ray.GetPoint(distance)) - radius;
				if (d < 1e-4f) return true;
				distance = Mathf.Max(distance + d, lEnter);
			}
			return false;
		}
		internal RaycastHit Hit(Ray ray, float radius, float distance)
		{
			Vector3 lCentre = ray.GetPoint(distance), lNormal = Normal(lCentre);
			return new RaycastHit { m_Point = lCentre - lNormal * radius, m_Normal = lNormal, m_Distance = distance, m_Collider = this };
		}
		static bool Slab(Ray ray, Vector3 min, Vector3 max, out float enter, out float exit)
		{
			enter = 0f; exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < min[i] || o > max[i]) return false; continue; }
				float t0 = (min[i] - o) / d, t1 = (max[i] - o) / d;
				enter = Mathf.Max(enter, Mathf.Min(t0, t1)); exit = Mathf.Min(exit, Mathf.Max(t0, t1));
			}
			return enter <= exit;
		}

		// Oriented box helpers (box and mesh colliders): local centre and size, scaled and turned by the transform.
		internal float BoxDistance(Vector3 p, Vector3 center, Vector3 size)
		{
			Vector3 q = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
			Vector3 h = Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f, d = Abs(q) - h;
			return Vector3.Max(d, Vector3.zero).magnitude + Mathf.Min(Mathf.Max(d.x, Mathf.Max(d.y, d.z)), 0f);
		}
		internal Vector3 BoxExtents(Vector3 size)
		{
			Vector3 h = Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f;
			Quaternion r = transform.rotation;
			return Abs(r * Vector3.right) * h.x + Abs(r * Vector3.up) * h.y + Abs(r * Vector3.forward) * h.z;
		}
		internal float BoxSupport(Vector3 dir, Vector3 size)
		{
			return Vector3.Dot(Abs(Quaternion.Inverse(transform.rotation) * dir), Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f);
		}
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}
}
