// Engine stand-in: CapsuleCollider, a capsule along a local axis (direction 0 = x, 1 = y, 2 = z) around a local centre.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		// World radius, world axis and the half length of the inner segment.
		void Shape(out float r, out Vector3 axis, out float half)
		{
			Vector3 s = Abs(transform.lossyScale), lAxis = Vector3.zero;
			lAxis[direction] = 1f;
			r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			axis = transform.rotation * lAxis;
			half = Mathf.Max(0f, height * s[direction] * 0.5f - r);
		}
		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
		internal override Vector3 Extents { get { float r, h; Vector3 a; Shape(out r, out a, out h); return Abs(a) * h + Vector3.one * r; } }
		internal override float Distance(Vector3 p)
		{
			float r, h; Vector3 a; Shape(out r, out a, out h);
			Vector3 c = Center;
			return (p - (c + a * Mathf.Clamp(Vector3.Dot(p - c, a), -h, h))).magnitude - r;
		}
		internal override float Support(Vector3 dir) { float r, h; Vector3 a; Shape(out r, out a, out h); return Mathf.Abs(Vector3.Dot(a, dir)) * h + r; }
	}
}
