/*
 * Plays one Animator state for a screen's intro and another for its outro. It then waits for the
 * length of the clip with the same name, timed to match the Animator's update mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

namespace BelmeZa
{
	public class UIScreenAnimator : UnityBehaviour, IUIScreenAnimation
	{

		public string 		m_AnimationsIn;
		public string 		m_AnimationsOut;
		public Animator 	m_Animator;

		#region Get Animation informations
		/// <summary>
		/// Returns the length of the first controller clip with this name, or 0 when none matches.
		/// State and clip names must therefore agree, or the wait is zero.
		/// </summary>
		private float GetCurrentClipDuration(string a_AnimName)
		{
			AnimationClip[] l_Clips = m_Animator.runtimeAnimatorController.animationClips;
			if (l_Clips != null)
			{
				foreach (AnimationClip clip in l_Clips)
				{
					if (clip.name == a_AnimName)
					{
						return clip.length;
					}
				}
			}
			return 0.0f;
		}
		#endregion

		public IEnumerator PlayIntro()
		{
			if ((m_Animator == null) || string.IsNullOrEmpty(m_AnimationsIn))
				yield break;
			
			m_Animator.Play (m_AnimationsIn);
			yield return this.StartCoroutine(AnimationEndCheck (m_AnimationsIn));
		}
		
		public IEnumerator PlayOutro()
		{
			if ((m_Animator == null) || string.IsNullOrEmpty(m_AnimationsOut))
				yield break;
			
			m_Animator.Play (m_AnimationsOut);
			yield return this.StartCoroutine(AnimationEndCheck (m_AnimationsOut));
		}

		/// <summary>
		/// Normal mode uses scaled time. AnimatePhysics counts fixed steps: a 1 s clip at a 0.02 s
		/// fixed step waits 50 steps. Any other mode waits on real time.
		/// </summary>
		IEnumerator AnimationEndCheck (string aAnim)
		{
			if(m_Animator.updateMode == AnimatorUpdateMode.Normal)
			{
				yield return new WaitForSeconds (GetCurrentClipDuration (aAnim));
			}
			else
			{
				float timer = GetCurrentClipDuration (aAnim);
				if (m_Animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
				{
					while (timer > 0)
					{
						yield return new WaitForFixedUpdate();
						timer -= Time.fixedDeltaTime;
					}
				}
				else //AnimatorUpdateMode.UnscaledTime
				{
					float l_EndTime = Time.realtimeSinceStartup + timer;

					while (Time.realtimeSinceStartup < l_EndTime)
						yield return null;
				}
			}
		}
	}
}
