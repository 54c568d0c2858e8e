/*
 * Grants the caster healing over time and a movement speed change for the phase duration.
 * ActivateEffects starts a 2D loop sound, ends any HealEffect or ChangeMoveSpeedEffect already on
 * the caster, and adds fresh ones. It then attaches speed FX to the mech root bone. Both effect
 * strengths come from PowerUtil.GetEffect, which takes a ratio and the power color. On cancel the
 * sound stops at once and both effects end early; on a normal end only the sound fades out, and
 * the effects run their own duration.
 */
using UnityEngine;

public class SpeedOutcome : ComboPowerOutcome
{
    SpeedOutcomeData m_TypedData = null;

    // Sfx and Fx
    AudioObject m_LoopSfx = null;

    // Status effect
    HealEffect m_HealEffect = null;
    /// <summary>
    /// The effects are held only so a cancel can end them early.
    /// </summary>
    ChangeMoveSpeedEffect m_SpeedEffect = null;

    #region methods
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        // The as cast yields null for any other data type, and later methods dereference
        // m_TypedData.
        m_TypedData = aPhaseData as SpeedOutcomeData;
    }

    public override void ActivateEffects()
    {
        // Add SFX
        AddLoopSfx();

        // Create heal status effect
        AddHealEffect();

        // Create speed status effect
        AddSpeedEffect();

        // Add FX
        AddSpeedFx(m_Caster.MechVisualReference.RootBone);
    }

    void AddSpeedFx(Transform a_Transform)
    {
        // The FX is parented to the root bone with zeroed local offset and rotation, so it tracks
        // the mech's body.
        PlayingFX fx = PlayComboFX(m_TypedData.m_SpeedFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration + 3.0f);
        fx.transform.SetParent(a_Transform, true);
        fx.transform.localPosition = Vector3.zero;
        fx.transform.localEulerAngles = Vector3.zero;
    }

    void AddLoopSfx()
    {
        m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedData.m_LoopSfx);

        if (m_LoopSfx != null)
        {
            // Clearing the field on completion stops ManagePhaseDone from acting on a finished
            // sound.
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSfx = null;
            });
        }
    }

    void AddHealEffect()
    {
        // Get previous heal effect (there can only be one)
        m_HealEffect = m_Caster.GetComponent<HealEffect>();

        // An existing HealEffect is ended before a new one is added, whichever power created it,
        // so heals do not stack.
        if (m_HealEffect != null)
        {
            m_HealEffect.EndEffect();
        }

        // Add heal effect and initialise it
        m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);

        // If AddStatusEffect returns null, nothing is initialised and m_HealEffect stays null, so
        // the cancel path skips it.
        if (m_HealEffect != null)
        {
            // The heal amount is m_HealEffectRatio, 1% of max life by default, scaled by GetEffect
            // for the power color, and applied every m_HealEffectTick seconds.
            HealEffectData healEffectData = new HealEffectData(PowerUtil.GetEffect(m_TypedData.m_HealEffectRatio, m_PowerData.PowerColor), m_TypedData.m_HealEffectTick, 0.0f);
            healEffectData.m_Caster = m_Caster;
            // The duration comes from the outcome data's m_Duration.
            healEffectData.m_Duration = m_TypedData.m_Duration;
            healEffectData.m_StatusClass = typeof(HealEffect);
            healEffectData.m_PowerColor = m_PowerData.PowerColor;
            healEffectData.m_PowerElement = m_PowerData.m_PowerElement;
            m_HealEffect.Init(healEffectData);
        }
    }

    void AddSpeedEffect()
    {
        // Get previous speed effect (there can only be one)
        m_SpeedEffect = m_Caster.GetComponent<ChangeMoveSpeedEffect>();

        // As with the heal, a prior speed effect is ended, so only this one stays active.
        if (m_SpeedEffect != null)
        {
            m_SpeedEffect.EndEffect();
        }

        // Add speed effect and initialise it
        m_SpeedEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor, true);

        if (m_SpeedEffect != null)
        {
            ChangeMoveSpeedEffectData speedEffectData = new ChangeMoveSpeedEffectData();
            speedEffectData.m_Caster = m_Caster;
            // The multiplier is m_SpeedEffectRatio scaled by the power color, for example 0.5
            // before scaling with the default data.
            speedEffectData.SpeedMultiplier = PowerUtil.GetEffect(m_TypedData.m_SpeedEffectRatio, m_PowerData.PowerColor);
            speedEffectData.m_Duration = m_TypedData.m_Duration;
            speedEffectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            speedEffectData.m_PowerColor = m_PowerData.PowerColor;
            speedEffectData.m_PowerElement = m_PowerData.m_PowerElement;
            m_SpeedEffect.Init(speedEffectData);
        }
    }

    // Override this to handle special cases(like destroying list objects, pauses, etc)
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Cancel ends everything at once; both fields are nulled so a later call does not end the
        // effects twice.
        if (aIsPhaseCanceled)
        {
            // Stop loop SFX
            if (m_LoopSfx != null)
            {
                m_LoopSfx.Stop();
            }

            // Remove status effects if any
            if (m_HealEffect != null)
            {
                m_HealEffect.EndEffect();
                m_HealEffect = null;
            }

            if(m_SpeedEffect != null)
            {
                m_SpeedEffect.EndEffect();
                m_SpeedEffect = null;
            }
        }
        else
        {
            // Stop loop SFX
            if (m_LoopSfx != null)
            {
                // A normal end only fades the sound out, over 0.5 s by default.
                m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
            }
        }
    }
    #endregion
}
