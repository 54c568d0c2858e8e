// Engine stand-in: CanvasRenderer, keeps the tint and alpha a Graphic cross-fades to (nothing is drawn).
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;

		public Color GetColor() { return m_Color; }
		public void SetColor(Color color) { m_Color = color; }
		public float GetAlpha() { return m_Color.a; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
	}
}
