// Engine stand-in: MeshCollider; its shape is the box around the mesh's vertices, turned and scaled by the transform.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		void Box(out Vector3 center, out Vector3 size)
		{
			Vector3[] v = sharedMesh != null ? sharedMesh.vertices : new Vector3[0];
			Bounds b = new Bounds(v.Length > 0 ? v[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 p in v) b.Encapsulate(p);
			center = b.center; size = b.size;
		}
		internal override Vector3 Center { get { Vector3 c, s; Box(out c, out s); return transform.TransformPoint(c); } }
		internal override Vector3 Extents { get { Vector3 c, s; Box(out c, out s); return BoxExtents(s); } }
		internal override float Distance(Vector3 p) { Vector3 c, s; Box(out c, out s); return BoxDistance(p, c, s); }
		internal override float Support(Vector3 dir) { Vector3 c, s; Box(out c, out s); return BoxSupport(dir, s); }
	}
}
