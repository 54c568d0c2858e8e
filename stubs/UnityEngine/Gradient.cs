// Engine stand-in: Gradient, colour and alpha keys blended linearly (white and opaque by default).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// Both key arrays are returned as stored, whereas Unity returns copies, so changing an
		/// element here changes the gradient.
		/// </summary>
		public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

		public Color Evaluate(float time)
		{
			Color c = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time, Color.LerpUnclamped);
			c.a = Sample(alphaKeys.Length, i => alphaKeys[i].time, i => alphaKeys[i].alpha, time, Mathf.LerpUnclamped);
			return c;
		}
		static T Sample<T>(int count, Func<int, float> timeOf, Func<int, T> valueOf, float time, Func<T, T, float, T> lerp)
		{
			if (count == 0) return default(T);
			if (time <= timeOf(0)) return valueOf(0);
			for (int i = 1; i < count; i++)
				if (time <= timeOf(i)) return lerp(valueOf(i - 1), valueOf(i), (time - timeOf(i - 1)) / Mathf.Max(timeOf(i) - timeOf(i - 1), 1e-6f));
			return valueOf(count - 1);
		}
	}
}
