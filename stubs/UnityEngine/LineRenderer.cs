// Engine stand-in: LineRenderer keeping its points (two to start with), colours and space.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = new Vector3[2];

		public bool useWorldSpace { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
	}
}
