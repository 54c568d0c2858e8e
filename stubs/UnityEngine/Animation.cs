// Engine stand-in: Animation (legacy), one state per clip (the default clip and the listed ones), found by clip name; a played state runs with game time x its speed and stops at its end (nothing is animated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Animation;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		List<AnimationState> m_States;
		double m_LastTime = -1;

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (AnimationClip lClip in m_Animations) if (lClip != null) m_States.Add(new AnimationState(lClip));
					if (m_Animation != null && this[m_Animation.name] == null) m_States.Add(new AnimationState(m_Animation));
				}
				return m_States;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
		public bool isPlaying { get { Sync(); return States.Exists(s => s.enabled); } }

		public bool Play() { return m_Animation != null && Play(m_Animation.name); }
		public bool Play(string animation)
		{
			Sync();
			AnimationState lState = this[animation];
			if (lState == null) return false;
			foreach (AnimationState s in States) s.enabled = false;
			lState.enabled = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { Sync(); foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { Sync(); foreach (AnimationState s in States) s.time = 0f; }

		// Brings the playing states up to the game clock; a state stops and rewinds when it runs past its end (or its start when reversed).
		void Sync()
		{
			if (m_LastTime >= 0 && isActiveAndEnabled)
				foreach (AnimationState s in States)
				{
					if (!s.enabled) continue;
					s.time += (float)(Time.s_Time - m_LastTime) * s.speed;
					if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f) { s.enabled = false; s.time = 0f; }
				}
			m_LastTime = Time.s_Time;
		}
	}
}
