// Engine stand-in: Animation (legacy), one state per clip (the default clip and the listed ones), found by clip name; the
// default clip starts when the object comes on if it plays automatically; the animation update runs a played state with game
// time x its speed, fires the events its clip meets on the scripts of its GameObject, and stops and rewinds it past its end
// (or its start when reversed) unless its clip loops (nothing is animated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Animation;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[SerializeField] bool m_PlayAutomatically = true;
		List<AnimationState> m_States;
		/// The last frame the component was seen on and enabled on a live object.
		[NonSerialized] int m_LiveFrame = int.MinValue;

		public Animation() { AnimationUpdate.Add(this); }

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (AnimationClip lClip in m_Animations) if (lClip != null) m_States.Add(new AnimationState(lClip));
					if (m_Animation != null && m_States.Find(s => s.name == m_Animation.name) == null) m_States.Add(new AnimationState(m_Animation));
				}
				if (m_LiveFrame < Time.frameCount - 1) Wake();
				return m_States;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool Play() { return m_Animation != null && Play(m_Animation.name); }
		public bool Play(string animation)
		{
			AnimationState lState = this[animation];
			if (lState == null) return false;
			foreach (AnimationState s in States) if (s != lState) s.enabled = false;
			if (!lState.enabled) lState.m_Entered = true;
			lState.enabled = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

		/// Come on (first use, or after a frame or more off or disabled): the default clip plays from its start if it plays
		/// automatically.
		void Wake()
		{
			if (!m_Enabled || !gameObject.IsLive) return;
			m_LiveFrame = Time.frameCount;
			if (m_PlayAutomatically && m_Animation != null) { Stop(); Play(); }
		}

		/// The animation update's step, once a frame while the object is live; the states stand still while it is disabled.
		internal void Tick()
		{
			if (!m_Enabled) return;
			AnimationState[] lStates = States.ToArray();
			m_LiveFrame = Time.frameCount;
			foreach (AnimationState s in lStates)
			{
				if (!s.enabled) continue;
				float lPrev = s.time;
				s.time += Time.deltaTime * s.speed;
				foreach (AnimationEvent lEvent in s.m_Clip.EventsBetween(lPrev, s.m_Clip.loop ? s.time : Mathf.Clamp(s.time, 0f, s.length), s.m_Entered))
				{
					lEvent.Send(gameObject, s.m_Clip, new AnimatorClipInfo());
					if (!s.enabled || !isActiveAndEnabled) return;
				}
				s.m_Entered = false;
				if (!s.m_Clip.loop && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) { s.enabled = false; s.time = 0f; }
			}
		}
	}
}
