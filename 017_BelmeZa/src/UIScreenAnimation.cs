/*
 * Plays legacy Animation clips for a screen's intro or outro. Each entry names a clip on an
 * Animation component and a direction. The routine starts every valid entry at once, then waits
 * for the longest clip length in scaled time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

namespace BelmeZa
{
	public class UIScreenAnimation : UnityBehaviour, IUIScreenAnimation
	{
		public List<UIScreenAnimationInfos>	m_AnimationsIn;
		public List<UIScreenAnimationInfos>	m_AnimationsOut;

		public IEnumerator PlayIntro()
		{
			// With no list the routine ends at once, adding no delay to the screen's animations.
			if (m_AnimationsIn == null)
				yield break;
			//Loop on all animation to get the longer length
			float l_LongerAnimation = 0.0f;
			for (int i = 0; i < m_AnimationsIn.Count; ++i)
			{
				// Entries missing a component, a name, or a matching state are skipped and do not
				// count toward the wait.
				if (m_AnimationsIn[i].m_Animation == null
					|| string.IsNullOrEmpty(m_AnimationsIn[i].m_AnimationName))
					continue;

				AnimationState l_AnimationState = m_AnimationsIn[i].m_Animation[m_AnimationsIn[i].m_AnimationName];

				if (l_AnimationState == null)
					continue;

				// Reverse runs at speed -1 starting from the clip's end, so it plays backward to
				// time 0.
				l_AnimationState.speed =  (m_AnimationsIn[i].m_AnimationMode == AnimationMode.Forward) ?  1 : -1;
				l_AnimationState.time =  (m_AnimationsIn[i].m_AnimationMode == AnimationMode.Forward) ?  0 : l_AnimationState.length;

				m_AnimationsIn[i].m_Animation.Play(m_AnimationsIn[i].m_AnimationName);

				// Tracks the longest clip; clips of 0.5 s and 1.2 s give a 1.2 s wait. Speed is
				// always ±1, so the length equals the play time.
				if (l_LongerAnimation < l_AnimationState.length)
					l_LongerAnimation = l_AnimationState.length;
			}
			// WaitForSeconds uses scaled time, so a changed Time.timeScale changes the wait but
			// not the animation's own timing.
			yield return new WaitForSeconds(l_LongerAnimation);
		}
		
		public IEnumerator PlayOutro()
		{
			if (m_AnimationsOut == null)
				yield break;
			//Loop on all animation to get the longer length
			float l_LongerAnimation = 0.0f;
			for (int i = 0; i < m_AnimationsOut.Count; ++i)
			{
				if (m_AnimationsOut[i].m_Animation == null
					|| string.IsNullOrEmpty(m_AnimationsOut[i].m_AnimationName))
					continue;
				
				AnimationState l_AnimationState = m_AnimationsOut[i].m_Animation[m_AnimationsOut[i].m_AnimationName];
				
				if (l_AnimationState == null)
					continue;

				l_AnimationState.speed =  (m_AnimationsOut[i].m_AnimationMode == AnimationMode.Forward) ?  1 : -1;
				l_AnimationState.time =  (m_AnimationsOut[i].m_AnimationMode == AnimationMode.Forward) ?  0 : l_AnimationState.length;

				m_AnimationsOut[i].m_Animation.Play(m_AnimationsOut[i].m_AnimationName);
				if (l_LongerAnimation < l_AnimationState.length)
					l_LongerAnimation = l_AnimationState.length;
			}
			yield return new WaitForSeconds(l_LongerAnimation);
		}

		[System.Serializable]
		public class UIScreenAnimationInfos
		{
			public Animation 		m_Animation;
			public string			m_AnimationName;
			public AnimationMode	m_AnimationMode;
		}

		public enum AnimationMode
		{
			Forward,
			Reverse,
		}
	}
}
