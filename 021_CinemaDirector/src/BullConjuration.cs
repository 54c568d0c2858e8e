/*
 * Runs the bull's conjuration phase. InitialisePhase builds one shared critical HitData, plays the
 * roar and activation effect, and starts an empty list of enemies already struck. Each
 * CoroutineUpdate asks for living enemies not in that list, records them and applies
 * AddSquashEffect, so every enemy is struck at most once per phase, including ones that appear
 * later. AddSquashEffect damages the enemy and then either refreshes this caster's existing squish
 * or adds a new one.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class BullConjuration : ComboPowerConjuration
{
    //******************************************************
    // Member

    private BullConjurationData m_TypedData;
    private HitData m_HitData;

    // Members

    private List<CharacterController> m_EnemyList;

    //******************************************************
    // Methods

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as BullConjurationData;

        // Damage is m_FlatDamage (500 by default) with m_DamageRatio as the attack power share,
        // and IsCrit is always set.
        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster as CharacterController, aPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedData.m_DamageRatio,
            PowerColor = m_PowerData.PowerColor,
            IsCrit = true
        };

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_RoarSfx);

        PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.Position, Vector3.zero, m_Duration, -1);

        m_EnemyList = new List<CharacterController>();
    }

    protected override void CoroutineUpdate()
    {
        CharacterController[] l_EnemyArray = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();

        for(int i = 0; i < l_EnemyArray.Length; i++)
        {
            // Null and dead entries are skipped and not recorded.
            if(l_EnemyArray[i] != null && !l_EnemyArray[i].IsDead())
            {
                m_EnemyList.Add(l_EnemyArray[i]);

                AddSquashEffect(l_EnemyArray[i]);
            }
        }
    }

    private void AddSquashEffect(CharacterController a_EnemyController)
    {
        FXStartColor l_FXColor = PlayComboFX(m_TypedData.m_ImpactFx, a_EnemyController.transform.position, Vector3.zero, m_TypedData.m_ImpactFxDuration, -1).GetComponentInChildren<FXStartColor>();
        l_FXColor.SetColor(m_TypedData.m_ImpactColor);

        a_EnemyController.ReceiveHit(m_HitData);

        // An enemy killed by the hit gets no squish effect.
        if (a_EnemyController.IsDead())
        {
            return;
        }

        SquishedEffect l_Squash = a_EnemyController.gameObject.GetComponent<SquishedEffect>();
        // Only a squish from this same caster is refreshed; one from another caster goes through
        // the AddStatusEffect path below.
        if (l_Squash != null && l_Squash.Caster == m_Caster)
        {
            l_Squash.Reset();
            return;
        }

        l_Squash = a_EnemyController.AddStatusEffect<SquishedEffect>(m_PowerData.PowerColor);
        if (l_Squash != null)
        {
            // Initialised only when AddStatusEffect returned an effect; the duration comes from
            // m_SquashDuration (5 s by default).
            StatusEffectData l_StatusData = new StatusEffectData();
            l_StatusData.m_StatusClass = typeof(SquishedEffect);
            l_StatusData.m_Duration = m_TypedData.m_SquashDuration;
            l_StatusData.m_PowerColor = m_PowerData.PowerColor;
            l_StatusData.m_PowerElement = m_PowerData.m_PowerElement;
            l_Squash.Init(l_StatusData as StatusEffectData);
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(m_Caster.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Clears and drops the list; InitialisePhase creates a fresh one, so the next use starts
        // with no struck enemies.
        if (m_EnemyList != null)
        {
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }
}
