/*
 * Grants the caster a timed melee buff and plays its sound and visuals. When activated it starts a
 * looping 2D sound and spawns casting and aura FX, attached to the caster. It then adds crit,
 * damage-dealt and damage-received modifier effects and a glow on the weapon that depends on the
 * mech type. After the aura duration, the Fadeout coroutine fades the loop. ManagePhaseDone ends
 * the modifiers still held in the fields and stops the loop. All tuning comes from
 * MeleeWeaponOutcomeData, which InitialisePhase must cast and store before ActivateEffects reads
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MeleeWeaponOutcome : ComboPowerOutcome
{
    private MeleeWeaponOutcomeData m_TypedData;
    private PlayingFX m_MechCastingFX;
    private AudioObject m_Loop_SFX;
    private PlayingFX m_MechAuraFX;
    /// <summary>
    /// These three modifiers are kept so ManagePhaseDone can end the ones this phase set up; each
    /// stays null when none was initialised.
    /// </summary>
    private CriticalModifierEffect m_CritModEffect;
    private ReceivedDamageModifierEffect m_DefenseEffect;
    private DamageDealtModifier m_DamageEffect;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        // The as cast leaves m_TypedData null when the phase data is another type, and every later
        // method reads it without a check.
        m_TypedData = aPhaseData as MeleeWeaponOutcomeData;
    }

    public override void ActivateEffects()
    {
        // The handle is kept so Fadeout can fade the loop and ManagePhaseDone can stop it.
        m_Loop_SFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AuraLoop_SFX, 1f, 0f);
        
        // The lifetime is aura plus fadeout time, 10 + 2 = 12 s with the defaults. Parenting with
        // worldPositionStays true keeps the spawn point and then lets the FX follow the caster.
        m_MechCastingFX = base.PlayComboFX(m_TypedData.m_MechCastingFX, m_Caster.Position, Vector3.zero, m_TypedData.m_AuraDuration+m_TypedData.m_AuraFadeoutDuration, m_TypedData.m_AuraDuration);
        m_MechCastingFX.SetFxColor(m_TypedData.m_MechCastingFXColors);
        m_MechCastingFX.transform.SetParent(m_Caster.transform, true);

        m_MechAuraFX = base.PlayComboFX(m_TypedData.m_AuraFX, m_Caster.Position, Vector3.zero, m_TypedData.m_AuraDuration+m_TypedData.m_AuraFadeoutDuration, m_TypedData.m_AuraDuration);
        m_MechAuraFX.transform.SetParent(m_Caster.transform, true);
        
        AddCriticalModifierEffect();
        AddDamageEffect();
        AddDefenseEffect();
        SetWeaponGlow();
        
        // This is started by name, so the string must match the Fadeout method; if it does not,
        // the loop never fades.
        StartCoroutine("Fadeout");
    }

    public IEnumerator Fadeout()
    {
        // With the defaults the fade starts at 10 s and ends near 12 s, in step with the FX
        // lifetime. The null check covers ManagePhaseDone having already stopped and cleared the
        // loop.
        yield return new WaitForSeconds(m_TypedData.m_AuraDuration);

        if (m_Loop_SFX != null)
        {
            m_Loop_SFX.FadeOut(m_TypedData.m_AuraFadeoutDuration);
        }
    }

    private void SetWeaponGlow()
    {
        EKnightType KnightType = m_Caster.GetKnightType();
        RData fxData = null;

        // Only the five listed mech types get a glow; any other knight type leaves fxData null and
        // the glow is skipped.
        switch (KnightType)
        {
            case EKnightType.AxlMech:
                fxData = m_TypedData.m_Axl_WeaponGlowFX;
                break;
            case EKnightType.ClayMech:
                fxData = m_TypedData.m_Clay_WeaponGlowFX;
                break;
            case EKnightType.AaronMech:
                fxData = m_TypedData.m_Aaron_WeaponGlowFX;
                break;
            case EKnightType.LanceMech:
                fxData = m_TypedData.m_Lance_WeaponGlowFX;
                break;
            case EKnightType.MacyMech:
                fxData = m_TypedData.m_Macy_WeaponGlowFX;
                break;
        }

        if (fxData != null)
        {
            // The glow handle is local, so ManagePhaseDone never touches it and the glow ends
            // through its own 12 s default lifetime. Resetting localRotation after parenting
            // aligns the glow with the weapon bone.
            PlayingFX weaponGlow = base.PlayComboFX(fxData, m_Caster.GetWeaponBone().position, Vector3.zero, m_TypedData.m_AuraDuration+m_TypedData.m_AuraFadeoutDuration, m_TypedData.m_AuraDuration);
            weaponGlow.transform.SetParent(m_Caster.GetWeaponBone(), true);
            weaponGlow.transform.localRotation = Quaternion.identity;
            weaponGlow.SetFxColor(m_TypedData.m_WeaponGlowColors);
        }
    }

    private void AddCriticalModifierEffect()
    {
        // The effect is added first and only then checked for ownership; the defense and damage
        // methods look for an existing component before adding.
        m_CritModEffect = m_Caster.AddStatusEffect<CriticalModifierEffect>(m_PowerData.PowerColor, true);

        // If the returned effect already reports this caster's game object as its Caster, it is
        // ended and nulled, so the block below is skipped and no crit bonus is initialised.
        if (m_CritModEffect != null && m_CritModEffect.Caster == m_Caster.gameObject)
        {
            m_CritModEffect.EndEffect();
            m_CritModEffect = null;
        }

        // Adding Crit
        if (m_CritModEffect != null)
        {
            CriticalModifierEffectData data = new CriticalModifierEffectData();

            // The duration set below is m_RemainingTime at activation, while the defense and
            // damage effects use the data's fixed m_Duration.
            data.CriticalChanceBonus = PowerUtil.GetEffect(m_TypedData.m_Critical, m_PowerData.PowerColor);

            // Generic data
            data.m_Duration = m_RemainingTime;
            data.m_StatusClass = typeof(CriticalModifierEffect);
            data.m_Caster = m_Caster;
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_CritModEffect.Init(data);
        }
    }

    private void AddDefenseEffect()
    {
        // Only a modifier whose Caster is this caster is ended before the new one is added; one
        // cast by another character is left running.
        m_DefenseEffect = m_Caster.GetComponent<ReceivedDamageModifierEffect>();

        // Already in caster's status effects, removing it and adding it back
        if (m_DefenseEffect != null && m_DefenseEffect.Caster == m_Caster.gameObject)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }

        m_DefenseEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);

        // Adding Defense
        if (m_DefenseEffect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();

            data.m_Caster = m_Caster;
            // The reduction goes through PowerUtil.GetNegatifEffect, while the crit and damage
            // values use PowerUtil.GetEffect.
            data.DamageReduction = PowerUtil.GetNegatifEffect(m_TypedData.m_Defense, m_PowerData.PowerColor);

            // Generic data
            data.m_Duration = m_TypedData.m_Duration;
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_DefenseEffect.Init(data);
        }
    }

    private void AddDamageEffect()
    {
        // This follows the same end-then-add sequence as AddDefenseEffect, keyed on the caster's
        // game object.
        m_DamageEffect = m_Caster.GetComponent<DamageDealtModifier>();

        // Already in caster's status effects, removing it and adding it back
        if (m_DamageEffect != null && m_DamageEffect.Caster == m_Caster.gameObject)
        {
            m_DamageEffect.EndEffect();
            m_DamageEffect = null;
        }

        m_DamageEffect = m_Caster.AddStatusEffect<DamageDealtModifier>(m_PowerData.PowerColor, true);

        // Adding Damage
        if (m_DamageEffect != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();

			data.m_Caster = m_Caster;

            // Generic data
            data.m_Duration = m_TypedData.m_Duration;
            data.DamageMultiplier = PowerUtil.GetEffect(m_TypedData.m_AttackPower, m_PowerData.PowerColor);
            data.m_StatusClass = typeof(DamageDealtModifier);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;

            m_DamageEffect.Init(data);
        }
    }

    /// <summary>
    /// aIsPhaseCanceled is not read, so a finished and a cancelled phase both end every held
    /// modifier and stop the loop. Nulling each field makes a repeated call do nothing.
    /// </summary>
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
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

        if (m_CritModEffect != null)
        {
            m_CritModEffect.EndEffect();
            m_CritModEffect = null;
        }
        
        if (m_Loop_SFX != null)
        {
            // The loop stops without a fade, and nulling the handle makes a still-waiting Fadeout
            // skip its fade.
            m_Loop_SFX.Stop();
            m_Loop_SFX = null;
        }
    }
}

public class MeleeWeaponOutcomeData : OutcomePhaseData
{
    /// <summary>
    /// The defaults give a 10 s aura followed by a 2 s fade, so the FX are spawned with a 12 s
    /// lifetime.
    /// </summary>
    public float m_AuraDuration = 10f;
    public float m_AuraFadeoutDuration = 2f;
    public string m_AuraLoop_SFX = "MeleeOutcomeLoop_SFX";
    
    /// <summary>
    /// These are base values combined with the power colour in PowerUtil to produce the damage
    /// multiplier, the crit chance bonus and the damage reduction.
    /// </summary>
    public float m_AttackPower;
    public float m_Critical;
    public float m_Defense;
    public RData m_MechCastingFX;
    public List<FXColor> m_MechCastingFXColors;
    public RData m_AuraFX;
    /// <summary>
    /// There is one glow asset per mech type, chosen in SetWeaponGlow; a null entry means no glow
    /// for that type.
    /// </summary>
    public RData m_Axl_WeaponGlowFX;
    public RData m_Clay_WeaponGlowFX;
    public RData m_Aaron_WeaponGlowFX;
    public RData m_Lance_WeaponGlowFX;
    public RData m_Macy_WeaponGlowFX;
    public List<FXColor> m_WeaponGlowColors;
}
