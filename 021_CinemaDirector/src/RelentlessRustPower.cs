/*
 * A rust aura: after a short delay it places a zone that applies a slowing, damage-raising status
 * to the opposing side. Cast routes through the knight's cast callback, or through
 * PowerActivationManager when an enemy casts. UnleashPower plays the sounds and aura, attaches a
 * weapon glow for a knight caster, and builds the status data that WaitAndPlayZone later hands to
 * the zone. ManagePowerDone disables the zone, plays the effect's exit animation and stops the
 * looping sound.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class RelentlessRustPower : Power
{
	private const string APPEAR_SFX = "RelentlessRust_Appear";
	private const string LOOP_SFX = "RelentlessRust_Loop";
	private const string HIT_SFX = "RelentlessRust_Hit";
	private const float UPDATE_DELAY = 0.5f;

	private RelentlessRustData m_PowerData;
    private CharacterController m_PowerCaster;
    private RustEffectData m_RustData;
	private AudioObject m_LoopSFX;
	private Vector3 m_AuraPos;
	private Animator m_Animator;
	private EffectZone m_EffectZone;

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as RelentlessRustData;
		// A knight caster goes through CastPower with UnleashPower as its callback. Otherwise the
		// enemy caster becomes the status owner and the power is activated for its duration.
		if(mCaster != null)
        {
            m_PowerCaster = mCaster;
			mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
			MonoSingleton<PowerActivationManager>.Instance.ActivatePower(m_PowerData.GenericData.PowerID, GetDuration());
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX, 1.0f, 0.0f);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1.0f, 0.0f);
		m_AuraPos = GetRandomPositionAroundCenter(0.0f, 0.0f, null, 0.2f);

		PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_AuraColors);

		if (mCaster != null)
		{
			// Only the first hit plays the hit sound, because OnHit unsubscribes itself.
			mCaster.OnHitEnemy += OnHit;

			Transform weaponBone = mCaster.GetWeaponBone();
			// The glow outlives the power by the particle fade time. It is reparented to the
			// weapon bone while keeping its world position, then its local rotation is reset so it
			// lines up with the bone.
			PlayingFX weaponGlow = PlayPowerFX(GetWeaponGlow(), weaponBone.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());

			weaponGlow.transform.SetParent(weaponBone, true);

			weaponGlow.SetFxColor(m_PowerData.m_WeaponColors);
			weaponGlow.transform.localRotation = Quaternion.identity;
		}

		CreateRustData();
		StartCoroutine("WaitAndPlayZone");
	}

	private void OnHit(GameObject aOther, HitData aHitData)
	{
		mCaster.OnHitEnemy -= OnHit;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, aOther.transform.position, 0.0f, 500.0f);
	}

	private void CreateRustData()
    {
        m_RustData = new RustEffectData();
        m_RustData.m_Caster = m_PowerCaster;
        // The damage-received modifier is adjusted for the power colour. The slow percentage is
        // used as set in the data.
        m_RustData.m_DmgReceivedModifier = PowerUtil.GetEffect(m_PowerData.m_DmgReceivedModifier, mPowerData.PowerColor);
        m_RustData.m_SlowPercentage = m_PowerData.m_SlowPercentage;
        m_RustData.m_StatusEffectFX = m_PowerData.m_RustMat;
        m_RustData.m_SlowFX = m_PowerData.m_SlowFX;
        m_RustData.m_PoolName = "Power";
        m_RustData.m_PowerElement = mPowerData.m_PowerElement;
        m_RustData.m_PowerColor = mPowerData.PowerColor;
        m_RustData.m_FadeTime = m_PowerData.m_WaitingTimeFadeParticules;
        m_RustData.m_StatusClass = typeof(RustEffect);
    }

	/// <summary>
	/// Waits one second, then spawns the activation effect and the zone at the aura position. The
	/// zone's sampler is limited to the opposing layer and the rust status is given to it.
	/// </summary>
	private IEnumerator WaitAndPlayZone()
    {
        // The fx must be AFTER the vfx of the Relentless.

        yield return new WaitForSeconds(1.0f);
        m_Animator = PlayPowerFX(m_PowerData.m_ActivateFX, m_AuraPos, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration()).GetComponentInChildren<Animator>();
        m_EffectZone = PlayZoneFX(m_PowerData.m_ZoneFX, m_PowerData.m_AuraColors, m_AuraPos).GetComponent<EffectZone>();
        // A single-bit layer mask: enemies when a knight casts, knights otherwise.
        m_EffectZone.m_CollisionSampler.m_LayerMask = 1 << (IsCasterKnight ? LayerConstants.ENEMY : LayerConstants.KNIGHT);
        m_EffectZone.enabled = true;
        m_EffectZone.AddStatus(m_RustData);
    }

	/// <summary>
	/// Maps each knight type to its slot in m_WeaponGlow: Aaron 0, Axl 1, Clay 2, Lance 3, Macy 4.
	/// Any other type gets null.
	/// </summary>
	private RData GetWeaponGlow()
	{
		RData WeaponGlow = null;
		switch(mCaster.GetKnightType())
		{
			case EKnightType.Axl:
				WeaponGlow = m_PowerData.m_WeaponGlow[1];
				break;
			case EKnightType.Clay:
				WeaponGlow = m_PowerData.m_WeaponGlow[2];
				break;
			case EKnightType.Aaron:
				WeaponGlow = m_PowerData.m_WeaponGlow[0];
				break;
			case EKnightType.Lance:
				WeaponGlow = m_PowerData.m_WeaponGlow[3];
				break;
			case EKnightType.Macy:
				WeaponGlow = m_PowerData.m_WeaponGlow[4];
				break;
		}
		return WeaponGlow;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops WaitAndPlayZone, so a power that ends within the first second never creates the
		// zone.
		StopAllCoroutines();

		if (m_EffectZone != null)
        {
            m_EffectZone.enabled = false;
        }

		if (m_Animator != null)
		{
			m_Animator.SetTrigger("Out");
		}

		if (mCaster != null)
		{
			mCaster.OnHitEnemy -= OnHit;
		}

		if (m_LoopSFX != null)
		{
			// A canceled power cuts the loop sound at once; otherwise it fades out over one
			// second.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
		}
	}
}
