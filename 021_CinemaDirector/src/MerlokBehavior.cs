/*
 * Places a summoned presence at the combat zone centre, then pulses three damage waves at every
 * targetable enemy, healing the caster on each pulse. InitialisePhase positions it, starts the
 * loop sound and FX and builds the hit once; ActivateEffects starts the timed waves.
 * ManagePhaseDone only stops the loop sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MerlokBehavior : ComboPowerBehavior
{
    private AudioObject m_LoopSfx;
    private MerlokBehaviorData m_TypedData;
    private HitData m_HitData;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        CombatZone zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

        // Without a current combat zone, the position comes from the combat camera with ratio
        // (0.5, 0.5) and the argument 100.
        transform.position = zone != null ? zone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f,0.5f), 100f);
        m_TypedData = aPhaseData as MerlokBehaviorData;
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
        PlayingFX az = PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime+3f, m_RemainingTime);
		// The FX is turned toward the main camera once and is not re-aimed afterwards.
		az.transform.LookAt(UnityEngine.Camera.main.transform);
        // The hit is built once, so every wave deals the same hit.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_HitColor, m_PowerData.PowerColor);
    }

    public override void ActivateEffects()
    {
        StartCoroutine(MerlokBehaviorCoroutine());
    }

    private IEnumerator MerlokBehaviorCoroutine()
    {
        // There are exactly three waves; with the default 1 s delay and 1 s spacing they land at
        // 1, 2 and 3 s after ActivateEffects.
        yield return new WaitForSeconds(m_TypedData.m_DelayBeforeFirstWave);
        WaveEffect();

        yield return new WaitForSeconds(m_TypedData.m_TimeBetweenWave);
        WaveEffect();

        yield return new WaitForSeconds(m_TypedData.m_TimeBetweenWave);
        WaveEffect();
    }

    private void WaveEffect()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_PulseSfx, 1f, 0f);

        List<CharacterController> ennemiesInRange = CombatEnemyUtil.GetTargetableEnemyList();

        for (int i = 0; i < ennemiesInRange.Count; i++)
        {
            if (ennemiesInRange[i] != null && ennemiesInRange[i].IsTargetable())
            {
                ennemiesInRange[i].ReceiveHit(m_HitData);
            }
        }

        // The heal runs once per wave whether or not any enemy was hit, so m_PulseHealPercent (0.2
        // by default) is applied three times.
        m_Caster.Heal(m_TypedData.m_PulseHealPercent, m_PowerData.m_PowerElement, m_PowerData.PowerColor);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (m_LoopSfx != null)
        {
            // A cancelled phase cuts the loop at once; a normal end fades it over 0.5 s.
            m_LoopSfx.Stop(aIsPhaseCanceled ? 0f : 0.5f);
            m_LoopSfx = null;
        }
    }
}

public class MerlokBehaviorData : BehaviorPhaseData
{
    [Header("Vfx")]
    public RData m_ActivateFx;
    public Color m_HitColor = Color.yellow;

    [Header("Sfx")]
    public string m_LoopSfx = "MerlokLoop_SFX";
    public string m_PulseSfx = "MerlokPulse_SFX";

    [Header("Effect")]
    public float m_PulseHealPercent = 0.2f;
    public float m_TimeBetweenWave = 1f;
    public float m_DelayBeforeFirstWave = 1f;
}
