/*
 * A pooled projectile that, once Move is called, slides each frame from its start position toward
 * the target's current position over the given duration, then raises OnMoveCompleted with itself
 * and the target. Calling Move again restarts the slide, and entering the pool stops it and clears
 * the target.
 */
using System;
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System.Collections;

public class BullBehaviorProjectile : UnityBehaviour, IPoolableObject
{
	//******************************************************
	// Delegates

	public Action<BullBehaviorProjectile, CharacterController> OnMoveCompleted;

	//******************************************************
	// Members

	private Coroutine m_MoveUpdate;
	private CharacterController m_Target;
	private float m_MoveDuration;

	//******************************************************
	// Init

	public void Move(CharacterController a_Target, float a_MoveDuration)
	{
		m_Target = a_Target;
		m_MoveDuration = a_MoveDuration;
		StopCoroutineObject();
		m_MoveUpdate = StartCoroutine("MoveUpdate");
	}

	//******************************************************
	// Private method

	private void StopCoroutineObject()
	{
		if (m_MoveUpdate != null)
		{
			StopCoroutine(m_MoveUpdate);
			m_MoveUpdate = null;
		}
	}

	private IEnumerator MoveUpdate()
	{
		float l_Time = 0f;
		Vector3 l_InitialPosition = transform.position;

		// The lerp factor is elapsed time over duration, e.g. 0.25 s of 0.5 s puts it halfway;
		// Vector3.Lerp clamps above 1, so an overshooting last frame lands on the target.
		while(l_Time < m_MoveDuration)
		{
			l_Time += Time.deltaTime;
			// A missing or dead target ends the slide early, but the completion event below still
			// fires.
			if(m_Target == null || m_Target.IsDead())
			{
				break;
			}
			transform.position = Vector3.Lerp(l_InitialPosition, m_Target.Position, l_Time / m_MoveDuration);
			yield return null;
		}

		if (OnMoveCompleted != null)
		{
			OnMoveCompleted.Invoke(this, m_Target);
		}
	}

	//******************************************************
	// IPoolableObject

	public void OnEnterPool()
	{
		StopCoroutineObject();
		m_Target = null;
	}

	public void OnExitPool()
	{

	}
}
