/*
 * Casts the storm dragon power. The caster plays the cast and calls back twice: at the jump start
 * for the dragon effect, and at unleash for the end effect, the roar, and a trail status effect
 * added to the caster. The trail's dropping time and its orb explosion period are both worked out
 * from the power duration and the StormDragonData values.
 */
using UnityEngine;
using BelmeZa;

public class StormDragonPower : Power
{
    private StormDragonData m_TypedPowerData;

    public override void Cast()
    {
        // The typed data is cached here because both callbacks read it later.
        m_TypedPowerData = mPowerData.SpecificData as StormDragonData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, OnJumpStartCallback);
    }

    void OnJumpStartCallback()
    {
        PlayPowerFX(m_TypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        PlayPowerFX(m_TypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero);

        AudioManager.Instance.PlaySound("StormDragon_Roar_SFX");

        // Init is only called when AddStatusEffect returns an effect. A null result means the
        // trail is not set up for this cast.
        StormDragonTrailEffect effect = mCaster.AddStatusEffect<StormDragonTrailEffect>(mPowerData.PowerColor);
        if (effect != null)
        {
            // Trail duration is the power duration minus the stun time and the minimum explosion
            // period. For example, 10 − 2 − 1 leaves 7 seconds of dropping, so the explosions and
            // stuns still fit inside the power.
            StormDragonTrailEffectData data = new StormDragonTrailEffectData()
            {
                m_Duration = GetDuration() - m_TypedPowerData.m_StunDuration - m_TypedPowerData.m_ExplosionPeriodDurationMinimum,
                m_StatusClass = typeof(StormDragonTrailEffect),
                m_Caster = mCaster,
                m_ColliderRData = m_TypedPowerData.m_ColliderFX,
                m_TrailRData = m_TypedPowerData.m_TrailFX,
                m_HitLayer = LayerMaskConstants.ENEMY,
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement,
                m_ElectrocuteDamage = new HitData(m_TypedPowerData.m_ElectrocuteFlatBaseDamage, mCaster, mPowerData.m_PowerElement)
                {
                    AttackPowerPercent = m_TypedPowerData.m_ElectrocuteAttackPowerPercent,
                    PowerColor = mPowerData.PowerColor
                },
                m_ExplodeDamage = new HitData(m_TypedPowerData.m_OrbExplosionFlatBaseDamage, mCaster, mPowerData.m_PowerElement)
                {
                    AttackPowerPercent = m_TypedPowerData.m_OrbExplosionAttackPowerPercent,
                    PowerColor = mPowerData.PowerColor
                }
            };
            // Computed after m_Duration is set because it depends on the trail duration.
            data.m_ExplosionPeriodDuration = CalculateExplosionPeriodDuration(data.m_Duration);

            effect.Init(data);
        }
    }

    /// <summary>
    /// Adds the remainder of the trail duration, after whole drop intervals, to the minimum period.
    /// For example, a 7 s trail with a 2 s drop delay gives 1 + (7 % 2) = 2 s. A zero delay makes
    /// the float remainder NaN.
    /// </summary>
    float CalculateExplosionPeriodDuration(float aTrailDuration)
    {
        float duration = m_TypedPowerData.m_ExplosionPeriodDurationMinimum;

        duration += aTrailDuration % m_TypedPowerData.m_DelayBetweenDrops;

        return duration;
    }

    /// <summary>
    /// Nothing is done when the power ends or is canceled, so the trail status effect keeps running
    /// on its own duration.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }
}
