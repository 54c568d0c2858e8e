/*
 * Moves a projectile FX toward a target transform over m_MoveDuration, shaping horizontal and
 * vertical progress with separate curves, then raises OnMoveEnded. Init stores the curves and
 * duration and must come before MoveTo, which restarts the Move coroutine. Entering or leaving the
 * pool stops any move in progress.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MagicOutcomeProjectile : UnityBehaviour, IPoolableObject
{
	public const float MAX_DISTANCE = 50.0f;
	
	public System.Action<MagicOutcomeProjectile> OnMoveEnded;
	
	[HideInInspector]
	public PlayingFX m_PlayingFX;

	private AnimationCurve m_VerticalAnimationCurve;
	private AnimationCurve m_HorizontalAnimationCurve;
	private Coroutine m_Move;
	private Transform m_ToGo;
	private float m_MoveDuration;

	public void Init(float a_MoveDuration, AnimationCurve a_VerticalAnimationCurve, AnimationCurve a_HorizontalAnimationCurve, PlayingFX a_PlayingFX)
	{
		m_MoveDuration = a_MoveDuration;
		m_VerticalAnimationCurve = a_VerticalAnimationCurve;
		m_HorizontalAnimationCurve = a_HorizontalAnimationCurve;
		m_PlayingFX = a_PlayingFX;
	}

	public void MoveTo(Transform a_ToGo)
	{
		m_ToGo = a_ToGo;

		StopMoving();
		m_Move = base.StartCoroutine(Move());	
	}
	
	public void StopMoving()
	{
		if (m_Move != null)
		{
			StopCoroutine(m_Move);
			m_Move = null;
		}
	}

	private IEnumerator Move()
	{
		Vector3 l_StartingPos = transform.position;

		float l_Time = 0;
		float l_TimeRatio = 0;

		// The target is sampled each frame, so a moving target is followed. The ratio is capped at
		// 1; for example, a last frame reaching 0.52 s of a 0.5 s move evaluates both curves at 1.
		// A duration of zero or less skips the loop and raises OnMoveEnded at once.
		while (l_Time < m_MoveDuration)
		{
			l_Time += Time.deltaTime;
			l_TimeRatio = l_Time / m_MoveDuration;
			l_TimeRatio = l_TimeRatio <= 1 ? l_TimeRatio : 1;

			Vector3 l_NewPos = Vector3.Lerp(l_StartingPos, m_ToGo.position, m_HorizontalAnimationCurve.Evaluate(l_TimeRatio));
			l_NewPos.y = Mathf.Lerp(l_StartingPos.y, m_ToGo.position.y, m_VerticalAnimationCurve.Evaluate(l_TimeRatio));

			transform.position = l_NewPos;
			
			yield return null;
		}

		if(OnMoveEnded != null)
		{
			OnMoveEnded(this);
		}
	}

	public void OnEnterPool()
	{
		StopMoving();
	}

	public void OnExitPool()
	{
		StopMoving();
	}
}
