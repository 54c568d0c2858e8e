/*
 * Shields the caster for the power's duration. UnleashPower starts the loop and appear sounds,
 * spawns an activation FX and an aura FX parented to the caster, and adds a heal-over-time effect
 * and a received-damage modifier to the caster. ManagePowerDone ends both effects and fades the
 * loop sound out over FADE_OUT seconds.
 */
using UnityEngine;

public class ArmadilloShelterPower : Power
{
    private const float FADE_OUT = 2f;
    private ArmadilloShelterData m_TypedPowerData;

    private PlayingFX m_ActivateFX;
    private PlayingFX m_AuraFX;
    private HealEffect m_HealEffect;
    private ReceivedDamageModifierEffect m_DamageReductionEffect;

    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ArmadilloShelterData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX, 1f, 0);
        if (m_LoopSFX != null)
        {
            // Clears the reference once the loop ends, so ManagePowerDone only fades a sound still
            // playing.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }

        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_AppearSFX, 1f, 0);

        // The activation FX lasts m_ActivateDuration and gets -1 as its second time value, unlike
        // the aura, which follows the power's duration.
        m_ActivateFX = PlayPowerFX(

            m_TypedPowerData.m_ActivateFX,
            mCaster.Position,
            Vector3.zero,
            m_TypedPowerData.m_ActivateDuration,
            -1f
        );

        // Both FX are parented to the caster so they follow it.
        m_ActivateFX.transform.SetParent(mCaster.transform);

        m_AuraFX = PlayPowerFX(
            m_TypedPowerData.m_AuraFX,
            mCaster.Position,
            mCaster.transform.forward,
            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
            GetDuration()
        );

        m_AuraFX.transform.SetParent(mCaster.transform);

        ApplyHealEffect();
        ApplyDamageModierEffet();
    }

    private void ApplyHealEffect()
    {
        // AddStatusEffect can return null, in which case no heal is applied and ManagePowerDone
        // has nothing to end.
        m_HealEffect = mCaster.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);
        if (m_HealEffect != null)
        {
            // m_HealRatio sets the heal percentage and m_HealFequency the tick, both for the whole
            // power duration.
            HealEffectData healEffectData = new HealEffectData(0);
            healEffectData.m_Percentage = m_TypedPowerData.m_HealRatio;
            healEffectData.m_Tick = m_TypedPowerData.m_HealFequency;
            healEffectData.m_Duration = GetDuration();
            healEffectData.m_Color = Color.blue;
            healEffectData.m_Caster = mCaster;
            healEffectData.m_StatusClass = typeof(HealEffect);
            healEffectData.m_PowerColor = mPowerData.PowerColor;
            healEffectData.m_PowerElement = mPowerData.m_PowerElement;
            healEffectData.m_WantFX = true;

            m_HealEffect.Init(healEffectData);
        }
    }

    private void ApplyDamageModierEffet()
    {
        m_DamageReductionEffect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, true);
        if (m_DamageReductionEffect != null)
        {
            ReceivedDamageModifierEffectData damageReductionEffectData = new ReceivedDamageModifierEffectData();
            // The ratio is negated before GetEffect, so a ratio of 0.3 is passed as -0.3.
            damageReductionEffectData.DamageReduction = GetEffect(-m_TypedPowerData.m_DamageReduceRatio);
            damageReductionEffectData.m_Duration = GetDuration();
            damageReductionEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            damageReductionEffectData.m_PowerColor = mPowerData.PowerColor;
            damageReductionEffectData.m_PowerElement = mPowerData.m_PowerElement;

            m_DamageReductionEffect.Init(damageReductionEffectData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Fields are nulled after ending, so a second call does not end the same effect again.
        if (m_HealEffect != null)
        {
            m_HealEffect.EndEffect();
            m_HealEffect = null;
        }

        if (m_DamageReductionEffect != null)
        {
            m_DamageReductionEffect.EndEffect();
            m_DamageReductionEffect = null;
        }

        if (m_LoopSFX != null)
        {
            m_LoopSFX.FadeOut(FADE_OUT);
        }
    }
}
