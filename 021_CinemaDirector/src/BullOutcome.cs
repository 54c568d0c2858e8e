/*
 * Runs the bull's outcome phase, all started from ActivateEffects: an activation effect attached
 * to the caster, a looping sound that the Loop coroutine fades near the end, a heal-over-time
 * effect and a shockwave damage modifier on the caster. If the caster already has the heal effect
 * it is reset, while an existing shockwave modifier is left untouched. GetWeaponGlow picks the
 * weapon glow resource that matches the caster's knight type for the modifier's glow effects.
 * ManagePhaseDone stops the loop sound at once.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BullOutcome : ComboPowerOutcome
{
    /// <summary>
    /// Extra lifetime past the remaining time, giving the activation effect one second to fade.
    /// </summary>
    private const float ACTIVATE_FX_FADING_TIME = 1f;

    private BullOutcomeData m_TypedData;
    private AudioObject m_LoopSfx;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        // InitialisePhase must run first, because ActivateEffects and every helper read
        // m_TypedData.
        m_TypedData = (aPhaseData as BullOutcomeData);
    }

    public override void ActivateEffects()
    {
        AddActivateFx();

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1, 0);
        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSfx = null;
                return;
            });
        }

        StartCoroutine("Loop");

        AddHealEffect();
        AddShockWaveDamageModifier();
    }

    private IEnumerator Loop()
    {
        // Polls each frame until remaining time is at or below the fade-out (0.5 s by default),
        // then fades the sound over that same time.
        while(m_RemainingTime > m_TypedData.m_LoopSfxFadeOut)
        {
            yield return null;
        }

        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
        }
    }

    private void AddActivateFx()
    {
        // The lifetime is remaining time plus one second and the fifth argument is the remaining
        // time; e.g. with 24 s left these are 25 and 24.
        Transform l_FX = PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + ACTIVATE_FX_FADING_TIME, m_RemainingTime).transform;
        // SetParent with true keeps the current world position, so the effect stays where it
        // spawned and then follows the caster.
        l_FX.SetParent(m_Caster.VisualTransform, true);
    }

    private void AddShockWaveDamageModifier()
    {
        // Check if effect already exist
        ShockWaveDamageModifier l_ShockWave = m_Caster.GetComponent<ShockWaveDamageModifier>();
        // An existing modifier is kept as it is and not refreshed, unlike the heal effect.
        if (l_ShockWave != null)
        {
            return;
        }

        l_ShockWave = m_Caster.AddStatusEffect<ShockWaveDamageModifier>(m_PowerData.PowerColor, true);
        if (l_ShockWave != null)
        {
            ShockWaveDamageModifierData l_StatusData = new ShockWaveDamageModifierData();
            l_StatusData.m_ShockWaveDamageModifier = m_TypedData.m_ShockWaveEffect;
            l_StatusData.m_PoolName = "Power";
            // Regarding glow
            l_StatusData.m_SpecificFxList = new List<RData>();
            l_StatusData.m_SpecificFxList.Add(GetWeaponGlow());
            l_StatusData.m_SpecificFxList.Add(m_TypedData.m_MechGlow);
            l_StatusData.m_SpecificFxTransformList = new List<Transform>();
            l_StatusData.m_SpecificFxTransformList.Add(m_Caster.KnightVisualRef.WeaponBone);
            l_StatusData.m_SpecificFxTransformList.Add(m_Caster.KnightVisualRef.RootBone);
            l_StatusData.m_SpecificFxColorList = new List<List<FXColor>>();
            l_StatusData.m_SpecificFxColorList.Add(m_TypedData.m_FXColorList);
            l_StatusData.m_SpecificFxColorList.Add(m_TypedData.m_FXColorList);
            l_StatusData.m_Duration = m_TypedData.m_Duration;
            l_StatusData.m_PowerColor = m_PowerData.PowerColor;
            l_StatusData.m_PowerElement = m_PowerData.m_PowerElement;
            l_ShockWave.Init(l_StatusData as ShockWaveDamageModifierData);
        }
    }

    private void AddHealEffect()
    {
        HealEffect l_HealEffect = m_Caster.GetComponent<HealEffect>();
        if (l_HealEffect != null)
        {
            l_HealEffect.Reset();
            return;
        }

        l_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
        if (l_HealEffect != null)
        {
            // m_HealPercent (0.0125 by default) goes through PowerUtil.GetEffect with the power
            // colour, and m_HealTick is passed as the second argument.
            HealEffectData l_StatusData = new HealEffectData(PowerUtil.GetEffect(m_TypedData.m_HealPercent, m_PowerData.PowerColor), m_TypedData.m_HealTick, 0);
            l_StatusData.m_Caster = m_Caster;
            l_StatusData.m_Duration = m_TypedData.m_Duration;
            l_StatusData.m_StatusClass = typeof(HealEffect);
            l_StatusData.m_PowerColor = m_PowerData.PowerColor;
            l_StatusData.m_PowerElement = m_PowerData.m_PowerElement;
            // The cast expects the caster's visual reference to be a MechVisualReference.
            l_StatusData.m_FxParent = (m_Caster.VisualReference as MechVisualReference).SpineBone;
            l_HealEffect.Init(l_StatusData as HealEffectData);
        }
    }

    private RData GetWeaponGlow()
    {
        // The knight type name is matched as a substring of each resource name; the first match
        // wins, so array order decides ties, and null is returned when none match.
        string l_TypeName = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType()).ToString();
        for (int i = 0; i < m_TypedData.m_WeaponGlowArray.Length; i++)
        {
            if (m_TypedData.m_WeaponGlowArray[i].name.Contains(l_TypeName))
            {
                return m_TypedData.m_WeaponGlowArray[i];
            }
        }

        return null;
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stops immediately, without the fade used in Loop.
        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop();
            m_LoopSfx = null;
        }
    }
}
