/*
 * Runs an enemy with two attacks: a fireball shot from its eye and a fire cyclone that chases the
 * target. InitStateMachine hooks both attacks into the state machine, and SetupEnemy fills the
 * data, visual reference and damage fields that every later step reads. The idle update picks an
 * attack from cooldowns and distance and prefers the cyclone. Animation events OnLaserLaunched and
 * OnCycloneStarted do the actual firing. Each exit handler restarts its own cooldown, and
 * UpdateCooldowns counts it down.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class StormEye : EnemyController
{
	/// <summary>
	/// FIRE_CYCLONE takes the value 11, which OnCycloneStarted compares against the state machine's
	/// int state.
	/// </summary>
	public enum STORMEYE_STATE
	{
		LASER = 10,
		FIRE_CYCLONE,
	}

	private StormEyeData m_Data;
	private StormEyeVisualReference m_Ref;

	private PlayingFX m_CycloneFX;
	private PlayingFX m_EyeExplosionFX;
	private PlayingFX m_LaserFX;
	private PlayingFX m_LaserChargeFX;

	private int m_LaserDamage;
	private int m_FireCycloneDamage;

	/// <summary>
	/// Counts down only while hurt. It starts full so the first hurt state lasts the whole
	/// HURT_COOLDOWN_MAX.
	/// </summary>
	private float m_HurtCooldown = HURT_COOLDOWN_MAX;
	private float m_LaserCooldown;
	private float m_FireCycloneCooldown;

	private InvincibilityEffect m_Effect;

	private const float HURT_COOLDOWN_MAX = 1f; 

	/// <summary>
	/// Registers the enter, update and exit handlers for both attack states before the base
	/// registers its own states.
	/// </summary>
	protected override void InitStateMachine()
	{
		mStateMachine.AddState(STORMEYE_STATE.LASER, StateMachineGame.TypeActionState.OnEnter, OnEnterLaser);
		mStateMachine.AddState(STORMEYE_STATE.LASER, StateMachineGame.TypeActionState.Update, OnUpdateLaser);
		mStateMachine.AddState(STORMEYE_STATE.LASER, StateMachineGame.TypeActionState.OnExit, OnExitLaser);

		mStateMachine.AddState(STORMEYE_STATE.FIRE_CYCLONE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireCyclone);
		mStateMachine.AddState(STORMEYE_STATE.FIRE_CYCLONE, StateMachineGame.TypeActionState.Update, OnUpdateFireCyclone);
		mStateMachine.AddState(STORMEYE_STATE.FIRE_CYCLONE, StateMachineGame.TypeActionState.OnExit, OnExitFireCyclone);

		base.InitStateMachine();
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		// Both casts give null if the spawned enemy's data or visual do not have these types, and
		// later attack code dereferences both.
		m_Data = GetEnemyData() as StormEyeData;
		m_Ref = VisualReference as StormEyeVisualReference;

		m_LaserDamage = GetEnemyStat("Laser");
		m_FireCycloneDamage = GetEnemyStat("Cyclone");
		// The cyclone is ready at once after spawn, but the laser waits a full cooldown, which is
		// 3 s with the default data.
		m_FireCycloneCooldown = 0;
		m_LaserCooldown = m_Data.m_LaserCooldown;
	}

	/// <summary>
	/// Checks run in priority order. With default ranges and both cooldowns ready, a target at 2
	/// units gets the cyclone, one at 8 gets the laser, and one at 12 makes it move. At 5 units
	/// with the laser cooling down, no branch fires and it stays idle.
	/// </summary>
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();

		if (m_Target != null)
		{
			LookAtTarget();

			float distance = Vector3.Distance(transform.position, m_Target.transform.position);

			if (m_FireCycloneCooldown <= 0 && distance <= m_Data.m_CycloneRange)
			{

				ChangeState(STORMEYE_STATE.FIRE_CYCLONE);
			}
			else if (m_LaserCooldown <= 0 && distance <= m_Data.m_LaserRange)
			{
				ChangeState(STORMEYE_STATE.LASER);
			}
			else if (distance > m_Data.m_LaserRange)
			{
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
	}

	/// <summary>
	/// Moving stops only by returning to idle when an attack has become possible, so the idle
	/// update makes the actual choice.
	/// </summary>
	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		if(m_Target)
		{
			float distance = Vector3.Distance(transform.position, m_Target.transform.position);

			if (m_FireCycloneCooldown <= 0 && distance <= m_Data.m_CycloneRange)
			{
				ChangeState(CHARACTER_STATE.IDLE);
			}
			else if (m_LaserCooldown <= 0 && distance <= m_Data.m_LaserRange)
			{
				ChangeState(CHARACTER_STATE.IDLE);
			}
		}
	}

	/// <summary>
	/// Cooldowns keep going below zero, which is harmless because they are only tested with &lt;=
	/// 0.
	/// </summary>
	protected override void UpdateCooldowns()
	{
		m_LaserCooldown -= Time.deltaTime;
		m_FireCycloneCooldown -= Time.deltaTime;
		
		base.UpdateCooldowns();
	}

	#region LASER
	private void OnEnterLaser()
	{
		mAnimator.SetTrigger("Laser");

		AudioManager.Instance.PlaySound("LaserChargingSFX", transform, 1f, 0, 0);

		// The charge effect is parented to the enemy so that it follows the body during the
		// charge.
		m_LaserChargeFX = FXManager.Instance.PlayFX(m_Data.m_EyeBeamChargeFX, m_Ref.m_EyeTransform.position, Vector3.zero, 1.5f, "CombatSpecific");
		m_LaserChargeFX.transform.parent = this.transform;
	}

	private void OnUpdateLaser()
	{
		// Keeps facing the target while the charge animation plays, so the aim at launch is
		// current.
		LookAtTarget();
	}

	/// <summary>
	/// Called from the laser animation, not from the state machine. Without a target it only goes
	/// back to idle, because the aim direction is read from m_Target.
	/// </summary>
	private void OnLaserLaunched()
	{
		// Going back to idle also runs OnExitLaser, so the cooldown restarts even though nothing
		// was fired.
		if (m_Target == null)
		{
			ChangeState(CHARACTER_STATE.IDLE);
			return;
		}

		m_EyeExplosionFX = FXManager.Instance.PlayFX(m_Data.m_EyeBeamEyeFX, m_Ref.m_EyeTransform.position, Vector3.forward);
		m_EyeExplosionFX.transform.Rotate(90, m_Ref.m_EyeTransform.rotation.eulerAngles.y + 90, 90);

		m_LaserFX = FXManager.Instance.PlayFX(m_Data.m_FireProjectileFX, m_Ref.m_EyeTransform.position, Vector3.zero, 0, "CombatSpecific");
		// The aim is fixed at launch, from the eye to the target's position at that moment, and
		// the fireball flies straight along it.
		Vector3 direction = (m_Target.transform.position - m_Ref.m_EyeTransform.position).normalized;
		StormEyeFireball firebaall = m_LaserFX.GetComponent<StormEyeFireball>();
		firebaall.Init(m_LaserDamage, m_Data.m_LaserRadius, this, m_Data.m_EyeBeamExplodeFX, m_Data);
		firebaall.Shoot(direction, m_Data.m_LaserSpeed);

		// Leaving the state here triggers OnExitLaser, which restarts the laser cooldown.
		ChangeState(CHARACTER_STATE.IDLE);
		AudioManager.Instance.PlaySound("LaserShotSFX", transform, 1f, 0, 0);
	}

	private void OnExitLaser()
	{
		m_LaserCooldown = m_Data.m_LaserCooldown;
	}
	#endregion

	#region CYCLONE
	private void OnEnterFireCyclone()
	{
		// Entering only starts the wind-up and the invincibility. The damaging cyclone is spawned
		// later by the OnCycloneStarted animation event.
		mAnimator.SetBool("FireCyclone", true);
		
		// The effect gets a fresh StatusEffectData naming its class. OnExitFireCyclone ends it
		// again.
		m_Effect = AddStatusEffect<InvincibilityEffect>(EPowerColor.NONE);
		if(m_Effect != null)
		{
			StatusEffectData data = new StatusEffectData();
			data.m_StatusClass = typeof(InvincibilityEffect);
			m_Effect.Init(data);
		}
	}

	private void OnUpdateFireCyclone()
	{
		if (m_Target != null)
		{
			LookAtTarget();
			// Chases the target for the whole cyclone state; without a target the enemy stands
			// still.
			MoveTowards(m_Target.transform.position);
		}
	}

	/// <summary>
	/// If the state was already left before this event, only the wind-up animation is cancelled,
	/// and no effect, damage or timer is created.
	/// </summary>
	private void OnCycloneStarted()
	{
		if (mStateMachine.CurrentState != (int)STORMEYE_STATE.FIRE_CYCLONE)
		{
			mAnimator.SetBool("FireCyclone", false);
		}
		else
		{
			mAnimator.SetBool("FireCycloneLoop", true);
			AudioManager.Instance.PlaySound("CycloneLoopSFX", transform, 1f, 0, 0);

			m_CycloneFX = FXManager.Instance.PlayFX(m_Data.m_FireCycloneFX, transform.position, Vector3.zero, 0, "CombatSpecific");

			m_CycloneFX.transform.parent = this.transform;

			StormEyeCyclone cyclone = m_CycloneFX.GetComponent<StormEyeCyclone>();
			cyclone.Init(m_FireCycloneDamage, this, m_Data);

			// Set to MAX for the cyclone and put back to MEDIUM in OnExitFireCyclone.
			mHitStrenghtResistance = EHitStrength.MAX;

			// The same multiplier is subtracted when the FireCyclone coroutine ends, which cancels
			// this speed change.
			ChangeMoveSpeed(m_Data.m_CycloneMoveForceMultiplier);

			StartCoroutine(FireCyclone());
		}
	}

	/// <summary>
	/// Ends the cyclone after m_CycloneDuration (8 s by default). Returning to idle runs
	/// OnExitFireCyclone, which cleans up the effect and starts the 20 s default cooldown.
	/// </summary>
	private IEnumerator FireCyclone()
	{
		yield return new WaitForSeconds(m_Data.m_CycloneDuration);

		mAnimator.SetBool("FireCycloneLoop", false);
		mAnimator.SetBool("FireCyclone", false);
		ChangeMoveSpeed(-m_Data.m_CycloneMoveForceMultiplier);

		ChangeState(CHARACTER_STATE.IDLE);
	}

	private void OnExitFireCyclone()
	{
		// The effect is pooled only while still active, and the field is cleared so that it cannot
		// be pooled twice.
		if (m_CycloneFX != null && m_CycloneFX.gameObject.activeSelf)
		{
			m_CycloneFX.AddToPool();
			m_CycloneFX = null;
		}

		AudioManager.Instance.StopSound("CycloneLoopSFX", 0.5f);

		IsInvincible = false;
		mHitStrenghtResistance = EHitStrength.MEDIUM;
		m_FireCycloneCooldown = m_Data.m_CycloneCooldown;

		if (m_Effect != null)
		{
			m_Effect.EndEffect();
			m_Effect = null;
		}
	}
	#endregion

	protected override void CancelAttackForCutscene()
	{
		//do nothing, deal with cylone over time, not really an attack
	}

	/// <summary>
	/// Stays in the hurt state for just over one second of frames, then resets the timer for the
	/// next hurt and returns to idle.
	/// </summary>
	protected override void OnUpdateHurt()
	{
		m_HurtCooldown -= Time.deltaTime;
		if(m_HurtCooldown < 0)
		{
			m_HurtCooldown = HURT_COOLDOWN_MAX;
			ChangeState(CHARACTER_STATE.IDLE);
		}
	}
}
