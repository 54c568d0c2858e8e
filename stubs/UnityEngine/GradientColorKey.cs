// Engine stand-in: GradientColorKey, a colour of a Gradient at a time from 0 to 1.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}
}
