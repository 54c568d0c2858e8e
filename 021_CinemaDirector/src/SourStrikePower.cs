/*
 * Gives the caster a damaging scent trail for the power's duration. UnleashPower plays sounds,
 * attaches aura and puff FX to the caster, and adds a SourStrikeTrailEffect to the caster. It then
 * fills a SourStrikeTrailEffectData with the collider and FX references, drop spacing, hit rate
 * and a HitData, and initializes the effect. ManagePowerDone ends the DamageOverTimeEffect on each
 * alive enemy, ends the trail only on cancel, and fades out the footstep sound.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class SourStrikePower : Power
{
    private SourStrikeData m_TypedPowerData;
    private PlayingFX m_AuraFX;
    private PlayingFX m_PuffFX;
    private SourStrikeTrailEffect m_TrailEffect;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SourStrikeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Play FX and SFX

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("HitGround_SFX", mCaster.transform);

        // Both FX last the power duration and are parented to the caster so they move with it.
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, GetDuration(), -1);
        m_AuraFX.SetParent(mCaster.transform);

        m_PuffFX = PlayPowerFX(m_TypedPowerData.m_PuffFX, mCaster.transform.position, Vector3.zero, GetDuration(), -1);
        m_PuffFX.SetParent(mCaster.transform);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Footstep_SFX", mCaster.transform);

        // AddStatusEffect may return null, in which case no trail data is built and the trail is
        // never initialized.
        m_TrailEffect = mCaster.AddStatusEffect<SourStrikeTrailEffect>(mPowerData.PowerColor, true);
        if (m_TrailEffect != null)
        {
            // The drop settings here become the base TrailEffect fields in
            // SourStrikeTrailEffect.Init.
            SourStrikeTrailEffectData lData = new SourStrikeTrailEffectData
            {
                m_Duration = GetDuration(),
                m_StatusClass = typeof(SourStrikeTrailEffect),
                m_Caster = mCaster,
                m_ColliderRData = m_TypedPowerData.m_ToxicPerfumeCollider,
                m_TrailRData = null,
                m_TrailSingleFX = m_TypedPowerData.m_ToxicPerfumeFX,
                m_HitLayer = LayerMaskConstants.ENEMY,
                m_HitFrequency = m_TypedPowerData.m_ToxicPerfumeHitFrequency,
                m_MinDistBetweenDrops = m_TypedPowerData.m_MinDistBetweenTrailCollider,
                m_DropFrequency = m_TypedPowerData.m_ColliderDropFrequency,
                m_OnlyUseDistanceForColliderDrop = m_TypedPowerData.m_UseOnlyDistanceForColliderDrop,
                m_SmokeFadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules,
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement,
                m_HitDamage = new HitData(m_TypedPowerData.m_BaseDamage, mCaster, mPowerData.m_PowerElement)
                {
                    AttackPowerPercent = m_TypedPowerData.m_Damage,
                    PowerColor = mPowerData.PowerColor
                }
            };

            m_TrailEffect.Init(lData);
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        List<CharacterController> lEnemies = CombatEnemyUtil.GetAliveEnemyList();
        CharacterController lCharacter;
        for (int i = 0; i < lEnemies.Count; i++)
        {
            lCharacter = lEnemies[i];

            // GetComponent returns the first DamageOverTimeEffect on the enemy, whatever its
            // caster.
            DamageOverTimeEffect lEffect = lCharacter.GetComponent<DamageOverTimeEffect>();
            if (lEffect != null)
            {
                lEffect.EndEffect();
            }
        }

        // On a normal end, the trail is left to run out on its own duration.
        if (aIsPowerCanceled && m_TrailEffect != null)
        {
            m_TrailEffect.EndEffect();
            m_TrailEffect = null;
        }

		// The footstep sound fades out over 2 seconds.
		MonoSingleton<AudioManager>.Instance.StopSound("Footstep_SFX", 2f);
    }
}
