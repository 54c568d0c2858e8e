/*
 * Runs a knight power in three stages: a crack effect and a per-knight wait, then a dig that sinks
 * the knight's visual underground while it spins, slowed and invincible, and finally a jump back
 * up that hits enemies around it. Cast hands UnleashPower to the caster, UnleashPower starts
 * PrepareToDig, and PrepareToDig starts DiggingCoroutine. The dig ends through JumpOut, which is
 * triggered by the caster's next attack, by FixedUpdate when the attached jump-out collider
 * reports a hit, or by ManagePowerDone when the power ends without being canceled. The fields keep
 * the spawned effects, status effects and saved attack radius so ManagePowerDone can undo them.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DepthChargePower : Power 
{
	/// <summary>
	/// Seconds into JumpOutCoroutine after which the single area hit lands, on the first frame
	/// whose accumulated time passes this value.
	/// </summary>
	private const float JUMP_DAMAGE_DELAY = 0.7f;
	/// <summary>
	/// Distance in front of the visual where the first crack effect spawns.
	/// </summary>
	private const float ACTIVATE_OFFSET = 1.7f;
	/// <summary>
	/// Units the visual sinks below its starting local position over the full dig.
	/// </summary>
	private const float DIGGING_DEPTH = 8f;
	/// <summary>
	/// Fallback wait used by GetWaitAnimDelay for a knight type with no case of its own.
	/// </summary>
	private const float WAIT_ANIM_DELAY = 0.8f;
	/// <summary>
	/// Key passed to GetCrowdControlled and later to ReleaseCrowdControl, so both calls must use
	/// the same string.
	/// </summary>
	private const string DIGGING_BEHAVIOR = "DiggingBehavior";
	private const string JUMPING_BEHAVIOR = "JumpingBehavior";
	/// <summary>
	/// Coroutines are started by name, so these strings must match the method names exactly.
	/// </summary>
	private const string PREPARE_TO_DIG_COROUTINE = "PrepareToDig";
	private const string DIGGING_COROUTINE = "DiggingCoroutine";
	
	/// <summary>
	/// Set in Cast, and every later step reads it, so Cast must run first; it is null if
	/// SpecificData is not a DepthChargeData.
	/// </summary>
	private DepthChargeData mTypedPowerData;
	
	private PlayingFX m_DeptHoleFX;
	private PlayingFX m_WeaponImpactFloorFX;
	private ChangeMoveSpeedEffect m_SlowEffect;
	private InvincibilityEffect m_InvincibilityEffect;
	/// <summary>
	/// Stops FixedUpdate and ManagePowerDone from calling JumpOut a second time; PrepareToDig
	/// resets it to false.
	/// </summary>
	private bool m_HasJumpedOut;
	private float m_InitialAttackRange;
	/// <summary>
	/// True only between saving and restoring the radius, so ManagePowerDone never writes back a
	/// value that was never read.
	/// </summary>
	private bool m_HasSavedAttackRange;
	
	private Rigidbody m_KnightRigidbody;
	private Collider m_KnightCollider;
	
	/// <summary>
	/// Cleared once a collision is handled or the power ends, which stops FixedUpdate from checking
	/// it again.
	/// </summary>
	private DepthChargeCollider m_DepthChargeCollider;
	
	private AudioObject m_LoopSFX;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as DepthChargeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower ();
		StartCoroutine(PREPARE_TO_DIG_COROUTINE);
	}
	
	void FixedUpdate()
	{
		if(m_DepthChargeCollider && m_DepthChargeCollider.IsColliding && !m_HasJumpedOut)
		{
			// Pushes the caster backward along its facing by m_JumpOutBack, e.g. facing (0,0,1)
			// with a value of 2 moves it 2 units toward -z, before the jump starts.
			mCaster.transform.position += (mCaster.transform.forward * mTypedPowerData.m_JumpOutBack) * -1;
			JumpOut();
			// The collider is disabled and the reference dropped so this branch runs at most once.
			m_DepthChargeCollider.m_ColliderObj.enabled = false;
			m_DepthChargeCollider = null;
		}
	}

	public IEnumerator PrepareToDig()
	{
		// The sound name is built from the knight type, so each knight needs a matching clip.
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mCaster.GetKnightType().ToString() + "_Attack_SFX", mCaster.transform.position, 0f, 500f);
		PlayPowerFX(mTypedPowerData.m_InitialCrackFX, transform.position + mCaster.VisualTransform.forward * ACTIVATE_OFFSET, Quaternion.identity.eulerAngles, 2f);
		yield return new WaitForSeconds(GetWaitAnimDelay());
		m_DeptHoleFX = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Quaternion.identity.eulerAngles, 0);
		// Parenting makes the hole follow the caster; DiggingCoroutine later moves the caster to
		// this effect's position.
		m_DeptHoleFX.transform.parent = mCaster.transform;
		m_WeaponImpactFloorFX = PlayPowerFX(mTypedPowerData.m_WeaponFloorImpactFX, mCaster.transform.position, Quaternion.identity.eulerAngles, 0);
		m_WeaponImpactFloorFX.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_WeaponFloorImpactColor);
		m_WeaponImpactFloorFX.transform.parent = mCaster.transform;
		m_HasJumpedOut = false;
		// Saves the attack sphere radius and shrinks it to 1.5 while the power runs;
		// ManagePowerDone restores it.
		m_InitialAttackRange = mCaster.KnightVisualRef.m_CanAttackSphere.radius;
		mCaster.KnightVisualRef.m_CanAttackSphere.radius = 1.5f;
		m_HasSavedAttackRange = true;
		StartCoroutine(DIGGING_COROUTINE);
	}

	private float GetWaitAnimDelay()
	{
		switch(mCaster.GetKnightType())
		{
		
		case EKnightType.Aaron: 
			return mTypedPowerData.m_ArronWaitDelay;
				
		case EKnightType.Axl: 
			return mTypedPowerData.m_AxlWaitDelay;
				
		case EKnightType.Clay: 
			return mTypedPowerData.m_ClayWaitDelay;
				
		case EKnightType.Lance: 
			return mTypedPowerData.m_LanceWaitDelay;
				
		case EKnightType.Macy: 
			return mTypedPowerData.m_MacyWaitDelay;
		
		default: 
			return WAIT_ANIM_DELAY;
		}
	}

	private IEnumerator DiggingCoroutine()
	{
		// Input is off while the effects and colliders are set up, and is turned back on once the
		// jump-out collider is ready.
		mCaster.IsListeningInput = false;
		mCaster.IsInvincible = true;
		// Captured so the lerp below runs from here to DIGGING_DEPTH units lower.
		Vector3 initialPos = mCaster.VisualTransform.localPosition;
		
		// Either status effect can come back null, in which case it gets no data and
		// StopSlowAndInvincibility skips it.
		m_SlowEffect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor);
		if(m_SlowEffect != null)
		{
			ChangeMoveSpeedEffectData slowData = new ChangeMoveSpeedEffectData();
			slowData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
			slowData.SpeedMultiplier = mTypedPowerData.m_SpeedMultiplier;
			slowData.m_PowerColor = mPowerData.PowerColor;
			slowData.m_PowerElement = mPowerData.m_PowerElement;
			m_SlowEffect.Init(slowData);
		}
		
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_LoopSFX, 1f, 0f);
		m_InvincibilityEffect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor);
		if(m_InvincibilityEffect != null)
		{
			StatusEffectData powerEffectData = new StatusEffectData();
			powerEffectData.m_StatusClass = typeof(InvincibilityEffect);
			powerEffectData.m_PowerColor = mPowerData.PowerColor;
			powerEffectData.m_PowerElement = mPowerData.m_PowerElement;
			m_InvincibilityEffect.Init(powerEffectData);
		}
		
		// Holds the animation still for the whole dig until ReleaseCrowdControl with the same key.
		mCaster.GetCrowdControlled(new CrowdControlledInfo(DIGGING_BEHAVIOR, typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED,
			mPowerData.PowerColor, new object[]{-1f, EFX.NONE}));
		mCaster.RemoveIcon(EFX.IMMUNE_ICON);
		float timer = 0f;
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_EnterGroundSFX);
		
		InitKnightCollider();
		// Gravity and the master collider stay off while underground; JumpOut turns them back on.
		EnableKnightColliders(false);
		
		// The collider effect lives as long as the power has time left, so it cannot outlast the
		// power.
		m_DepthChargeCollider = PlayPowerFX(mTypedPowerData.m_JumpOutCollider, mCaster.transform.position,
		new Vector3(0,0,0), MonoSingleton<PowerActivationManager>.Instance.RemainingTime, -1).gameObject.GetComponent<DepthChargeCollider>();
		m_DepthChargeCollider.transform.SetParent(mCaster.transform, true);
		m_DepthChargeCollider.transform.localPosition = new Vector3(0,0,0);
		m_DepthChargeCollider.InitCollider();
		mCaster.IsListeningInput = true;
		// With a 2 s duration, at 1 s the visual is 4 units down; each frame the caster turns
		// m_SpinningSpeed full turns per second.
		while(timer < mTypedPowerData.m_DiggingDuration)
		{	
			timer += Time.deltaTime;
			mCaster.VisualTransform.localPosition = Vector3.Lerp(initialPos, initialPos - Vector3.up * DIGGING_DEPTH, timer / mTypedPowerData.m_DiggingDuration);
			mCaster.transform.Rotate(Vector3.up, 360f * Time.deltaTime * mTypedPowerData.m_SpinningSpeed);
			yield return null;
		}
		mCaster.VisualTransform.rotation = Quaternion.identity;
		mCaster.ReleaseCrowdControl(DIGGING_BEHAVIOR);
		
		// Moves the caster to where the hole effect sits, then zeroes the effect's offset so it
		// stays centred under the caster.
		mCaster.transform.position = m_DeptHoleFX.transform.position;
		m_DeptHoleFX.transform.localPosition = Vector3.zero;
		
		// From here on, the caster's next attack triggers the jump; JumpOut and ManagePowerDone
		// both unsubscribe.
		mCaster.OnAttack += JumpOut;
	}

	private void InitKnightCollider()
	{
		m_KnightRigidbody = mCaster.MasterRigidBody;
		m_KnightCollider = mCaster.MasterCollider;
	}

	private void EnableKnightColliders(bool aEnable)
	{
		if(m_KnightRigidbody != null)
		{
			m_KnightRigidbody.useGravity = aEnable;
		}
		if(m_KnightCollider != null)
		{
			m_KnightCollider.enabled = aEnable;
		}
	}

	/// <summary>
	/// Stops this component's coroutines, including a dig still in progress, and then runs the jump
	/// on the shared CoroutineManager, so it keeps going even when this component stops its own
	/// coroutines.
	/// </summary>
	private void JumpOut()
	{
		StopAllCoroutines();
		if(mCaster != null)
		{
			mCaster.OnAttack -= JumpOut;
			mCaster.IsInvincible = false;
		}
		m_HasJumpedOut = true;
		PlayPowerFX(mTypedPowerData.m_InitialCrackFX, transform.position, Vector3.zero, 2f);
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(JumpOutCoroutine());
		EnableKnightColliders(true);
	}

	private IEnumerator JumpOutCoroutine()
	{
		mCaster.VisualTransform.rotation = Quaternion.identity;
		Vector3 initialPos = mCaster.VisualTransform.localPosition;
		// Waits one frame before the hole fades and the slow and invincibility end.
		yield return null;
		m_DeptHoleFX.FadeAndAddToPool(2f);
		StopSlowAndInvincibility();
		mCaster.GetCrowdControlled(new CrowdControlledInfo(JUMPING_BEHAVIOR, null, ECrowdControlPriority.MAX, mPowerData.PowerColor));
		// Clears any queued attack trigger so the triggering attack does not play again after
		// DragonStrike.
		mCaster.GetAnimator().ResetTrigger("Attack");
		mCaster.GetAnimator().Play("DragonStrike");
		float timer = 0f;
		bool damageApplied = false;
		MonoSingleton<GameAudioManager>.Instance.StopSound(mTypedPowerData.m_LoopSFX);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitSFX, mCaster.transform.position, 0f, 500f);
		while(timer < mTypedPowerData.m_JumpingDuration)
		{
			timer += Time.deltaTime;
			if(!damageApplied && timer > JUMP_DAMAGE_DELAY)
			{
				damageApplied = true;
				ApplyJumpDamages();
			}
			// Raises the visual from its sunken local position back to zero over
			// m_JumpingDuration.
			mCaster.VisualTransform.localPosition = Vector3.Lerp(initialPos, Vector3.zero, timer / mTypedPowerData.m_JumpingDuration);
			yield return null;
		}
		mCaster.ReleaseCrowdControl(JUMPING_BEHAVIOR);
		// Ends the power through the activation manager once the jump is done.
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	/// <summary>
	/// All targets in range share one HitData; the knockback points from the caster to each target,
	/// and a target at the exact same spot gets a zero direction.
	/// </summary>
	private void ApplyJumpDamages()
	{
		CharacterController[] jumpTargets = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, mTypedPowerData.m_JumpAttackRange).ToArray();
		HitData hitData = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
			{AttackPowerPercent = mTypedPowerData.m_PowerDamagePercent, PowerColor = mPowerData.PowerColor};
		for(int i = 0; i < jumpTargets.Length; ++i)
		{
			CharacterController target = jumpTargets[i];
			if(target != null && target.IsTargetable())
			{
				target.ReceiveHit(hitData);
				Vector3 knockDir = target.transform.position - mCaster.transform.position;
				target.KnockBack(knockDir.normalized, mTypedPowerData.m_KnockbackAmount);
			}
		}
	}

	/// <summary>
	/// Cleans up the effects, crowd control, input and attack radius; a canceled power snaps the
	/// visual back with no jump, while an uncanceled one that has not jumped yet gets its jump now.
	/// </summary>
	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		if(m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}
		StopAllCoroutines();
		if(m_DepthChargeCollider)
		{
			m_DepthChargeCollider.m_ColliderObj.enabled = false;
			m_DepthChargeCollider = null;
		}
		if(mCaster != null)
		{
			mCaster.ReleaseCrowdControl(DIGGING_BEHAVIOR);
			mCaster.ReleaseCrowdControl(JUMPING_BEHAVIOR);
		}
		StopSlowAndInvincibility();
		if(mCaster != null)
		{
			if(m_HasSavedAttackRange && mCaster.KnightVisualRef.m_CanAttackSphere != null)
			{
				mCaster.KnightVisualRef.m_CanAttackSphere.radius = m_InitialAttackRange;
				m_HasSavedAttackRange = false;
			}
			mCaster.IsListeningInput = true;
			mCaster.OnAttack -= JumpOut;
		}
		if(a_IsPowerCanceled && mCaster)
		{
			mCaster.VisualTransform.localPosition = Vector3.zero;
			mCaster.IsInvincible = false;
			EnableKnightColliders(true);
		}
		else if (!m_HasJumpedOut)
		{
			JumpOut();
		}
	}

	/// <summary>
	/// Each effect is ended and its field nulled, so calling this again does nothing.
	/// </summary>
	private void StopSlowAndInvincibility()
	{
		if(m_InvincibilityEffect != null)
		{
			m_InvincibilityEffect.EndEffect();
			m_InvincibilityEffect = null;
		}
		if(m_SlowEffect != null)
		{
			m_SlowEffect.EndEffect();
			m_SlowEffect = null;
		}
	}
}
