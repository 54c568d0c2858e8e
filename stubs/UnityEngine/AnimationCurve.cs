// Engine stand-in: AnimationCurve, keyframes (kept sorted by time) evaluated as cubic Hermite segments from their
// tangents, clamped to the first and last key.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's curve, this stub has no wrap modes or tangent weights: times outside the keys
	/// always clamp, and segments are never weighted.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_Keys = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
			Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe a = m_Keys[i - 1], b = m_Keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time, t = dt > 0f ? (time - a.time) / dt : 1f, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (3f * t2 - 2f * t3) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}
}
