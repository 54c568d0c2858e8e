/*
 * Pooled hitzone that places its root, a body and an attack object, reports nearby enemies after a
 * bite, and plays a timed disappearance. Spawn stores the data both coroutines read, so it must
 * come before PlayAttackAnim or Disappear. PlayAttackAnim triggers the bite and, after
 * m_DetectInterval seconds, sends the enemies near m_Target to OnCollisionDetected. Disappear
 * stops the hitzone particles, raises OnDisapearSplash after m_WaitingBeforeSplash and hides the
 * attack later; the pool hooks reset the attack to inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DazzlingLureHitzone : MonoBehaviour , IPoolableObject
{
	/// <summary>
	/// These strings must match the animator trigger and the coroutine method names, since
	/// coroutines are started and stopped by name.
	/// </summary>
	private const string BITE_TRIGGER_ID = "Bite";
	private const string DETECT_COLLISION_ID = "DetectCollision";
	private const string DO_DISAPPEAR_ID = "DoDisappear";

	public event Action<List<CharacterController>> OnCollisionDetected;
	public event Action OnDisapearSplash;

	//Instance variables
	public GameObject m_Body;
	public GameObject m_HitzoneFx;
	public GameObject m_Attack;
	public Animator m_AttackAnimator;
	public Transform m_Target;

	private DazzlingLureData m_TypedData;


	public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, DazzlingLureData a_TypedData)
	{
		m_TypedData = a_TypedData;
		// The root moves to aSpawnFrom and the body to aSpawnPosition; the attack takes the spawn
		// point's x and z but keeps its own height.
		transform.position = aSpawnFrom;
		m_Body.transform.position = aSpawnPosition;

		Vector3 vAttackPos = aSpawnPosition;
		vAttackPos.y = m_Attack.transform.position.y;
		m_Attack.transform.position = vAttackPos;
		m_Attack.SetActive(true);
	}

	public void PlayAttackAnim()
	{
		m_AttackAnimator.SetTrigger(BITE_TRIGGER_ID);
		// Restarting cancels a detection still waiting from an earlier bite, so each call gives
		// one report.
		StopCoroutine(DETECT_COLLISION_ID);
		StartCoroutine(DETECT_COLLISION_ID);
	}

	private IEnumerator DetectCollision()
	{
		float time = 0f;
		// Counted with deltaTime; an interval of 0.3 at 60 frames per second ends after about 18
		// frames.
		while (time < m_TypedData.m_DetectInterval)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		//Apply the damage on the next frame because we need the hitbox to be activated...
		if (OnCollisionDetected != null)
		{
			// Enemies are gathered around m_Target within m_HitDistanceNeeded, using the enemy mask.
			OnCollisionDetected(CombatEnemyUtil.GetEnemiesInRange(m_Target.position, m_TypedData.m_HitDistanceNeeded, null, (int)LayerMaskConstants.ENEMY));
		}
	}

	public void Disappear()
	{
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_HitzoneFx, false);

		StopCoroutine(DO_DISAPPEAR_ID);
		StartCoroutine(DO_DISAPPEAR_ID);
	}

	private IEnumerator DoDisappear()
	{
		float time = 0f;
		while (time < m_TypedData.m_WaitingBeforeSplash)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		if (OnDisapearSplash != null)
		{
			OnDisapearSplash();
		}

		// time keeps counting from the splash wait, so this limit is measured from the Disappear
		// call; if it is not above m_WaitingBeforeSplash the attack hides in the same frame as the
		// splash.
		while (time < m_TypedData.m_AttackDisappearWaitingTime)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		m_Attack.SetActive(false);
	}

	#region IPoolableObject Implementation

	public void OnEnterPool()
	{
		SetDefaultValue();
		// Stopping on entry keeps a pooled object from reporting hits or hiding its attack later.
		StopCoroutine(DO_DISAPPEAR_ID);
		StopCoroutine(DETECT_COLLISION_ID);
	}

	public void OnExitPool()
	{
		SetDefaultValue();
	}

	private void SetDefaultValue()
	{
		m_Attack.SetActive(false);

	}

	#endregion
}
