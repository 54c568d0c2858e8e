/*
 * Places a clock FX at the behaviour and deals damage on the clock's own animation events.
 * InitialisePhase builds a critical HitData carrying the tick FX and hit sound. ActivateEffects
 * spawns the clock and subscribes to the EventProxy found on it. Each "ClockTick" event hits every
 * enemy within the damage radius. ManagePhaseDone unsubscribes.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TimeBehavior : ComboPowerBehavior
{
    #region private attributes
    private TimeBehaviorData m_TypedData = null;
    private HitData m_HitData = null;
    private EventProxy m_ClockEventProxy = null;
    private const float END_OF_TIME = 1.0f;
    #endregion

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as TimeBehaviorData;

        this.m_HitData = new HitData(m_TypedData.m_FlatDamage, this.m_Caster, aPowerData.m_PowerElement)
        {
            AttackPowerPercent = this.m_TypedData.m_AttackPowerPercent,
            PowerColor = aPowerData.PowerColor,
            HitSoundName = m_TypedData.m_BehaviorHit_SFX,
            HitFX = this.m_TypedData.m_TickFX,
            FxPoolName = EPool.Power,
            IsCrit = true
        };
    }

    #region activate effects
    public override void ActivateEffects()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_BehaviorAppear_SFX);
        // Default timings give a 12 s lifetime (10 + 2) and 9 s (10 − END_OF_TIME) as the other
        // timing argument.
        PlayingFX lFX = PlayComboFX(m_TypedData.m_Clock_FX, this.transform.position, Vector3.zero,
            m_TypedData.m_BehaviorDuration + m_TypedData.m_BehaviorFadeoutDuration, m_TypedData.m_BehaviorDuration - END_OF_TIME);

        // Expects the first script referenced by the FX to be an EventProxy; otherwise the cast
        // yields null.
        m_ClockEventProxy = lFX.GetComponent<FXReference>().GetSpecificScript(0) as EventProxy;
        m_ClockEventProxy.OnAnimationEvent += OnClockTick;
    }

    public void OnClockTick(string aParameter)
    {
        // Other animation events are ignored.
        if (aParameter == "ClockTick")
        {
            List<CharacterController> lEnemies = CombatEnemyUtil.FindEnemiesInRange(this.transform.position, m_TypedData.m_ClockDamageRadius);

            for (int i = 0; i < lEnemies.Count; ++i)
            {
                lEnemies[i].ReceiveHit(m_HitData);
            }
        }
    }
    #endregion

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Guarded because ActivateEffects may not have run.
        if (this.m_ClockEventProxy != null)
        {
            this.m_ClockEventProxy.OnAnimationEvent -= OnClockTick;
        }
    }
}
