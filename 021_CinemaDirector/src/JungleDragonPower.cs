/*
 * Casts the jungle dragon power and attaches a poison trail to the caster. CastPower runs
 * OnJumpStartCallback at jump start for the dragon FX and UnleashPower at the end of the
 * animation. UnleashPower adds a JungleDragonTrailEffect and fills its data. Poison and FX assets
 * come from the global JUNGLE_DRAGON entry, while drop settings come from this power's own typed
 * data. Only a canceled power tears down the trail and the roar here.
 */
using UnityEngine;
using BelmeZa;


public class JungleDragonPower : Power
{
    const string DRAGON_ROAR_SFX = "JungleDragon_Roar_SFX";
    JungleDragonData m_TypedPowerData;
    JungleDragonTrailEffect m_TrailEffect;

    /// <summary>
    /// Kept so a cancel can stop the roar early.
    /// </summary>
    AudioObject m_AudioSource;

    public override void Cast()
    {
        this.m_TypedPowerData = mPowerData.SpecificData as JungleDragonData;
        
        // Call the associated anim
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, OnJumpStartCallback);
    }

    void OnJumpStartCallback()
    {
        this.PlayPowerFX(this.m_TypedPowerData.m_DragonFX, this.mCaster.transform.position, Vector3.zero, 3f);
    }

    /// <summary>
    /// Use this method to unleash it's effect and leave power's duration system in charge of destroying it afterwards.
    /// </summary>
    public override void UnleashPower()
    {
        //the base class setup power duration
        base.UnleashPower();

        this.PlayPowerFX(this.m_TypedPowerData.m_CastEndFX, this.mCaster.transform.position, Vector3.zero, 3f);
        m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play2DSound(DRAGON_ROAR_SFX);
        // The effect is set up only when AddStatusEffect returns one; otherwise the power plays
        // its FX and sound with no trail.
        m_TrailEffect = mCaster.AddStatusEffect<JungleDragonTrailEffect>(mPowerData.PowerColor, true);
        if (m_TrailEffect != null)
        {
            JungleDragonData data = PowerUtil.GetPowerData(EPower.JUNGLE_DRAGON).SpecificData as JungleDragonData;
            JungleDragonTrailEffectData effectData = new JungleDragonTrailEffectData()
            {
                m_Duration = GetDuration(),
                m_StatusClass = typeof(JungleDragonTrailEffect),
                m_Caster = mCaster,
                m_ColliderRData = data.m_ColliderFX,
                m_TrailRData = data.m_TrailFX,
                m_TrailSingleFX = data.m_TrailFX_Single,
                m_HitLayer = LayerMaskConstants.ENEMY,
                m_PoisonDamage = new HitData(
                    data.m_PoisonDotBaseDamage,
                    mCaster,
                    mPowerData.m_PowerElement)
                    {
                    AttackPowerPercent = data.m_PoisonAttackPowerPercent,
                        PowerColor = mPowerData.PowerColor
                    },
                m_MinDistBetweenDrops = m_TypedPowerData.m_MinDistBetweenTrailCollider,
                m_DropFrequency = m_TypedPowerData.m_ColliderDropFrequency,
                m_OnlyUseDistanceForColliderDrop = m_TypedPowerData.m_UseOnlyDistanceForColliderDrop,
                m_TrailFXFadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules,
                m_PowerColor = mPowerData.PowerColor, 
                m_PowerElement = mPowerData.m_PowerElement
            };

            m_TrailEffect.Init(effectData);
        }
    }

    /// <summary>
    /// On a normal finish nothing is torn down here; the trail and the roar are left to run.
    /// </summary>
    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        if (aIsPowerCanceled)
        {
            if (m_TrailEffect != null)
            {
                m_TrailEffect.EndEffect();
                m_TrailEffect = null;
            }
            if (m_AudioSource != null && m_AudioSource.IsPlaying())
            {
                m_AudioSource.Stop();
            }
            m_AudioSource = null;
        }
    }
}
