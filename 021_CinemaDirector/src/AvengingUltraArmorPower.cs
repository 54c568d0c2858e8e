/*
 * A self-buff for the knight. Cast records the shield bone scale; UnleashPower plays a sound and
 * FX, enlarges the shield, maxes hit-strength resistance and grants crowd-control immunity. It
 * also adds a move-speed effect and a damage-reduction effect that last for the power duration.
 * MaterialsUpdate tweens a dissolve value on three armour materials in, holds it while more than
 * one second of the power remains, then tweens it back out. ManagePowerDone restores the scale,
 * immunity and resistance. On cancel it also stops the tween and snaps the dissolve value out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class AvengingUltraArmorPower : Power
{
    /// <summary>
    /// Shader float property written on the first material of each of three armour parts.
    /// </summary>
    private const string DISSOLVE_ID = "_Dissolve";
    private const float ADDED_VALUE = 1.5f;
    /// <summary>
    /// The dissolve value runs between REMOVED_VALUE and ADDED_VALUE, a span of 2.
    /// </summary>
    private const float REMOVED_VALUE = -0.5f;
    private const float TWEEN_DURATION = 1f;
    private const float VALUE_INCREMENTER = 2f;

    AvengingUltraArmorData m_TypedPowerData;

    private KnightVisualReference m_KnightVisualReference;

    private Coroutine m_KnightVisualUptade;
    private Vector3 m_NormalScale;

    private AudioObject m_LoopSFX;

    #region Core

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as AvengingUltraArmorData;
        // Captured before UnleashPower multiplies the scale, so ManagePowerDone can put back the
        // pre-cast size.
        m_NormalScale = mCaster.GetShieldBone().transform.localScale;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_KnightVisualReference = mCaster.VisualReference as KnightVisualReference;

        m_LoopSFX = GameAudioManager.Instance.Play2DSound("Power_AvengingUltraArmor");

        PlayingFX fx = PlayPowerFX(EFX.AVENGING_ULTRA_ARMOR_ACTIVATE, transform.position, Vector3.forward,
                                        GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                        GetDuration());

        PlayPowerFX(m_TypedPowerData.ShieldEffect, mCaster.GetShieldTransform().position, Vector3.forward, 0.7f);

        // For example, a scale of 1 with the default multiplier 1.5 becomes 1.5 until
        // ManagePowerDone restores it.
        mCaster.GetShieldBone().transform.localScale *= m_TypedPowerData.SheildSizeMultiplier;

        fx.transform.SetParent(mCaster.transform);

        // Stops a tween left from an earlier cast so two coroutines don't write the same property.
        if (m_KnightVisualUptade != null)
        {
            StopCoroutine(m_KnightVisualUptade);

            m_KnightVisualUptade = null;
        }

        mCaster.HitStrenghtResistance = EHitStrength.MAX;

        m_KnightVisualUptade = StartCoroutine("MaterialsUpdate");

        ChangeMoveSpeedEffect MoveSpeedModifier = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor, true);

        // Setup is skipped when AddStatusEffect returns null.
        if (MoveSpeedModifier != null)
        {
            ChangeMoveSpeedEffectData ResourceModified = new ChangeMoveSpeedEffectData();
            ResourceModified.SpeedMultiplier = GetNegatifEffect(m_TypedPowerData.MoveSpeedMultiplier);
            ResourceModified.m_Duration = GetDuration();
            ResourceModified.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            ResourceModified.m_PowerColor = mPowerData.PowerColor;
            ResourceModified.m_PowerElement = mPowerData.m_PowerElement;

            MoveSpeedModifier.Init(ResourceModified);
        }

        ReceivedDamageModifierEffect DamageModifier = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, true);

        if (DamageModifier != null)
        {
            ReceivedDamageModifierEffectData ResourceModified = new ReceivedDamageModifierEffectData();
            ResourceModified.DamageReduction = GetEffect(m_TypedPowerData.ReceivedDamageModifier);
            ResourceModified.m_Duration = GetDuration();
            ResourceModified.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            ResourceModified.m_PowerColor = mPowerData.PowerColor;
            ResourceModified.m_PowerElement = mPowerData.m_PowerElement;

            DamageModifier.Init(ResourceModified);
        }

        mCaster.IsImmuneToCrowdControl = true;
    }

    private IEnumerator MaterialsUpdate()
    {
        float time = 0.0f;

        while (time < TWEEN_DURATION)
        {
            time += Time.deltaTime;

            // Lerp clamps t, so at time 0.5 the value is -0.5 + 2 × 0.5 = 0.5, and any overshoot
            // past 1 s stays at 1.5.
            SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(REMOVED_VALUE, ADDED_VALUE, time / TWEEN_DURATION));

            yield return null;
        }

        // Set explicitly so the hold phase starts exactly at ADDED_VALUE.
        SetFloatMaterials(DISSOLVE_ID, ADDED_VALUE);

        // Polls every frame. The reverse tween starts when one second remains, so it finishes as
        // the power's time runs out.
        while (PowerActivationManager.Instance.RemainingTime > TWEEN_DURATION)
        {
            yield return null;
        }

        time = 0.0f;

        while (time < TWEEN_DURATION)
        {
            time += Time.deltaTime;

            SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(ADDED_VALUE, REMOVED_VALUE, time / TWEEN_DURATION));

            yield return null;
        }

        SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);

    }
    private void SetFloatMaterials(string a_Id,float a_Value)
    {
        // Only material index 0 of each part changes; other materials on these renderers keep
        // their values.
        m_KnightVisualReference.m_BasePart.materials[0].SetFloat(a_Id, a_Value);

        m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat(a_Id, a_Value);

        m_KnightVisualReference.ChestPart.materials[0].SetFloat(a_Id, a_Value);
    }

    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
        }

        if (mCaster != null)
        {
            // Restored whether or not the power was canceled, provided the caster still exists.
            mCaster.GetShieldBone().transform.localScale = m_NormalScale;
            mCaster.IsImmuneToCrowdControl = false;
            mCaster.HitStrenghtResistance = mCaster.GetKnightData().HitStrengthResistance;
        }

        // On a normal end the coroutine runs its own reverse tween. On cancel it is stopped here
        // and the value is snapped to REMOVED_VALUE.
        if (a_IsPowerCanceled)
        {
            if (m_KnightVisualUptade != null)
            {
                StopCoroutine(m_KnightVisualUptade);

                m_KnightVisualUptade = null;
            }

            SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);

        }
        if (mCaster != null)
        {
            mCaster.VisualController.SetVisualFromProgression(false);
        }

    }
}
