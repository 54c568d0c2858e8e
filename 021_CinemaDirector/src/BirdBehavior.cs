/*
 * Behavior phase of the bird combo power. A ground-level AoE is centred where the caster stood at
 * initialisation, and a spawn coroutine keeps sending diving birds into it while time remains.
 * Each dive is its own coroutine: it plays a dive FX, waits, damages its enemy if it has one and
 * plays a hit sound. All coroutines are tracked so ManagePhaseDone can stop them and fade the loop
 * sound.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdBehavior : ComboPowerBehavior
{
    private BirdBehaviorData m_TypedData;
    private HitData m_HitData;

    private Vector3 m_SpawnPosition;

    private const float DIVE_DURATION = 2;

    private IEnumerator m_SpawnBirdsCoroutine;
    private List<IEnumerator> m_AttackCoroutines;

    private Vector3 m_DiveBirdOrientation;

    private AudioObject m_LoopSfx;
    private PlayingFX m_AoeFX;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as BirdBehaviorData;

        // Y is zeroed so the AoE FX and the enemy range query both use a ground point under the
        // caster.
        m_SpawnPosition = new Vector3(m_Caster.Position.x, 0, m_Caster.Position.z);

        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);

        m_AttackCoroutines = new List<IEnumerator>();
        m_SpawnBirdsCoroutine = SpawnBirds();

        if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPowerMech)
        {
            m_DiveBirdOrientation = Vector3.back;
        }
        else
        {
            m_DiveBirdOrientation = Vector3.forward;
        }
    }

    public override void ActivateEffects()
    {
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSFX, 1, 0);
        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_LoopSfx = null; });
        }

        m_AoeFX = PlayComboFX(m_TypedData.m_AoeFX, m_SpawnPosition, Vector3.zero, m_TypedData.m_Duration, m_TypedData.m_Duration - m_TypedData.m_AoeFXFade);
        StartCoroutine(m_SpawnBirdsCoroutine);
    }

    private IEnumerator SpawnBirds()
    {
        // The check runs once per pass, so a pass over many enemies can carry on after the
        // remaining time drops under m_AoeFXFade.
        while (m_RemainingTime - m_TypedData.m_AoeFXFade > 0)
        {
            List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_SpawnPosition, m_TypedData.m_AOERange);
            if (enemies != null && enemies.Count > 0)
            {
                for (int i = 0; i < enemies.Count; ++i)
                {
                    if (enemies[i].IsTargetable())
                    {
                        // Each targetable enemy gets its own dive, with m_DiveFrequence seconds
                        // between dives; untargetable enemies are skipped without waiting.
                        m_AttackCoroutines.Add(AttackEnemy(enemies[i]));
                        StartCoroutine(m_AttackCoroutines[m_AttackCoroutines.Count - 1]);
                        yield return new WaitForSeconds(m_TypedData.m_DiveFrequence);
                    }
                }
            }
            else
            {
                // With no enemies in range, a dive with no target is launched, followed by the
                // same wait.
                m_AttackCoroutines.Add(AttackEnemy(null));
                StartCoroutine(m_AttackCoroutines[m_AttackCoroutines.Count - 1]);
                yield return new WaitForSeconds(m_TypedData.m_DiveFrequence);
            }
        }
    }

    private IEnumerator AttackEnemy(CharacterController aEnemy)
    {
        bool hasEnemy = aEnemy != null;

        //Aoe from where the enemy was spotted. Entire aoe if no enemy. Maintain some Y
        Vector3 pos = hasEnemy ? aEnemy.Position : CombatEnemyUtil.GetRandomPositionAround(m_AoeFX.transform, m_TypedData.m_AOERange, 0f, 0.7f); 

        PlayingFX bird = PlayComboFX(m_TypedData.m_DiveFX, pos, m_DiveBirdOrientation, DIVE_DURATION);
        
        // Damage and the hit sound happen two thirds of a second into the two-second dive.
        yield return new WaitForSeconds(2f / 3f);

        if (aEnemy != null)
        {
            aEnemy.ReceiveHit(m_HitData);
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_HitSFX, bird.transform.position, 0, 500);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // StopAllCoroutines already halts the spawner and the dives; the list is then cleared and
        // nulled.
        StopAllCoroutines();

        if (m_AttackCoroutines != null)
        {
            for (int i = 0; i < m_AttackCoroutines.Count; i++)
            {
                StopCoroutine(m_AttackCoroutines[i]);
            }
            m_AttackCoroutines.Clear();
            m_AttackCoroutines = null;
        }

        if (m_LoopSfx != null)
        {
            // The loop sound fades over DIVE_DURATION, the same length as one dive.
            m_LoopSfx.FadeOut(DIVE_DURATION);
            m_LoopSfx = null;
        }
    }

}
