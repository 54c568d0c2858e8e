// Engine stand-in: SphereCollider, a sphere around a local centre, its radius scaled by the largest axis of the transform.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius { get { Vector3 s = Abs(transform.lossyScale); return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); } }
		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
		internal override Vector3 Extents { get { return Vector3.one * WorldRadius; } }
		internal override float Distance(Vector3 p) { return (p - Center).magnitude - WorldRadius; }
		internal override float Support(Vector3 dir) { return WorldRadius; }
	}
}
