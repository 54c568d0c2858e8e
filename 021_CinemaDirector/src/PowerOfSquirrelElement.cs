/*
 * A pooled element that, on Attack, fires an animator trigger and then slides from its current
 * position to a target over the attack duration, raising OnImpact with the final point. A live
 * enemy transform is followed each frame; otherwise a fixed point is used. Init must run before
 * Attack, since it caches the animator and the end-of-frame wait.
 */
using UnityEngine;

using System;
using System.Collections;

using BelmeZa;

public class PowerOfSquirrelElement : UnityBehaviour, IPoolableObject
{
	#region Callbacks.

	public System.Action<Vector3> OnImpact;

	#endregion

	#region Tweaks Members.

	private const string ATTACK_TRIGGER_ID = "Attack";

	public FXReference m_FxReference;

	#endregion

	#region Members.

	private WaitForEndOfFrame m_WaitForEndOfFrame;
    private Animator m_Animator;

	private Transform m_EnemyTransform;
	
	private Vector3 m_BackUpPosition;

	private float m_AttackDuration;

	#endregion	

	#region Public Methods.

	public void Init()
	{
		m_WaitForEndOfFrame = new WaitForEndOfFrame();
        m_Animator = m_FxReference.GetSpecificChild(0).GetComponent<Animator>();
	}

	public void Attack(Vector3 a_BackUpPosition, Transform a_EnemyTransform, float a_AttackDuration)
	{
		// The enemy's position at call time becomes the fallback, so if the enemy is destroyed
		// mid-flight the element still ends where the enemy was.
		m_BackUpPosition = (a_EnemyTransform != null) ? a_EnemyTransform.position : a_BackUpPosition;
		m_EnemyTransform = a_EnemyTransform;
		m_AttackDuration = a_AttackDuration;

		m_Animator.SetTrigger(ATTACK_TRIGGER_ID);

		// Restarting resets the motion so it begins from wherever the element now is.
		StopCoroutine("AttackReset");
		StartCoroutine("AttackReset");
	}

	public void Attack(Vector3 a_BackUpPosition, float a_AttackDuration)
	{
		Attack(a_BackUpPosition, null, a_AttackDuration);	
	}
	
	#endregion
	
	#region Private Methods.

	private System.Collections.IEnumerator AttackReset()
	{
		yield return m_WaitForEndOfFrame;
		// Reset after one frame so the trigger fires only once.
		m_Animator.ResetTrigger(ATTACK_TRIGGER_ID);

		var origin = transform.position;
		Vector3 ending = transform.position;

		var time = 0.0f;
		// Vector3.Lerp clamps t, so the last step lands on the target: 0.4 seconds at 0.1-second
		// frames takes 4 steps. A zero duration skips the loop and reports the current position.
		while(time < m_AttackDuration)
		{
			time += Time.deltaTime;

			ending = m_EnemyTransform != null ? m_EnemyTransform.position : m_BackUpPosition;
			transform.position = Vector3.Lerp(origin, ending, time / m_AttackDuration);

			yield return m_WaitForEndOfFrame;
		}
		
		if (OnImpact != null)
		{
			OnImpact(ending);
		}
	}

	#endregion

	#region IPoolableObject Methods.

	public void OnExitPool()
	{

	}

	public void OnEnterPool()
	{
		StopCoroutine("AttackReset");
		// Nulled on pooling; Init recreates it.
		m_WaitForEndOfFrame = null;
		m_Animator.ResetTrigger(ATTACK_TRIGGER_ID);
	}	

	#endregion
}
