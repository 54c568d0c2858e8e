/*
 * Casts Sea Dragon. The caster's jump start plays the dragon FX, and the unleash adds a
 * SeaDragonTrailEffect status to the caster. That status is configured from this power's data to
 * drop trail colliders that hit enemies. ManagePowerDone ends that status.
 */
using BelmeZa;
using UnityEngine;

public class SeaDragonPower : Power
{
    private SeaDragonData m_TypedPowerData;
    private SeaDragonTrailEffect m_DragonTrailEffect = null;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SeaDragonData;
        // OnJumpStartCallback fires at the jump start; UnleashPower is called when the cast is
        // released.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, OnJumpStartCallback);
    }

    private void OnJumpStartCallback()
    {
        PlayPowerFX(m_TypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3.0f);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        PlayPowerFX(m_TypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3.0f);

        AudioManager.Instance.PlaySound("SeaDragon_Roar_SFX");

        // The collider and trail FX references come from the global SEA_DRAGON power data. The
        // other trail settings come from this cast's typed data.
        m_DragonTrailEffect = mCaster.AddStatusEffect<SeaDragonTrailEffect>(mPowerData.PowerColor, true);
        SeaDragonData l_Data = PowerUtil.GetPowerData(EPower.SEA_DRAGON).SpecificData as SeaDragonData;

        // If the caster did not accept the status, it is left unconfigured and ManagePowerDone has
        // nothing to end.
        if (m_DragonTrailEffect != null)
        {
            SeaDragonTrailEffectData l_EffectData = new SeaDragonTrailEffectData();
            // The trail lasts as long as the power.
            l_EffectData.m_Duration = GetDuration();
            l_EffectData.m_StatusClass = typeof(SeaDragonTrailEffect);
            l_EffectData.m_ColliderRData = l_Data.m_ColliderFX;
            l_EffectData.m_TrailRData = l_Data.m_TrailFX;
            // Trail colliders hit only the enemy layer.
            l_EffectData.m_HitLayer = LayerMaskConstants.ENEMY;
            l_EffectData.m_Caster = mCaster;
            l_EffectData.m_MinDistBetweenDrops = m_TypedPowerData.m_MinDistBetweenTrailCollider;
            l_EffectData.m_DropFrequency = m_TypedPowerData.m_ColliderDropFrequency;
            l_EffectData.m_OnlyUseDistanceForColliderDrop = m_TypedPowerData.m_UseOnlyDistanceForColliderDrop;
            l_EffectData.m_TrailFXFadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules;
            l_EffectData.m_PowerColor = mPowerData.PowerColor;
            l_EffectData.m_PowerElement = mPowerData.m_PowerElement;

            m_DragonTrailEffect.Init(l_EffectData);
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        // Clears the reference so a second call does nothing.
        if (m_DragonTrailEffect != null)
        {
            m_DragonTrailEffect.EndEffect();
            m_DragonTrailEffect = null;
        }
    }
}
