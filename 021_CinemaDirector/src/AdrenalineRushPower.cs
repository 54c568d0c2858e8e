/*
 * Defines the settings and behaviour of a self buff that raises the caster's move speed and adds a
 * ticking heal effect while the power lasts. UnleashPower attaches a halo FX and a named sound to
 * the caster and then applies both boosts. ManagePowerDone, on both a cancel and a normal end,
 * stops the sound and, if the caster still exists, takes the same speed amount back off.
 */
using UnityEngine;
using BelmeZa;

public class AdrenalineRushData : PowerData
{
    #region Fields

    // References to FX RData
    public RData m_FX_AdrenalineRushHalo;

    /* Move speed boost of the Knight while the power is active */
    public float m_IncreaseSpeedPercent = 0.1f;

    /// <summary>
    /// How long does the heal effet tick lasts.
    /// </summary>
    public float m_TickDuration = 1f;

    /// <summary>
    /// How much the rush will heal : percent health gain per tick.
    /// </summary>
    public float m_HealingPerTick = 0.03f;

    #endregion
}

public class AdrenalineRushPower : Power 
{
    #region Fields

    private AdrenalineRushData m_TypedPowerData = null;
    private PlayingFX m_AdrenalineRushHalo;
    private const string POWER_ACTIVATION_SOUNDS = "Power_AdrenalineRush";
    #endregion

    #region Methods
    public override void Cast()
    {
        m_TypedPowerData = this.mPowerData.SpecificData as AdrenalineRushData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The halo is parented to the caster below so it follows it, and it outlives the power by
        // m_WaitingTimeFadeParticules.
        m_AdrenalineRushHalo = PlayPowerFX(m_TypedPowerData.m_FX_AdrenalineRushHalo, mCaster.transform.position, 
                                            Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        m_AdrenalineRushHalo.transform.SetParent(mCaster.transform);

        MonoSingleton<AudioManager>.Instance.PlaySound(POWER_ACTIVATION_SOUNDS, mCaster.transform);

        // KillPower undoes this by passing the negated value, so both calls must use the same
        // m_IncreaseSpeedPercent.
        mCaster.ChangeMoveSpeed(m_TypedPowerData.m_IncreaseSpeedPercent, true);
        HealEffect effect = mCaster.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);
        if (effect != null)
        {
            // The amount per tick is m_HealingPerTick (default 0.03) scaled by PowerUtil.GetEffect
            // with the power color, applied every m_TickDuration seconds for GetDuration(). The
            // effect is not ended in KillPower.
            HealEffectData effectData = new HealEffectData(PowerUtil.GetEffect(m_TypedPowerData.m_HealingPerTick, mPowerData.PowerColor), m_TypedPowerData.m_TickDuration, 0);
            effectData.m_Caster = mCaster;
            effectData.m_Duration = GetDuration();
            effectData.m_PowerColor = mPowerData.PowerColor;
            effectData.m_PowerElement = mPowerData.m_PowerElement;
            effect.Init(effectData);
        }
    }

    void KillPower()
    {
        MonoSingleton<AudioManager>.Instance.StopSound(POWER_ACTIVATION_SOUNDS);

        if (mCaster != null)
        {
            mCaster.ChangeMoveSpeed(-m_TypedPowerData.m_IncreaseSpeedPercent, true);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        KillPower();
    }
    #endregion
}
