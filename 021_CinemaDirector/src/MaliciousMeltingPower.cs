/*
 * Creates a lava trap that burns and slows whatever its collision sampler detects. Cast picks the
 * caster: a player caster gets full damage and triggers UnleashPower through CastPower, while an
 * enemy caster gets m_BossDmgRatio. UnleashPower builds a burn status and a slow status, adds both
 * to the trap's EffectZone, and plays trap, face and geyser FX at one point. It then starts
 * FadeOut, which fires the exit animations when the duration elapses. ManagePowerDone only fades
 * the looping sound.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaliciousMeltingPower : Power
{
	/// <summary>
	/// Scales only the attack-power percent, not the flat base damage. For example, m_AP 200 with a
	/// boss ratio of 0.5 gives 100.
	/// </summary>
	private float m_DmgRatio;

	private MaliciousMeltingData m_TypedPowerData;
	private CharacterController m_PowerCaster;

	private EffectZone m_EffectZone;
	private CollisionSampler m_CollisionSampler;
	private Animator m_Animator;
	private Animator m_AnimatorFace;

	private AudioObject m_LoopSFX;

	private const string OUT_FACE_TRIGGER = "Out";
	private const string OUT_TRAP_TRIGGER = "Out2";

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as MaliciousMeltingData;

		if (mCaster != null)
		{
			m_PowerCaster = mCaster;
			m_DmgRatio = 1.0f; // full damage for player
			mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
		}
		else
		{
			// This branch does not call CastPower, so nothing here starts UnleashPower.
			m_PowerCaster = mEnemyCaster;
			m_DmgRatio = m_TypedPowerData.m_BossDmgRatio; // less damage for boss
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		// var
		HitData firstHitData = new HitData(
			m_TypedPowerData.m_FlatBaseDamage,
			m_PowerCaster,
			mPowerData.m_PowerElement)
		{
			AttackPowerPercent = m_TypedPowerData.m_AP * m_DmgRatio,
			PowerColor = mPowerData.PowerColor
		};

		// The burn's ticks carry firstHitData, which already includes the damage ratio.
		BurnStatusData mBurnData = new BurnStatusData()
		{
			HitFrequency = m_TypedPowerData.m_DamageFrequence,
			m_AudioName = m_TypedPowerData.m_HitSFX,
			m_Caster = m_PowerCaster,
			m_Duration = GetDuration(),
			m_StatusClass = typeof(BurnEffect),
			m_PowerElement = mPowerData.m_PowerElement,
			m_PowerColor = mPowerData.PowerColor,
			m_Color = Color.green,
			m_HitData = firstHitData,
			PoolName = "CombatGeneric"
		};


		ChangeGlobalSpeedEffectData changeSpeedData = new ChangeGlobalSpeedEffectData()
		{
			m_Caster = m_PowerCaster,
			m_Duration = GetDuration(),
			m_SpeedMultiplier = GetEffect(m_TypedPowerData.m_SlowRatio),
			m_PowerColor = mPowerData.PowerColor,
			m_PoolName = "Power",
			m_StatusClass = typeof(ChangeGlobalSpeedEffect)
		};

		// ForbiddenAura
		if (mCaster != null) // player only
		{

			// The fade starts m_WaitingTimeFadeParticules before the end, so the aura is gone at
			// GetDuration. Parenting it to the caster makes it follow them.
			PlayingFX auraFx = PlayPowerFX(m_TypedPowerData.m_ForbiddenAuraFX, m_PowerCaster.Position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules, false);
			Renderer auraRenderer = auraFx.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Renderer>();

			auraRenderer.material.mainTexture = PowerUtil.GetPowerShieldTexture(m_TypedPowerData.GenericData.PowerID);
			auraFx.transform.SetParent(m_PowerCaster.transform);
		}

		// The player version spawns near the closest enemy; the enemy version spawns at the enemy
		// caster.
		Vector3 powerCasterPos = (mCaster != null) ? GetSpawnPositionForClosestEnemy(3.0f, 0.0f) : mEnemyCaster.Position;

		// Malicious Melting
		PlayingFX MaliciousMeltingLavaTrap = PlayPowerFX(m_TypedPowerData.m_LavaTrapFX, powerCasterPos, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		// All three FX begin fading at GetDuration, the moment FadeOut fires the exit triggers,
		// and live for the fade time beyond it.
		PlayingFX maliciousMeltingFace = PlayPowerFX(m_TypedPowerData.m_FaceFX, powerCasterPos, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		PlayingFX maliciousMeltingGeyser = PlayPowerFX(m_TypedPowerData.m_GeyserFX, powerCasterPos, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);

		MaliciousMeltingLavaTrap.GetComponent<FXReference>().ChildFx.SetActive(true);
		maliciousMeltingFace.GetComponent<FXReference>().ChildFx.SetActive(true);
		maliciousMeltingGeyser.GetComponent<FXReference>().ChildFx.SetActive(true);

		m_CollisionSampler = MaliciousMeltingLavaTrap.GetComponent<CollisionSampler>();
		m_CollisionSampler.m_LayerMask = (int)((mCaster != null) ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT); // enemies for the player, player for the boss
		m_EffectZone = MaliciousMeltingLavaTrap.GetComponent<EffectZone>();

		m_EffectZone.AddStatus(mBurnData);
		// This is the same EffectZone as m_EffectZone, so both statuses apply from the trap.
		MaliciousMeltingLavaTrap.GetComponent<EffectZone>().AddStatus(changeSpeedData);

		m_Animator = MaliciousMeltingLavaTrap.GetComponent<FXReference>().ChildFx.GetComponent<Animator>();
		m_AnimatorFace = maliciousMeltingFace.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();

		// Clears any trigger left set on these animators so the exit animation does not play at
		// spawn.
		m_Animator.ResetTrigger(OUT_TRAP_TRIGGER);
		m_AnimatorFace.ResetTrigger(OUT_FACE_TRIGGER);

		StartCoroutine(FadeOut());

		// LoopSFX
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX);
		// The callback nulls the reference when the sound completes, so ManagePowerDone does not
		// fade a finished sound.
		if (m_LoopSFX != null)
			m_LoopSFX.SetPlayingCompleteCallback((a) => { m_LoopSFX = null; });

		// AppearSFX
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, MaliciousMeltingLavaTrap.transform.position, 0, 500);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_PuddleAppearSFX, MaliciousMeltingLavaTrap.transform.position, 0, 500);
	}

	private IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(GetDuration());

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_DissolveSFX, m_Animator.transform.position, 0, 500);

		// Resetting before setting drops any pending trigger, so each exit fires once.
		m_Animator.ResetTrigger(OUT_TRAP_TRIGGER);
		m_AnimatorFace.ResetTrigger(OUT_FACE_TRIGGER);

		m_Animator.SetTrigger(OUT_TRAP_TRIGGER);
		m_AnimatorFace.SetTrigger(OUT_FACE_TRIGGER);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if (m_LoopSFX != null)
			m_LoopSFX.FadeOut(2);
	}
}
