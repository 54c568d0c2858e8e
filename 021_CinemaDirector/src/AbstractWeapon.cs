/*
 * Drives a pooled weapon that orbits a followed object, lunges at a target and fades in or out
 * through the material's "_Dissolve" value. OnExitPool builds the state machine and parks it in
 * NONE. Init then places the weapon and enters APPEAR, which fades in and hands over to ROTATION.
 * ROTATION orbits until AttackTarget supplies a target, and ATTACK lunges, fires OnHit once and
 * returns to ROTATION. ManagePowerDone ends with a DISAPPEAR fade or an immediate NONE, and
 * OnEnterPool drops the state machine so Update does nothing.
 */
using UnityEngine;
using BelmeZa;
using System;

public abstract class AbstractWeapon : UnityBehaviour, IPoolableObject
{
	// Weapon data
	public Renderer	m_WeaponRenderer;
	public float	m_WeaponRotationSpeed = 2f;
	public float	m_RevolutionRadius = 3f;
	public AnimationCurve m_AttackPositionCurve;
	protected AbstractWeaponData m_WeaponData;

	// Movement reference
	protected GameObject m_FollowingTarget;
	protected StateMachine m_StateMachine;
	protected CharacterController m_AttackTarget;
	protected float	m_WeaponAngle;
	protected float	m_WeaponDissolve;
	protected Vector3	m_AttackStartingPosition;
	protected float m_AttackTime;
	protected bool m_AttackHitDone;

	// Delegate
	public event Action<CharacterController> OnHit;

	/// <summary>
	/// Needs OnExitPool to have run first, as it sets a state on the machine built there. At angle
	/// 0, Sin is 0 and Cos is 1, so a target at x=5, z=2 with radius 3 places the weapon at x=5,
	/// z=5, at its own height.
	/// </summary>
	public virtual void Init(AbstractWeaponData aWeaponData, GameObject aFollowingTarget)
	{
		m_WeaponData = aWeaponData;
		m_FollowingTarget = aFollowingTarget;
		m_AttackTarget = null;
		m_AttackHitDone = false;

		// Placeholder in attempt to solve the lateral issue only
		Vector3 newPosition = new Vector3(0, transform.position.y, 0);
		newPosition.x = m_FollowingTarget.transform.position.x + Mathf.Sin (0) * m_RevolutionRadius;
		newPosition.z = m_FollowingTarget.transform.position.z + Mathf.Cos (0) * m_RevolutionRadius;
		transform.position = newPosition;

		m_StateMachine.SetState(WEAPON_STATE.APPEAR);
	}

	/// <summary>
	/// A normal finish fades out through DISAPPEAR, while a cancel stops at NONE at once. The null
	/// check covers a weapon already back in the pool.
	/// </summary>
	public virtual void ManagePowerDone(bool aIsPowerCanceled)
	{
		if (m_StateMachine != null)
		{
			if (!aIsPowerCanceled)
			{
				m_StateMachine.SetState(WEAPON_STATE.DISAPPEAR);
			} else
			{
				m_StateMachine.SetState(WEAPON_STATE.NONE);
			}
		}
	}

	public virtual void AttackTarget(CharacterController aTarget)
	{
		m_AttackTarget = aTarget;
	}

	void Update()
	{
		if(m_StateMachine != null)
		{
			m_StateMachine.SMUpdate();
		}
	}

	protected virtual void UpdateWeaponPosition()
	{
		// The angle is in radians, so speed 2 gives one orbit in about pi seconds. The lerp below
		// closes a tenth of the gap each frame, easing the weapon toward its orbit point rather
		// than snapping it there.
		m_WeaponAngle += Time.deltaTime * m_WeaponRotationSpeed;

		// Placeholder in attempt to solve the lateral issue only
		Vector3 newPosition = new Vector3(0, transform.position.y, 0);
		newPosition.x = m_FollowingTarget.transform.position.x + Mathf.Sin (m_WeaponAngle) * m_RevolutionRadius;
		newPosition.z = m_FollowingTarget.transform.position.z + Mathf.Cos (m_WeaponAngle) * m_RevolutionRadius;
		transform.position = Vector3.Lerp(transform.position, newPosition, 0.1f);
	}

	protected virtual Vector3 GetAttackTargetPosition()
	{
		return m_AttackTarget.transform.position;
	}

	protected virtual void OnEnterWeaponAppear()
	{
		m_WeaponDissolve = 0f;
		m_WeaponAngle = 0f;
	}

	protected virtual void OnUpdateWeaponAppear()
	{
		// Dissolve grows by elapsed time, so the fade-in lasts about one second before the value
		// is pinned at 1 and ROTATION begins.
		if(m_WeaponDissolve < 1)
		{
			m_WeaponRenderer.material.SetFloat("_Dissolve", m_WeaponDissolve);
			m_WeaponDissolve += Time.deltaTime;
			UpdateWeaponPosition();
		}else
		{
			m_WeaponRenderer.material.SetFloat("_Dissolve", 1f);
			m_StateMachine.SetState(WEAPON_STATE.ROTATION);
		}
	}

	protected virtual void OnExitWeaponAppear()
	{

	}

	protected virtual void OnEnterWeaponRotation()
	{

	}	
	
	protected virtual void OnUpdateWeaponRotation()
	{
		UpdateWeaponPosition();
		// Search for target on other updates
		if (m_AttackTarget != null)
		{
			m_StateMachine.SetState(WEAPON_STATE.ATTACK);
		}
	}	
	
