/*
 * Runs the outcome phase of the knight combo, buffing the caster for the phase's duration.
 * ActivateEffects attaches a weapon glow matched to the caster's knight type, activation, glow and
 * casting FX, then applies move speed, damage dealt and damage reduction status effects and starts
 * a magic loop sound. Each Add*Effect method first ends a same-type effect this caster already
 * owns, then adds a fresh one and initialises it, keeping the reference so ManagePhaseDone can end
 * it. ManagePhaseDone ends all held effects and releases the sound and weapon glow, abruptly on
 * cancel or with fades otherwise.
 */
using BelmeZa;
using UnityEngine;

public class KnightOutcome : ComboPowerOutcome
{
    /// <summary>
    /// Extra lifetime the activation FX gets past the remaining phase time, leaving room for its
    /// fade.
    /// </summary>
    private const float ACTIVATE_FX_FADING_TIME = 1.0f;

    private KnightOutcomeData m_TypedData;
    private AudioObject m_MagicSfxLoop;
    private PlayingFX m_WeaponGlow;
    private HealEffect m_HealEffect;
    private ChangeMoveSpeedEffect m_SpeedEffect;
    private DamageDealtModifier m_DamageEffect;
    private ReceivedDamageModifierEffect m_DefenseEffect;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as KnightOutcomeData;
    }

    public override void ActivateEffects()
    {
        // The weapon glow is attached before the other FX and effects are applied.
        SetWeaponTrail();

        AddActivateFx();
        AddGlowFx(m_Caster.MechVisualReference.SpineBone);
        AddCastingFx(m_Caster.VisualTransform);

        AddSpeedEffect();
        AddDamageEffect();
        AddDefenseEffect();

        // May return null; the completion callback clears the field so a finished sound is not
        // stopped again.
        m_MagicSfxLoop = GameAudioManager.Instance.Play2DSound(m_TypedData.m_MagicLoopSfx);
        if (m_MagicSfxLoop != null)
        {
            m_MagicSfxLoop.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
                {
                    m_MagicSfxLoop = null;
                });
        }
    }

    private void AddActivateFx()
    {
        // Lifetime is m_RemainingTime + 1 with m_RemainingTime as the fade argument: 8 s remaining
        // gives 9 and 8.
        Transform activateFx = PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + ACTIVATE_FX_FADING_TIME, m_RemainingTime).transform;

        // Keeping the world position while parenting lets the FX follow the caster from where it
        // was spawned.
        activateFx.SetParent( m_Caster.VisualTransform, true);
    }

    private void SetWeaponTrail()
    {
        // The caster's mech type is mapped to a knight type whose name is matched against the
        // trail asset names below.
        string knightType = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType()).ToString();

        for (int i = 0; i < m_TypedData.m_WeaponTrailArray.Length; ++i)
        {
            // Matching is by substring on the asset name, and the first match wins because of the
            // break.
            if (m_TypedData.m_WeaponTrailArray[i].name.Contains(knightType))
            {
                Transform attachBone = m_Caster.KnightVisualRef.WeaponBone.transform;

                // Played in the Power pool for m_Duration with m_Duration - 1 as the fade
                // argument, e.g. 10 and 9.
                m_WeaponGlow = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_WeaponTrailArray[i], attachBone.position, Vector3.zero, m_TypedData.m_Duration, "Power", m_TypedData.m_Duration - 1f);
                m_WeaponGlow.transform.SetParent(attachBone, true);

                FXReference reference = m_WeaponGlow.gameObject.GetComponent<FXReference>();
                // The first two children of the trail FX are switched off so only the remaining
                // parts show.
                reference.GetSpecificChild(0).SetActive(false);
                reference.GetSpecificChild(1).SetActive(false);

                // The local rotation is reset after parenting so the glow lines up with the weapon
                // bone.
                m_WeaponGlow.transform.localRotation = Quaternion.identity;

                break;
            }
        }
    }

    private void AddHealEffect()
    {
        m_HealEffect = m_Caster.GetComponent<HealEffect>();

        // An existing heal from this caster is ended so the new one replaces it instead of
        // stacking.
        if(m_HealEffect != null && m_HealEffect.Caster == m_Caster.gameObject)
        {
            m_HealEffect.EndEffect();
            m_HealEffect = null;
        }

        m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);

        if (m_HealEffect != null)
        {
            // The heal amount is derived from m_HealPercent and the power color and is applied
            // every m_HealTick seconds.
            HealEffectData data = new HealEffectData(PowerUtil.GetEffect(m_TypedData.m_HealPercent, m_PowerData.PowerColor), m_TypedData.m_HealTick);
            data.m_Caster = m_Caster;
            data.m_Duration = m_TypedData.m_Duration;
            data.m_WantFX = true;
            data.m_StatusClass = typeof(HealEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_HealEffect.Init(data);

            // The as-cast gives null for any other visual reference type, and reading SpineBone
            // then throws.
            AddHealFx((m_Caster.VisualReference as MechVisualReference).SpineBone);
        }
    }

    private void AddHealFx(Transform a_Transform)
    {
        // Lifetime m_Duration with m_Duration + 3 as the fade argument.
        PlayingFX healFx = PlayComboFX(m_TypedData.m_HealFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration + 3);
        healFx.transform.SetParent(a_Transform, true);
    }

    private void AddCastingFx(Transform a_Transform)
    {
        PlayingFX castingFx = PlayComboFX(m_TypedData.m_CastingFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration + 3);
        castingFx.transform.SetParent(a_Transform, true);

        // The start colors of the FX's child particle are replaced with the configured casting
        // colors.
        GameObject child = castingFx.gameObject.GetComponent<FXReference>().ChildFx;
        FXStartColor color = child.GetComponent<FXStartColor>();
        color.SetColor(m_TypedData.m_CastingFxColorArray);
    }

    private void AddGlowFx(Transform a_Transform)
    {
        PlayingFX glowFx = PlayComboFX(m_TypedData.m_GlowFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration + 3);
        glowFx.transform.SetParent(a_Transform, true);

        // Same recoloring as the casting FX, using the glow color array.
        GameObject child = glowFx.gameObject.GetComponent<FXReference>().ChildFx;
        FXStartColor color = child.GetComponent<FXStartColor>();
        color.SetColor(m_TypedData.m_GlowFxColorArray);
    }

    private void AddSpeedEffect()
    {
        m_SpeedEffect = m_Caster.GetComponent<ChangeMoveSpeedEffect>();

        // An existing speed effect from this caster is ended first so effects do not stack.
        if (m_SpeedEffect != null && m_SpeedEffect.Caster == m_Caster.gameObject)
        {
            m_SpeedEffect.EndEffect();
            m_SpeedEffect = null;
        }

        m_SpeedEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor, true);

        if (m_SpeedEffect != null)
        {
            ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData();
            data.m_Caster = m_Caster;
            // The move multiplier comes from m_SpeedPercent (default 0.1) adjusted by power color.
            data.SpeedMultiplier = PowerUtil.GetEffect(m_TypedData.m_SpeedPercent, m_PowerData.PowerColor);
            data.m_Duration = m_TypedData.m_Duration;
            data.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_SpeedEffect.Init(data);
        }
    }

    private void AddDamageEffect()
    {
        m_DamageEffect = m_Caster.GetComponent<DamageDealtModifier>();

        // Ends this caster's previous damage modifier so only the new one applies.
        if (m_DamageEffect != null && m_DamageEffect.Caster == m_Caster.gameObject)
        {
            m_DamageEffect.EndEffect();
            m_DamageEffect = null;
        }

        m_DamageEffect = m_Caster.AddStatusEffect<DamageDealtModifier>(m_PowerData.PowerColor, true);

        if (m_DamageEffect != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
            data.m_Caster = m_Caster;
            data.m_Duration = m_TypedData.m_Duration;
            // The damage multiplier comes from m_DamagePercent (default 0.1) adjusted by power
            // color.
            data.DamageMultiplier = PowerUtil.GetEffect(m_TypedData.m_DamagePercent, m_PowerData.PowerColor);
            data.m_StatusClass = typeof(DamageDealtModifier);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_DamageEffect.Init(data);
        }
    }

    private void AddDefenseEffect()
    {
        m_DefenseEffect = m_Caster.GetComponent<ReceivedDamageModifierEffect>();

        // Ends this caster's previous defense effect before a new one is added.
        if (m_DefenseEffect != null && m_DefenseEffect.Caster == m_Caster.gameObject)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }

        m_DefenseEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);

        if (m_DefenseEffect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.m_Caster = m_Caster;
            // Damage reduction uses the negative-effect helper on m_DefensePercent (default -0.1).
            data.DamageReduction = PowerUtil.GetNegatifEffect(m_TypedData.m_DefensePercent, m_PowerData.PowerColor);
            data.m_Duration = m_TypedData.m_Duration;
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_DefenseEffect.Init(data);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Status effects are ended whether or not the phase was canceled.
        if (m_HealEffect != null)
        {
            m_HealEffect.EndEffect();
            m_HealEffect = null;
        }

        if (m_SpeedEffect != null)
        {
            m_SpeedEffect.EndEffect();
            m_SpeedEffect = null;
        }

        if (m_DamageEffect != null)
        {
            m_DamageEffect.EndEffect();
            m_DamageEffect = null;
        }

        if (m_DefenseEffect != null)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }

        if (aIsPhaseCanceled)
        {
            if (m_MagicSfxLoop != null)
            {
                m_MagicSfxLoop.Stop();
            }

            if (m_WeaponGlow != null)
            {
                // On cancel the weapon glow goes back to the pool immediately.
                m_WeaponGlow.AddToPool();
                m_WeaponGlow = null;
            }
        }
        else
        {
            if (m_MagicSfxLoop != null)
            {
                m_MagicSfxLoop.Stop(m_TypedData.m_MagicLoopFadeOut);
            }

            if (m_WeaponGlow != null)
            {
                // On a normal end the glow fades out over 3 seconds before pooling.
                m_WeaponGlow.FadeAndAddToPool(3f);
                m_WeaponGlow = null;
            }
        }
    }
}
