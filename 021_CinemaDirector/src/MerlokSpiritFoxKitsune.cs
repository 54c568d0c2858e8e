/*
 * Drives a spirit fox that circles a fixed point and leaps at enemies, using a state machine that
 * Init creates and that Unity's Update and FixedUpdate then tick. Init stores the attack data and
 * orbit centre, builds one HitData and enters INITIALISATION, which moves straight on to ORBIT.
 * The ORBIT state's fixed-step callback keeps the fox on its circle and, once it has no target,
 * picks the enemy closest to the centre and switches to ATTACK. ATTACK runs a coroutine that runs
 * to the target's spot, hits every enemy near it, runs back and returns to ORBIT. m_Timer acts as
 * the cooldown: the target is cleared only after it expires, which allows the next search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class MerlokSpiritFoxKitsune : UnityBehaviour
{
	private const string LEAP_TRIGGER = "to_attack";
	private const float FX_DURATION = 2f;
	/// <summary>
	/// The fox compares this against squared distances; since 1 squared is 1, the leap ends within
	/// one unit of the target. The same value is the hit radius.
	/// </summary>
	private const float MIN_DISTANCE_TO_TARGET = 1f;
	private const string FX_POOL_NAME = "Power";
	private const int ENEMY_LAYER_MASK = 65536;

	public Animator m_Animator;
	/// <summary>
	/// Non-null while the howl plays and cleared by its completion callback, so a new howl starts
	/// only when none is playing.
	/// </summary>
	private AudioObject m_HowlSFX;

	private SpiritFoxAttackData m_Data;
	private Vector3 m_PositionToRotateAround;
	private CharacterController m_CurrentTarget;
	private HitData m_HitData;
	
	private StateMachineGame m_StateMachine;
	private bool m_IsAttacking = false;
	/// <summary>
	/// Seconds spent in ORBIT, reset to zero on entering ORBIT and whenever the cooldown expires.
	/// </summary>
	private float m_Timer;
	private Coroutine m_AttackCoroutine;
	
	/// <summary>
	/// Must be called before anything else, because Update and FixedUpdate do nothing until the
	/// state machine built here exists.
	/// </summary>
	public void Init(SpiritFoxAttackData aData, Vector3 aPointToRotateAround)
	{
		m_Data = aData;
		m_PositionToRotateAround = aPointToRotateAround;
		
		InitStateMachine();
		
		transform.position += aPointToRotateAround * m_Data.m_FoxOrbitDistance;
		transform.rotation = Quaternion.identity;
		
		// Built once and reused for every enemy the fox hits, so all hits carry the same flat
		// damage, attack-power percent and effects.
		m_HitData = new HitData(m_Data.m_FlatDamage, aData.mCaster, aData.GenericData.m_PowerElement)
		{
			AttackPowerPercent = m_Data.m_APPercent,
			PowerColor = m_Data.GenericData.PowerColor,
			HitSoundName = m_Data.m_HitSfx,
			HitFX = m_Data.m_HitFX,
			FxPoolName = FX_POOL_NAME,
			HitStrength = m_Data.m_HitStrength
		};
	}
	
	private void InitStateMachine()
	{
		m_StateMachine = new StateMachineGame();
		
		m_StateMachine.AddState(EFoxState.INITIALISATION, StateMachineGame.TypeActionState.OnEnter, OnEnterInitialisation);
		
		m_StateMachine.AddState(EFoxState.ORBIT, StateMachineGame.TypeActionState.OnEnter, OnEnterObrit);
		m_StateMachine.AddState(EFoxState.ORBIT, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateOrbit);
		m_StateMachine.AddState(EFoxState.ORBIT, StateMachineGame.TypeActionState.OnExit, OnExitOrbit);
		
		m_StateMachine.AddState(EFoxState.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
		m_StateMachine.AddState(EFoxState.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
		m_StateMachine.AddState(EFoxState.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);
		
		m_StateMachine.AddState(EFoxState.DESPAWN, StateMachineGame.TypeActionState.OnEnter, OnEnterDespawn);
		
		// INITIALISATION's enter callback switches at once to ORBIT, so the fox starts orbiting
		// during Init.
		m_StateMachine.SetState(EFoxState.INITIALISATION);
	}
	
	void FixedUpdate()
	{
		if(m_StateMachine != null)
		{
			m_StateMachine.SMFixedUpdate();
		}
	}
	
	void Update()
	{
		if(m_StateMachine != null)
		{
			m_StateMachine.SMUpdate();
		}
	}
	
	/// <summary>
	/// StopAllCoroutines halts any Attack run on this behaviour, not only the tracked handle, so
	/// the handle is cleared to match.
	/// </summary>
	public void OnEnterDespawn()
	{
		m_IsAttacking = false;
		m_CurrentTarget = null;
		
		StopAllCoroutines();
		m_AttackCoroutine = null;
		
		FXManager.Instance.PlayFX(m_Data.m_PoofFX, transform.position, Vector3.zero, FX_DURATION, FX_POOL_NAME, -1f, false, false)
			.SetFxColor(m_Data.m_FXColours);
	}
	
	private void OnExitAttack()
	{
		m_IsAttacking = false;
		StopAttackCoroutine();
	}
	
	/// <summary>
	/// Only a target that exists and has died ends the attack early; the fox turns toward the
	/// centre and leaves it to the orbit step to snap it back onto the circle.
	/// </summary>
	private void OnUpdateAttack()
	{
		if(m_CurrentTarget != null && m_CurrentTarget.IsDead())
		{
			StopAttackCoroutine();
			transform.right = m_PositionToRotateAround - transform.position;
			m_StateMachine.SetState(EFoxState.ORBIT);
		}
	}
	
	/// <summary>
	/// If the closest-enemy search found nothing, the coroutine switches straight back to ORBIT.
	/// </summary>
	private IEnumerator Attack()
	{
		if(m_CurrentTarget != null)
		{
			// The target position is read once, so the fox leaps to where the target stood, even
			// if it has moved since.
			Vector3 targetPosition = m_CurrentTarget.Position;
			
			if(m_HowlSFX == null)
			{
				m_HowlSFX = GameAudioManager.Instance.Play3DSound(m_Data.m_AttackSfx, transform.position, 0f, 500f);
				if(m_HowlSFX != null)
				{
					m_HowlSFX.SetPlayingCompleteCallback((aAudioObject) =>
					{
						m_HowlSFX = null;
					});
				}
			}
			
			// Squared distance avoids a square root, e.g. being 3 units away gives 9, which is
			// above 1, so the loop runs.
			float distanceToTarget = Vector3.SqrMagnitude(transform.position - targetPosition);
			
			m_Animator.SetTrigger(LEAP_TRIGGER);
			FXManager.Instance.PlayFX(m_Data.m_LaunchFX, transform.position, (targetPosition - transform.position), FX_DURATION, FX_POOL_NAME, -1f, false, false);
			
			while(distanceToTarget > MIN_DISTANCE_TO_TARGET && !m_CurrentTarget.IsDead())
			{	
				transform.right = targetPosition - transform.position;
				// MoveTowards limits each frame's step to speed times deltaTime, e.g. speed 10 at
				// 0.02 s moves 0.2 units.
				transform.position = Vector3.MoveTowards(transform.position, targetPosition, m_Data.m_FoxRunAttackSpeed * Time.deltaTime);
				distanceToTarget = Vector3.SqrMagnitude(transform.position - targetPosition);
				
				yield return null;
			}
			
			// Every enemy within one unit of the captured point takes the hit, not only the chosen
			// target.
			List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(targetPosition, MIN_DISTANCE_TO_TARGET, null, ENEMY_LAYER_MASK);
			foreach(CharacterController enemy in enemies)
			{
				enemy.ReceiveHit(m_HitData);
			}
			
			distanceToTarget = Vector3.SqrMagnitude(transform.position - m_PositionToRotateAround);
			
			// Each pass of the return loop already turns the fox toward the centre, so the turn
			// below is needed only when the loop never ran.
			bool positionWasReset = false;
			
			while(distanceToTarget > m_Data.m_DistanceToStartOrbiting)
			{
				positionWasReset = true;
				transform.right = m_PositionToRotateAround - transform.position;
				transform.position = Vector3.MoveTowards(transform.position, m_PositionToRotateAround, m_Data.m_FoxRunAttackSpeed * Time.deltaTime);
				distanceToTarget = Vector3.SqrMagnitude(transform.position - m_PositionToRotateAround);
				
				yield return null;
			}
			
			if(!positionWasReset)
			{
				transform.right = m_PositionToRotateAround - transform.position;
			}
			
			m_StateMachine.SetState(EFoxState.ORBIT);
		}
		else
		{
			m_StateMachine.SetState(EFoxState.ORBIT);
		}
	}
	
	/// <summary>
	/// Any earlier handle is stopped first, so at most one Attack coroutine is tracked at a time.
	/// </summary>
	private void OnEnterAttack()
	{
		m_IsAttacking = true;
		StopAttackCoroutine();
		m_AttackCoroutine = StartCoroutine(Attack());
	}
	
	private void OnExitOrbit()
	{
		StopAttackCoroutine();
	}
	
	private void OnUpdateOrbit()
	{
		// Puts the fox back onto the circle of orbit radius around the centre, then turns it about
		// world up by orbit speed times the step time. For example, 90 at 0.02 s gives 1.8 degrees
		// per step.
		transform.position = m_PositionToRotateAround + (transform.position - m_PositionToRotateAround).normalized * m_Data.m_FoxOrbitDistance;
		transform.forward = transform.position - m_PositionToRotateAround;
		transform.RotateAround(m_PositionToRotateAround, Vector3.up, m_Data.m_FoxOrbitSpeed * Time.deltaTime);
		
		// The search runs only while the target is empty. Since ORBIT keeps the old target, a new
		// attack waits for the cooldown below to clear it.
		if(m_CurrentTarget == null && !m_IsAttacking)
		{
			m_CurrentTarget = CombatEnemyUtil.GetClosestEnemy(m_PositionToRotateAround, null, true);
			m_StateMachine.SetState(EFoxState.ATTACK);
		}
		
		m_Timer += Time.deltaTime;
		
		// For example, with a cooldown of 3, the target is cleared once about 3 seconds of orbit
		// have passed since entering ORBIT, and the next step searches again.
		if(m_Timer > m_Data.m_FoxAttackCoolDown && !m_IsAttacking)
		{
			m_Timer = 0;
			m_CurrentTarget = null;
		}
	}
	
	private void OnEnterObrit()
	{
		m_Timer = 0;
		StopAttackCoroutine();
	}
	
	private void StopAttackCoroutine()
	{
		if(m_AttackCoroutine != null)
		{
			StopCoroutine(m_AttackCoroutine);
			m_AttackCoroutine = null;
		}
	}
	
	private void OnEnterInitialisation()
	{
		m_StateMachine.SetState(EFoxState.ORBIT);
	}
}
