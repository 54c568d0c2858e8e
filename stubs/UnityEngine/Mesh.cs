// Engine stand-in: Mesh keeping its vertex data, with normals worked out from it (bounds are not kept).
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];

		public void RecalculateNormals()
		{
			var lNormals = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 lA = vertices[triangles[i]];
				Vector3 lFace = Vector3.Cross(vertices[triangles[i + 1]] - lA, vertices[triangles[i + 2]] - lA);
				lNormals[triangles[i]] += lFace;
				lNormals[triangles[i + 1]] += lFace;
				lNormals[triangles[i + 2]] += lFace;
			}
			for (int i = 0; i < lNormals.Length; i++) lNormals[i] = lNormals[i].normalized;
			normals = lNormals;
		}

		/// <summary>
		/// Has an empty body here, while Unity recomputes the mesh's bounds from its vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}
}
