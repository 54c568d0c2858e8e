/*
 * Runs the water behaviour phase. ActivateEffects starts a coroutine that waits m_WaveStartDelay
 * and then spawns the tsunami FX at the combat zone centre. It hands the FX's WaterBehaviorTsunami
 * the slow data built by SetSlowData and plays a wave sound attached to the FX. ManagePhaseDone
 * stops the coroutine, so a phase that ends during the delay spawns no wave.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class WaterBehavior : ComboPowerBehavior
{
    #region

    private WaterBehaviorData mData;
    /// <summary>
    /// Seconds subtracted from the phase duration for the FX's last argument and for the sound's
    /// length.
    /// </summary>
    private const float ANIM_WAVE_FADEOUT = 0.75f;
    private PlayingFX mTsunamiFX;

    private WaitForSeconds mWaveDelay;
    #endregion

    #region Comb Power methods

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as WaterBehaviorData;
        // The wait object is cached here so each coroutine run reuses it.
        mWaveDelay = new WaitForSeconds(mData.m_WaveStartDelay);
    }

    private ChangeMoveSpeedEffectData SetSlowData()
    {
        ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = mData.m_SlowDuration,
            m_StatusClass = typeof(ChangeMoveSpeedEffect),
            m_PowerColor = m_PowerData.PowerColor,
            SpeedMultiplier = PowerUtil.GetEffect(mData.m_SlowRatio, m_PowerData.PowerColor),
            m_StatusEffectFX = mData.m_SlowFX,
            m_PoolName = "Power"
        };

        return data;
    }

    public override void ActivateEffects()
    {
        StartCoroutine("DelayWaveStart");
    }

    IEnumerator DelayWaveStart()
    {
        yield return mWaveDelay;

        Vector3 arenaCenter = m_Caster.Position;
        try
        {
            arenaCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        }
        catch { }
        mTsunamiFX = PlayComboFX(mData.m_TsunamiFX, arenaCenter, Vector3.zero, m_Duration, m_Duration - ANIM_WAVE_FADEOUT);
        // The tsunami prefab must hold a WaterBehaviorTsunami somewhere in its children.
        mTsunamiFX.GetComponentInChildren<WaterBehaviorTsunami>().Init(mData, SetSlowData(), m_Caster, m_PowerData);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_WaveSFX, mTsunamiFX.transform, 1, m_Duration - ANIM_WAVE_FADEOUT);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("DelayWaveStart");
    }
    #endregion
}
