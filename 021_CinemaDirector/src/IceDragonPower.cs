/*
 * Casts the ice dragon power. Cast stores the typed settings and hands UnleashPower and a
 * jump-start callback to the caster, which calls them later. UnleashPower plays effects and
 * attaches an IceDragonTrailEffect to the caster. It fills that effect's data from both this
 * cast's settings and the registered ICE_DRAGON settings. The trail then runs on its own, and the
 * power only ends it when the cast is canceled.
 */
using BelmeZa;
using UnityEngine;

public class IceDragonPower : Power
{
    IceDragonData m_TypedPowerData;
    IceDragonTrailEffect m_DragonTrailEffect;
    #region Public Functions

    public IceDragonPower() : base() { }


    public override void Cast()
    {
        // m_TypedPowerData is set only here, so both callbacks rely on Cast having run first;
        // SpecificData of another type leaves it null.
        m_TypedPowerData = mPowerData.SpecificData as IceDragonData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, OnJumpStartCallback);
    }

    void OnJumpStartCallback()
    {
        PlayPowerFX(m_TypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();
        PlayPowerFX(m_TypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3);
        MonoSingleton<AudioManager>.Instance.PlaySound("IceDragon_Roar_SFX");

        // The null check below skips all trail setup when no effect is returned, so no trail
        // starts.
        m_DragonTrailEffect = mCaster.AddStatusEffect<IceDragonTrailEffect>(mPowerData.PowerColor);

        if (m_DragonTrailEffect != null)
        {
            // Collider, trail and modifier assets and the damage values come from the registered
            // ICE_DRAGON data, while drop spacing, fade and lifetime values come from this cast's
            // m_TypedPowerData.
            IceDragonData data = PowerUtil.GetPowerData(EPower.ICE_DRAGON).SpecificData as IceDragonData;

            IceDragonTrailEffectData trailData = new IceDragonTrailEffectData();
            trailData.m_Duration = GetDuration();
            trailData.m_StatusClass = typeof(IceDragonTrailEffect);
            trailData.m_Caster = mCaster;

            trailData.m_ColliderRData = data.m_ColliderFX;
            trailData.m_TrailRData = data.m_TrailFX;
            trailData.m_TrailSingleFX = data.m_TrailFX_Single;

            trailData.m_HitLayer = LayerMaskConstants.ENEMY;
            trailData.m_PowerColor = mPowerData.PowerColor;
            trailData.m_PowerElement = mPowerData.m_PowerElement;

            trailData.m_MinDistBetweenDrops = m_TypedPowerData.m_MinDistBetweenTrailCollider;
            trailData.m_DropFrequency = m_TypedPowerData.m_ColliderDropFrequency;
            trailData.m_OnlyUseDistanceForColliderDrop = m_TypedPowerData.m_UseOnlyDistanceForColliderDrop;

            trailData.m_TrailFXFadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules;

            trailData.m_TimeBeforeEndOfFXToSpawnSpike = m_TypedPowerData.m_TimeBeforeEndOfFXToSpawnSpike;
            trailData.m_MaxTrailSegmentLifetime = m_TypedPowerData.m_MaxTrailSegmentLifetime; //max trail segment lifetime


            trailData.m_SpeedModifier = data.m_SpeedModifier;
            trailData.m_AttackModifier = data.m_AttackModifier;



            trailData.m_SpikeRiseDamage = new HitData(data.m_SpikeRiseFlatBaseDamage, mCaster, data.GenericData.m_PowerElement);
            trailData.m_SpikeRiseDamage.AttackPowerPercent = data.m_SpikeRiseAttackPowerPercent;
            trailData.m_SpikeRiseDamage.PowerColor = mPowerData.PowerColor;

            trailData.m_SpikeShatterDamage = new HitData(data.m_SpikeShatterFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
            trailData.m_SpikeShatterDamage.AttackPowerPercent = data.m_SpikeShatterAttackPowerPercent;
            trailData.m_SpikeShatterDamage.PowerColor = mPowerData.PowerColor;


            m_DragonTrailEffect.Init(trailData);
        }
    }


    /// <summary>
    /// Only a canceled cast ends the trail early and forgets it; on normal completion the trail
    /// effect is left running.
    /// </summary>
    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        if (aIsPowerCanceled)
        {
            if (m_DragonTrailEffect != null)
            {
                m_DragonTrailEffect.EndEffect();
                m_DragonTrailEffect = null;
            }
        }

    }
    #endregion
}
