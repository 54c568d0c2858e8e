/*
 * Drives a pooled collision volume through a timed grow-and-reset cycle. Init stores the start and
 * max scales and an optional easing curve, then hides the container. StartTween stores the timings
 * and runs one coroutine, linear or curve-eased depending on whether a curve was given. The
 * coroutine optionally waits, shows the container and scales it from start to max, optionally
 * holds, then snaps back and hides it.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class CollisionScaler : UnityBehaviour, IPoolableObject {

	public Transform m_CollisionContainer = null;
	
	private Coroutine m_Tween = null;
    private AnimationCurve m_AnimationCurve = null;
	
	private Vector3 m_StartingScale;
	private Vector3 m_MaxScale;
	private float m_ScaleDuration;
	private float m_WaitBeforeReset;
	private float m_WaitDuration;
	
	public void Init(Vector3 a_StartingScale, Vector3 a_MaxScale, AnimationCurve a_AnimationCurve = null)
	{
			m_StartingScale = a_StartingScale;
			m_MaxScale = a_MaxScale;
            m_AnimationCurve = a_AnimationCurve;
            	
			m_CollisionContainer.localScale = m_StartingScale;
			m_CollisionContainer.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Restarts rather than stacks, because any running tween is stopped first; the default wait of
	/// -1 skips the initial delay.
	/// </summary>
	public void StartTween (float a_ScaleDuration, float a_WaitBeforeReset, float a_WaitDuration = -1) {
	
			m_ScaleDuration = a_ScaleDuration;
			m_WaitBeforeReset = a_WaitBeforeReset;
			m_WaitDuration = a_WaitDuration;

            if(m_AnimationCurve == null)
            {
                if (m_Tween != null)
    				StopCoroutine(m_Tween);
    			
    			m_Tween = StartCoroutine("Tween");
            }
            else
            {
                if (m_Tween != null)
    				StopCoroutine(m_Tween);
    			
    			m_Tween = StartCoroutine("TweenAnimationCurve");
            }
	}
	
	IEnumerator Tween()
	{
			float time = 0.0f;
			float ratio = 0.0f;

			if(m_WaitDuration > 0)
			{
					while(time < m_WaitDuration)
					{
							time += Time.deltaTime;
							yield return null;
					}
			}
			
			m_CollisionContainer.gameObject.SetActive( true );

			m_CollisionContainer.localScale = m_StartingScale;

			time = 0.0f;
	
			while(time < m_ScaleDuration)
			{
					time += Time.deltaTime;
					// ratio passes 1 on the last frame (0.25s duration at 0.1s steps gives
					// 0.3/0.25 = 1.2), and Vector3.Lerp clamps it, so the final scale is exactly
					// m_MaxScale.
					ratio = time / m_ScaleDuration;
					m_CollisionContainer.localScale = Vector3.Lerp(m_StartingScale, m_MaxScale, ratio);
					yield return null;
			}

			// With a non-positive hold, the container resets in the same frame the scale finishes.
			if(m_WaitBeforeReset > 0)
			{
					time = 0.0f;

					while(time < m_WaitBeforeReset)
					{
							time += Time.deltaTime;
							yield return null;
					}
			}

			m_CollisionContainer.localScale = m_StartingScale;
			m_CollisionContainer.gameObject.SetActive( false );
	}

    IEnumerator TweenAnimationCurve()
	{
			float time = 0.0f;
			float ratio = 0.0f;

			if(m_WaitDuration > 0)
			{
					while(time < m_WaitDuration)
					{
							time += Time.deltaTime;
							yield return null;
					}
			}
			
			m_CollisionContainer.gameObject.SetActive( true );

			m_CollisionContainer.localScale = m_StartingScale;

			time = 0.0f;
	
			while(time < m_ScaleDuration)
			{
					time += Time.deltaTime;
					ratio = time / m_ScaleDuration;
					// The curve remaps the linear ratio before interpolation, and Lerp still
					// clamps its result to the start-to-max range.
					m_CollisionContainer.localScale = Vector3.Lerp(m_StartingScale, m_MaxScale, m_AnimationCurve.Evaluate( ratio ));
					yield return null;
			}

			if(m_WaitBeforeReset > 0)
			{
					time = 0.0f;

					while(time < m_WaitBeforeReset)
					{
							time += Time.deltaTime;
							yield return null;
					}
			}

			m_CollisionContainer.localScale = m_StartingScale;
			m_CollisionContainer.gameObject.SetActive( false );
	}

    /// <summary>
    /// Stopping here keeps a pooled instance from continuing a tween that started before it was
    /// returned.
    /// </summary>
    public void OnEnterPool()
    {
      	if(m_Tween != null)
        {	
		    StopCoroutine(m_Tween);
		    m_Tween = null;
        }
    }
  
    public void OnExitPool()
    {
    }
}
