/*
 * Empowers the caster for the outcome phase with a damage-reducing shield, an aura effect, a
 * weapon glow chosen by knight type, and poison on enemies it hits. ActivateEffects sets these up
 * and starts Fadeout, which fades the looping sound once the shield duration has passed.
 * ManagePhaseDone stops coroutines and the loop, ends the caster's ReceivedDamageModifierEffect,
 * and unsubscribes the poison handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InsectOutcome : ComboPowerOutcome
{
    InsectOutcomeData m_TypedData;
    AudioObject m_ShieldLoop_SFX;
    PlayingFX m_OutcomeFX;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as InsectOutcomeData;
    }

    public override void ActivateEffects()
    {
        // Started before the loop sound exists. Fadeout yields first and reads m_ShieldLoop_SFX
        // only after waiting, by which point it has been assigned below.
        StartCoroutine("Fadeout");

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_InsectOutcomeAppear_SFX);
        m_ShieldLoop_SFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_InsectOutcomeLoop_SFX);

        m_OutcomeFX = PlayComboFX(m_TypedData.m_OutcomeFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_ShieldDuration + m_TypedData.m_ShieldFadeoutDuration, m_TypedData.m_ShieldDuration);
        // The outcome effect must carry a SkunkStenchAura component, which is given the caster.
        m_OutcomeFX.GetComponent<SkunkStenchAura>().Init(m_Caster);

        //Shield
        ReceivedDamageModifierEffect shield = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);

        // When the status is null there is nothing to initialise, but the subscription and glow
        // below still run.
        if (shield != null)
        {
            ReceivedDamageModifierEffectData shieldData = new ReceivedDamageModifierEffectData
            {
                m_Duration = m_TypedData.m_ShieldDuration,
                m_StatusClass = typeof(StoneArmorEffect),
                m_PowerColor = m_PowerData.PowerColor,
                m_PowerElement = m_PowerData.m_PowerElement,
                DamageReduction = m_TypedData.m_ShieldDamageReduction
            };

            shield.Init(shieldData);
        }
        
        m_Caster.OnHitEnemy += OnCasterHitAnEnemy;        

        //Weapon Glow
        SetWeaponGlow();
    }

    void SetWeaponGlow()
    {
        // A knight type without a case leaves GlowFX null, so no glow is played.
        EKnightType KnightType = m_Caster.GetKnightType();
        BelmeZa.RData GlowFX = null;

        switch (KnightType)
        {
            case EKnightType.AxlMech:
                GlowFX = m_TypedData.m_Axl_WeaponGlowFX;
                break;
            case EKnightType.ClayMech:
                GlowFX = m_TypedData.m_Clay_WeaponGlowFX;
                break;
            case EKnightType.AaronMech:
                GlowFX = m_TypedData.m_Aaron_WeaponGlowFX;
                break;
            case EKnightType.LanceMech:
                GlowFX = m_TypedData.m_Lance_WeaponGlowFX;
                break;
            case EKnightType.MacyMech:
                GlowFX = m_TypedData.m_Macy_WeaponGlowFX;
                break;
        }

        if (GlowFX != null)
        {
            PlayingFX FX  = PlayComboFX(GlowFX, m_Caster.GetWeaponBone().position, Vector3.zero, m_TypedData.m_ShieldDuration + m_TypedData.m_ShieldFadeoutDuration, m_TypedData.m_ShieldDuration);
            // Parented to the weapon bone while keeping its world position, then its local
            // rotation is reset to line up with the bone.
            FX.transform.SetParent(m_Caster.GetWeaponBone(), true);
            FX.transform.localRotation = Quaternion.identity;
            FX.SetFxColor(m_TypedData.m_WeaponGlowColors);
        }
    }
    
    void OnCasterHitAnEnemy(GameObject aEnemy, HitData aHitData)
    {
        CharacterController enemyController = aEnemy.GetComponent<CharacterController>();

        if (enemyController != null)
        {
            // Each hit on an enemy that has a CharacterController requests a PoisonEffect and
            // initialises whatever is returned with new data.
            PoisonEffect poison = enemyController.AddStatusEffect<PoisonEffect>(m_PowerData.PowerColor, false);
            
            if (poison != null)
            {
                // Flat damage is 0, so poison damage comes only from the attack-power percentage.
                PoisonStatusData data = new PoisonStatusData()
                {
                    m_HitData = new HitData(0, m_Caster, m_PowerData.m_PowerElement) { AttackPowerPercent = m_TypedData.m_PoisonDamagePercent, PowerColor = m_PowerData.PowerColor },
                    HitFrequency = 1,
                    m_Duration = m_TypedData.m_PoisonDuration,
                    m_StatusClass = typeof(PoisonEffect)
                };
                poison.Init(data);
            }
        }
    }

    IEnumerator Fadeout()
    {
        // For example, a 5 s shield with a 1 s fade waits 5 s, then fades over 1 s, matching the
        // effect lifetime of 5 + 1.
        yield return new WaitForSeconds(m_TypedData.m_ShieldDuration);

        if (m_ShieldLoop_SFX != null)
            m_ShieldLoop_SFX.FadeOut(m_TypedData.m_ShieldFadeoutDuration);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Keeps a pending Fadeout from running after the phase ends.
        base.StopAllCoroutines();
                
        if (m_ShieldLoop_SFX != null)
        {
            m_ShieldLoop_SFX.Stop();
            m_ShieldLoop_SFX = null;
        }

        // Ends the first ReceivedDamageModifierEffect found on the caster, which may not be the
        // one added here.
        ReceivedDamageModifierEffect shield = m_Caster.GetComponent<ReceivedDamageModifierEffect>();
        if (shield != null)
        {
            shield.EndEffect();
        }
        m_Caster.OnHitEnemy -= OnCasterHitAnEnemy;
    }
}
