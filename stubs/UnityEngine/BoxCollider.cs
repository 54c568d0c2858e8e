// Engine stand-in: BoxCollider, a box of the given size around a local centre, turned and scaled by the transform.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
		internal override Vector3 Extents { get { return BoxExtents(size); } }
		internal override float Distance(Vector3 p) { return BoxDistance(p, center, size); }
		internal override float Support(Vector3 dir) { return BoxSupport(dir, size); }
	}
}
