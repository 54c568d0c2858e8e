/*
 * Makes an enemy wander for a set time. A coroutine picks a random heading every two seconds and
 * stores a target point in Dir. Each update walks the enemy toward that point and counts the timer
 * down. When the timer runs out, OnBehaviorDone sets m_Done, stops the coroutine and returns the
 * FX to its pool.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class ConfusedBehaviour : CrowdControledBehaviour
{
	private PlayingFX	m_DefaultFx;
	private EnemyController enemy;

	const string DO_RANDOMIZE_DIRECTION = "RandomizeDirection";
	private Vector3 Dir;

	private float	m_ConfuseTimer;
	private	bool	m_Done = false;

	void
		SetAnimatorBool(bool a_IsActivated)
	{
		enemy.GetAnimator().SetBool("IsIdle", a_IsActivated);
		enemy.GetAnimator().SetBool("IsRunning", a_IsActivated);
	}

	public override void
		OnEnter(object[] aParams)
	{
		m_Done = false;

		// Index 0 is read as a float, so the base class finds no CrowdControlParams there and
		// keeps the icon set from index 1.
		m_ConfuseTimer = (float)aParams[0];
		m_DefaultIcon = (EFX)aParams[1];
		BelmeZa.RData fx = aParams.Length > 2 ? (BelmeZa.RData)aParams[2] : null;
		string pool = aParams.Length > 3 ? (string)aParams[3] : "CombatGeneric";

		m_DefaultFx = null;

		base.OnEnter(aParams);

		if (fx != null)
		{
			m_DefaultFx = MonoSingleton<FXManager>.Instance.PlayFX(fx, m_Character.VisualTransform.position, Vector3.zero, m_ConfuseTimer, pool, m_ConfuseTimer - 1, false, false);
			m_DefaultFx.transform.SetParent(m_Character.VisualTransform, true);
		}

		enemy = GetComponent<EnemyController>();
		SetAnimatorBool(true);

		// Stopping first keeps only one direction loop running if the behaviour is entered again
		// while active.
		StopCoroutine(DO_RANDOMIZE_DIRECTION);
		StartCoroutine(DO_RANDOMIZE_DIRECTION);
	}

	public override void
		OnUpdate()
	{
		if (m_Done)
			return;

		if (m_ConfuseTimer > 0f)
		{
			m_ConfuseTimer -= Time.deltaTime;
			enemy.MoveTowards(Dir, true, true);
		}
		else
		{
			OnBehaviorDone();
		}
	}

	protected override void
		OnBehaviorDone()
	{
		if (!enemy.IsDead())
		{
			SetAnimatorBool(false);
		}

		m_Done = true;

		StopCoroutine(DO_RANDOMIZE_DIRECTION);

		if (m_DefaultFx != null)
		{
			m_DefaultFx.AddToPool();
			m_DefaultFx = null;
		}

		base.OnBehaviorDone();
	}

	private IEnumerator
		RandomizeDirection()
	{
		while (!m_Done)
		{
			Dir = enemy.transform.forward;
			Dir = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Dir;
			enemy.transform.forward = Dir;
			// Dir is turned from a heading into a point 25 units ahead, which OnUpdate moves
			// toward.
			Dir = enemy.transform.forward * 25 + enemy.transform.position;

			yield return new WaitForSeconds(2f);
		}
	}
}
