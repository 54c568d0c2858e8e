// Engine stand-in: AnimationClip, a clip asset; its length, frame rate, loop flag and events (from the asset file) are kept,
// sampling poses nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] float m_SampleRate = 60f;
		[SerializeField] bool m_Loop;
		[SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];
		public float length { get { return m_Length; } }
		public float frameRate { get { return m_SampleRate; } }
		internal bool loop { get { return m_Loop; } }
		public void SampleAnimation(GameObject go, float time) { }

		/// The events met when the clip's time goes from one time to another (forward or backward, over every loop of a
		/// looping clip), in the order met; an event at the start time only when includeFrom.
		internal IEnumerable<AnimationEvent> EventsBetween(float from, float to, bool includeFrom)
		{
			if (m_Events.Length == 0) yield break;
			bool lForward = to >= from;
			float lLo = Math.Min(from, to), lHi = Math.Max(from, to);
			bool lLoops = m_Loop && m_Length > 0f;
			int lFirst = lLoops ? (int)Math.Floor(lLo / m_Length) : 0, lLast = lLoops ? (int)Math.Floor(lHi / m_Length) : 0;
			AnimationEvent[] lOrdered = lForward ? m_Events.OrderBy(e => e.time).ToArray() : m_Events.OrderByDescending(e => e.time).ToArray();
			for (int k = lForward ? lFirst : lLast; lForward ? k <= lLast : k >= lFirst; k += lForward ? 1 : -1)
				foreach (AnimationEvent lEvent in lOrdered)
				{
					float t = k * m_Length + lEvent.time;
					bool lMet = lForward ? (t > lLo || (includeFrom && t == lLo)) && t <= lHi : (t < lHi || (includeFrom && t == lHi)) && t >= lLo;
					if (lMet) yield return lEvent;
				}
		}
	}
}