	protected virtual void OnExitWeaponRotation()
	{
		
	}

	protected virtual void OnEnterWeaponAttack()
	{
		m_AttackTime = 0f;
		m_AttackStartingPosition = transform.position;
	}	
	
	protected virtual void OnUpdateWeaponAttack()
	{
		m_AttackTime += Time.deltaTime;

		// Progress is time over the data's attack duration, capped at 1. For example, 0.25 s into
		// a 1 s attack gives 0.25, which the curve maps to the blend toward the target's current
		// position.
		float attackProgression = m_AttackTime / m_WeaponData.m_AttackDuration;
		attackProgression = attackProgression > 1f ? 1f : attackProgression;
		float curveValue = m_AttackPositionCurve.Evaluate(attackProgression);

		transform.position = Vector3.Lerp(m_AttackStartingPosition, GetAttackTargetPosition(), curveValue);

		// From halfway, the start point follows the orbit point again, at the angle frozen during
		// the attack, so the weapon comes back beside the followed object. OnHit fires on the
		// first frame past halfway, and the return to ROTATION waits for a later frame at full
		// progress.
		if (attackProgression >= 0.5f)
		{
			// Update the trajectory to follow the knight
			m_AttackStartingPosition.x = m_FollowingTarget.transform.position.x + Mathf.Sin(m_WeaponAngle) * m_RevolutionRadius;
			m_AttackStartingPosition.z = m_FollowingTarget.transform.position.z + Mathf.Cos(m_WeaponAngle) * m_RevolutionRadius;

			if (!m_AttackHitDone)
			{
				m_AttackHitDone = true;

				if (OnHit != null)
				{
					OnHit(m_AttackTarget);
				}
			} 
			else if (attackProgression >= 1f)
			{
				// Clearing the target stops ROTATION from attacking again until AttackTarget is
				// next called.
				m_AttackTarget = null;
				m_AttackHitDone = false;
				m_StateMachine.SetState(WEAPON_STATE.ROTATION);
			}
		}
	}	
	
	protected virtual void OnExitWeaponAttack()
	{

	}

	protected virtual void OnEnterWeaponDisappear()
	{
		m_WeaponDissolve = 1f;
	}	
	
	protected virtual void OnUpdateWeaponDisappear()
	{
		// Counts down from 1 by elapsed time, so the fade-out also takes about one second.
		if(m_WeaponDissolve > 0)
		{
			m_WeaponRenderer.material.SetFloat("_Dissolve", m_WeaponDissolve);
			m_WeaponDissolve -= Time.deltaTime;
			UpdateWeaponPosition();
		}else
		{
			m_WeaponRenderer.material.SetFloat("_Dissolve", 0f);
			m_StateMachine.SetState(WEAPON_STATE.NONE);
		}
	}	
	
	protected virtual void OnExitWeaponDisappear()
	{
		
	}
	
	public virtual void OnEnterPool()
	{
		m_StateMachine = null;
	}
	
	public virtual void OnExitPool()
	{
		// The state machine is built only when missing and is reset to NONE on every exit, so the
		// weapon stays idle until Init.
		if(m_StateMachine == null)
		{
			m_StateMachine = new StateMachine();
			m_StateMachine.AddState(WEAPON_STATE.APPEAR, StateMachine.TypeActionState.OnEnter, 	OnEnterWeaponAppear);
			m_StateMachine.AddState(WEAPON_STATE.APPEAR, StateMachine.TypeActionState.Update, 	OnUpdateWeaponAppear);
			m_StateMachine.AddState(WEAPON_STATE.APPEAR, StateMachine.TypeActionState.OnExit, 	OnExitWeaponAppear);
			
			m_StateMachine.AddState(WEAPON_STATE.ROTATION, StateMachine.TypeActionState.OnEnter, 	OnEnterWeaponRotation);
			m_StateMachine.AddState(WEAPON_STATE.ROTATION, StateMachine.TypeActionState.Update, 	OnUpdateWeaponRotation);
			m_StateMachine.AddState(WEAPON_STATE.ROTATION, StateMachine.TypeActionState.OnExit, 	OnExitWeaponRotation);

			m_StateMachine.AddState(WEAPON_STATE.ATTACK, StateMachine.TypeActionState.OnEnter, 	OnEnterWeaponAttack);
			m_StateMachine.AddState(WEAPON_STATE.ATTACK, StateMachine.TypeActionState.Update, 	OnUpdateWeaponAttack);
			m_StateMachine.AddState(WEAPON_STATE.ATTACK, StateMachine.TypeActionState.OnExit, 	OnExitWeaponAttack);
			
			m_StateMachine.AddState(WEAPON_STATE.DISAPPEAR, StateMachine.TypeActionState.OnEnter, 	OnEnterWeaponDisappear);
			m_StateMachine.AddState(WEAPON_STATE.DISAPPEAR, StateMachine.TypeActionState.Update, 	OnUpdateWeaponDisappear);
			m_StateMachine.AddState(WEAPON_STATE.DISAPPEAR, StateMachine.TypeActionState.OnExit, 	OnExitWeaponDisappear);
			
			m_StateMachine.AddStates(WEAPON_STATE.NONE);
		}
		
		m_StateMachine.SetState(WEAPON_STATE.NONE);
	}

}
