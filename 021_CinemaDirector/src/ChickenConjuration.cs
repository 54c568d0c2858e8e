/*
 * Runs the chicken's conjuration phase. InitialisePhase builds one stun description, plays the
 * birth effect, stuns every targetable enemy once and starts StartSFXTiming. StartSFXTiming plays
 * the fall, crack and rooster sounds in that order at fixed times, using m_SoundIndex as a step
 * counter. ManagePhaseDone resets the counter and stops the coroutine.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class ChickenConjuration : ComboPowerConjuration
{
    private ChickenConjurationData m_Data;
    private StatusEffectData m_ParalysisData;

    private const float SFX_FALL_TIMING = .1f;
    private const float SFX_EGG_CRACK_TIMING = .55f;
    private const float SFX_ROOSTER_TIMING = .80f;
    private int m_SoundIndex;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_Data = aPhaseData as ChickenConjurationData;
        // Must come before ParalyzeAllEnemies, which hands this one shared object to every stun
        // effect.
        m_ParalysisData = SetParalyzeData();

        PlayComboFX(m_Data.m_BirthFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - 1);

        ParalyzeAllEnemies();

        StartCoroutine("StartSFXTiming");
    }

    IEnumerator StartSFXTiming()
    {
        float l_SoundTimer = 0;

        while (true)
        {
            l_SoundTimer += Time.deltaTime;
            // Each step requires the previous index, so the order is fixed; a long first frame can
            // pass several thresholds at once, e.g. 0.6 s plays fall and crack in the same frame.
            if (m_SoundIndex == 0 && l_SoundTimer > SFX_FALL_TIMING)
            {
                m_SoundIndex = 1;
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Data.m_FallSFX, m_Caster.Position, 0, 500);
            }

            if (m_SoundIndex == 1 && l_SoundTimer > SFX_EGG_CRACK_TIMING)
            {
                m_SoundIndex = 2;
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Data.m_CrackSFX, m_Caster.Position, 0, 500);
            }
            if (m_SoundIndex == 2 && l_SoundTimer > SFX_ROOSTER_TIMING)
            {
                m_SoundIndex = 3;
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Data.m_RoostSFX, m_Caster.Position, 0, 500);
            }

            // After the rooster sound the loop keeps yielding until it is stopped.
            yield return null;
        }

    }

    private void ParalyzeAllEnemies()
    {
        // Only enemies in this list are stunned, once; enemies that arrive later are not touched
        // by this phase.
        var enemyArray = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemyArray.Count; i++)
        {
            // The cast relies on every listed enemy being an EnemyController.
            EnemyController e = enemyArray[i] as EnemyController;
            StunnedEffect l_Paralysis = e.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);
            // Unity's bool conversion skips a null or destroyed result.
            if (l_Paralysis)
            {
                l_Paralysis.Init(m_ParalysisData);
            }
        }
    }

    private StatusEffectData SetParalyzeData()
    {
        StatusEffectData l_StatusData = new StatusEffectData()
        {
            m_Duration = m_Data.m_ParalysisDuration,
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement
        };
        return l_StatusData;
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(m_Caster.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Reset so that a reused instance starts the sequence from the fall sound again.
        m_SoundIndex = 0;
        StopAllCoroutines();
    }
}
