// Engine stand-in: Animation (legacy), one state per listed clip, found by clip name; Play starts nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		Dictionary<string, AnimationState> m_States;

		public AnimationState this[string name]
		{
			get
			{
				if (m_States == null)
				{
					m_States = new Dictionary<string, AnimationState>();
					foreach (AnimationClip lClip in m_Animations) if (lClip != null) m_States[lClip.name] = new AnimationState(lClip);
				}
				AnimationState lState;
				return m_States.TryGetValue(name, out lState) ? lState : null;
			}
		}

		public bool Play(string animation) { return this[animation] != null; }
	}
}
