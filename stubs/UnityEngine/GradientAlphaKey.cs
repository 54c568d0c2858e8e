// Engine stand-in: GradientAlphaKey, an alpha of a Gradient at a time from 0 to 1.
namespace UnityEngine
{
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}
}
