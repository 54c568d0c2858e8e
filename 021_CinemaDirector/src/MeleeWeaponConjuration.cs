/*
 * Conjures two phalanx formations that charge from opposite sides toward a point at the screen
 * centre, stunning the enemies they sweep and carrying them along. InitialisePhase places this
 * object, plays the caster aura and both formation FX, and starts Fadeout. Each CoroutineUpdate
 * moves the formations along m_PhalanxChargeSpeed and checks the enemies near them. Caught enemies
 * are stunned once and parented to a formation until Fadeout, their death or ManagePhaseDone
 * releases them. Near the end, impact FX play and the updates stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

public class MeleeWeaponConjuration : ComboPowerConjuration
{
    private MeleeWeaponConjurationData      m_TypedData;

    private Vector3                         m_RightStartPosition;
    private Vector3                         m_LeftStartPosition;
    private Transform                       m_RightFormation;
    private Transform                       m_LeftFormation;
    private bool                            m_ShouldUpdateFormations;
    private float                           m_ElapsedTime;

    private PlayingFX m_MechAuraFX;
    private List<CharacterController>   m_StunnedEnemies = new List<CharacterController>();

    private bool                            m_CanAdoptEnemies;
    private List<CharacterController>       m_AdoptedEnemies = new List<CharacterController>();

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as MeleeWeaponConjurationData;
        
        // The phalanx centre is the world point for screen ratio (0.5, 0.5) at 100 on the combat
        // camera, and both formations converge on it.
        transform.position = CombatEnemyUtil.GetWorldPositionByRatio(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100);
        
        GameAudioManager.Instance.Play2DSound(m_TypedData.m_PhalanxAppear_SFX);

        m_MechAuraFX = PlayComboFX(m_TypedData.m_MechCastingFX, m_Caster.Position, Vector3.zero, m_TypedData.m_PhalanxDuration + m_TypedData.m_PhalanxFadeoutDuration, m_TypedData.m_PhalanxDuration);
        m_MechAuraFX.SetFxColor(m_TypedData.m_MechCastingFXColors);
        // Parenting keeps the aura on the caster as it moves, and true preserves its world
        // position at the moment of parenting.
        m_MechAuraFX.transform.SetParent(m_Caster.transform, true);

        PlayingFX rightFx = PlayComboFX(m_TypedData.m_PhalanxFX, transform.position, Vector3.zero, m_TypedData.m_PhalanxDuration + m_TypedData.m_PhalanxFadeoutDuration, m_TypedData.m_PhalanxDuration);
        m_RightFormation = rightFx.transform;
        // With the default 12, the right formation starts 12 units along +x and the left one at
        // -12, facing the opposite way. The start positions are kept for the lerp in
        // UpdateFormation.
        m_RightFormation.localPosition += Vector3.right * m_TypedData.m_PhalanxChargeStartDistance;
        m_RightFormation.localRotation = Quaternion.LookRotation(Vector3.forward);
        m_RightStartPosition = m_RightFormation.localPosition;

        PlayingFX leftFx = PlayComboFX(m_TypedData.m_PhalanxFX, transform.position, Vector3.zero, m_TypedData.m_PhalanxDuration + m_TypedData.m_PhalanxFadeoutDuration, m_TypedData.m_PhalanxDuration);
        m_LeftFormation = leftFx.transform;
        m_LeftFormation.localPosition += Vector3.left * m_TypedData.m_PhalanxChargeStartDistance;
        m_LeftFormation.localRotation = Quaternion.LookRotation(Vector3.back);
        m_LeftStartPosition = m_LeftFormation.localPosition;

        m_ElapsedTime = 0;
        m_ShouldUpdateFormations = true;
        
        m_CanAdoptEnemies = true;
        
        // Fadeout ends adoption after m_PhalanxDuration, while CoroutineUpdate keeps moving the
        // formations until the impact.
        StartCoroutine(Fadeout());
    }

    private void AddStunnedEffect(CharacterController a_Enemy)
    {
        StunnedEffect l_StunnedEffect = a_Enemy.GetComponent<StunnedEffect>();

        if (l_StunnedEffect != null)
        {
            return;
        }

        // Enemies that already carry a StunnedEffect return above without being recorded, so
        // UpdateFormation tries them again on each update. A null result from AddStatusEffect also
        // records nothing.
        l_StunnedEffect = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);

        if (l_StunnedEffect != null)
        {
            StunnedEffectData l_StunnedEffectData = new StunnedEffectData();
            l_StunnedEffectData.m_Duration = m_TypedData.m_StunDuration;
            l_StunnedEffectData.m_Icon = EFX.STUNNED_FX;
            l_StunnedEffectData.m_StatusClass = typeof(StunnedEffect);
            l_StunnedEffectData.m_PowerColor = m_PowerData.PowerColor;
            l_StunnedEffectData.m_PowerElement = m_PowerData.m_PowerElement;
            l_StunnedEffect.Init(l_StunnedEffectData);

            m_StunnedEnemies.Add(a_Enemy);
        }
    }
    
    protected override void CoroutineUpdate()
    {
        if (m_ShouldUpdateFormations)
        {
            m_ElapsedTime += Time.deltaTime;
            // With the default 2 s, the ratio is 0.5 at 1 s, and the curve value there sets how
            // far each formation has closed in. Vector3.Lerp clamps that value to 0..1.
            float l_Ratio = m_ElapsedTime / m_TypedData.m_PhalanxDuration;

            UpdateFormation(m_RightFormation, m_RightStartPosition, l_Ratio);
            UpdateFormation(m_LeftFormation, m_LeftStartPosition, l_Ratio);
            
            // With defaults the threshold is 2.0 + 1.0 - 0.5 = 2.5 s. The impact FX play once, 3
            // units along each formation's own right axis, and clearing the flag ends all
            // formation updates.
            if (m_ElapsedTime > m_TypedData.m_PhalanxDuration + m_TypedData.m_PhalanxFadeoutDuration - m_TypedData.m_PhalanxHitFadeoutDuration)
            {
                PlayComboFX(m_TypedData.m_PhalanxImpactFX, m_RightFormation.position + m_RightFormation.right * 3, Vector3.zero, m_TypedData.m_PhalanxHitDuration + m_TypedData.m_PhalanxHitFadeoutDuration, m_TypedData.m_PhalanxHitDuration);
                PlayComboFX(m_TypedData.m_PhalanxImpactFX, m_LeftFormation.position + m_LeftFormation.right * 3, Vector3.zero, m_TypedData.m_PhalanxHitDuration + m_TypedData.m_PhalanxHitFadeoutDuration, m_TypedData.m_PhalanxHitDuration);

                m_ShouldUpdateFormations = false;
            }
        }
    }
    
    private void UpdateFormation(Transform aFormation, Vector3 aStartPosition, float aRatio)
    {
        Vector3 l_Position = Vector3.Lerp(aStartPosition, transform.position, m_TypedData.m_PhalanxChargeSpeed.Evaluate(aRatio));
        aFormation.localPosition = l_Position;
        
        CombatEnemyUtil.GetTargetableEnemyList().uForEach((CharacterController aCharacter) =>
        {
            // Only enemies strictly within 2 units on x and 6 units on z of the formation's world
            // position are caught.
            if (aCharacter.Position.x > aFormation.position.x - 2.0f)
            {
                if (aCharacter.Position.x < aFormation.position.x + 2.0f)
                {
                    if (aCharacter.Position.z > aFormation.position.z - 6.0f)
                    {
                        if (aCharacter.Position.z < aFormation.position.z + 6.0f)
                        {
                            if (!m_StunnedEnemies.Contains(aCharacter))
                            {
                                AddStunnedEffect(aCharacter);
                            }

                            // Parenting lets the formation carry the enemy along. The death
                            // subscription detaches the enemy and drops it from the list if it
                            // dies while carried.
                            if (m_CanAdoptEnemies && !m_AdoptedEnemies.Contains(aCharacter))
                            {
                                aCharacter.transform.SetParent(aFormation);
                                aCharacter.DeathReached += OnAdoptedEnemyDeath;
                                m_AdoptedEnemies.Add(aCharacter);
                            }
                        }
                    }
                }
            }
        });
    }

    private void OnAdoptedEnemyDeath(CharacterController aCharacter)
    {
        // Unsubscribing before detaching means this handler runs at most once per adoption.
        aCharacter.DeathReached -= OnAdoptedEnemyDeath;

        if (m_AdoptedEnemies.Contains(aCharacter))
        {
            aCharacter.transform.SetParent(null);
            m_AdoptedEnemies.Remove(aCharacter);
        }
    }

    private IEnumerator Fadeout()
    {
        // Every carried enemy is released once the charge time ends. Enemies reached after this
        // are still stunned but no longer carried.
        yield return new WaitForSeconds(m_TypedData.m_PhalanxDuration);

        m_CanAdoptEnemies = false;

        m_AdoptedEnemies.uForEach((CharacterController aCharacter) => 
        {
            aCharacter.DeathReached -= OnAdoptedEnemyDeath;
            aCharacter.transform.SetParent(null);
        });

        m_AdoptedEnemies.Clear();
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // StopAllCoroutines also stops Fadeout, so adopted enemies are released again below. Stuns
        // are ended here only on cancel; otherwise the stun effects are left in place.
        StopAllCoroutines();

        m_ShouldUpdateFormations = false;

        m_CanAdoptEnemies = false;

        if (aIsPhaseCanceled)
        {
            for (int i = 0; i < m_StunnedEnemies.Count; ++i)
            {
                if (m_StunnedEnemies[i] != null)
                {
                    StunnedEffect l_StunnedEffect = m_StunnedEnemies[i].GetComponent<StunnedEffect>();

                    if (l_StunnedEffect != null)
                    {
                        l_StunnedEffect.EndEffect();
                    }
                }
            }

            m_StunnedEnemies.Clear();
        }

        m_AdoptedEnemies.uForEach((CharacterController aCharacter) =>
        {
            aCharacter.DeathReached -= OnAdoptedEnemyDeath;
            aCharacter.transform.SetParent(null);
        });

        m_AdoptedEnemies.Clear();
    }
}
