/*
 * Rains small bombs around this object during the behavior. SpawnBombs drops one bomb every
 * m_RainDelay from a fixed height and subscribes OnBombLanding to it. When a bomb touches the
 * ground, OnBombLanding pools it, plays an explosion and hits every targetable enemy in range.
 * m_Bombs tracks bombs in flight; each bomb is removed when it lands or after its FX lifetime. A
 * canceled phase pools all tracked bombs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;



public class ExplosionBehavior : ComboPowerBehavior
{
    const string APPEAR_SFX = "ExplosionBehavior_Appear_SFX";

    const float BOMB_FX_LIFETIME = 4f;

    ExplosionBehaviorData m_TypedData;

    HitData m_HitData;

    List<PlayingFX> m_Bombs;

    public ExplosionBehavior()
        : base()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ExplosionBehaviorData;

        m_Bombs = new List<PlayingFX>();

        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
        m_HitData.PowerColor = m_PowerData.PowerColor;
    }
    
    IEnumerator SpawnBombs()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, m_Caster.transform.position, 0, 500);

        // Spawning continues only while more than one delay is left; with 0.5 s, it stops once 0.5
        // s or less remain.
        while (m_RemainingTime > m_TypedData.m_RainDelay)
        {
            Vector3 spawnPos = CombatEnemyUtil.GetRandomPositionAround(transform, m_TypedData.m_RainRadius, 0, 0.7f);
            // The height is absolute, not relative to the ground under this object.
            spawnPos.y = m_TypedData.m_RainHeight;
            PlayingFX bomb = PlayComboFX(m_TypedData.m_SmallBombFX, spawnPos, Vector3.zero, BOMB_FX_LIFETIME, -1f);
            bomb.GetComponent<ExplosionBehaviorBomb>().OnGroundTouched += OnBombLanding;
            m_Bombs.Add(bomb);
            // Drops the bomb from tracking when its FX lifetime ends, even if it never landed.
            StartCoroutine(ForgetBombAfterLifetime(bomb));

            yield return new WaitForSeconds(m_TypedData.m_RainDelay);
        }
    }

    IEnumerator ForgetBombAfterLifetime(PlayingFX aBomb)
    {
        yield return new WaitForSeconds(BOMB_FX_LIFETIME);
        if (m_Bombs != null)
        {
            m_Bombs.Remove(aBomb);
        }
    }

    void OnBombLanding(ExplosionBehaviorBomb aBomb)
    {
        // Unsubscribing first makes sure each bomb explodes only once, even if it touches the
        // ground again.
        aBomb.OnGroundTouched -= OnBombLanding;
        // Enemies are gathered before the bomb is pooled, while its position still marks the
        // landing point.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(aBomb.transform.position, m_TypedData.m_ExplosionRange, null, (int)LayerMaskConstants.ENEMY);

        PlayingFX bomb = aBomb.GetComponent<PlayingFX>();
        if (bomb != null)
        {
            // The list is null after a canceled phase; a bomb still falling then is pooled without
            // tracking.
            if (m_Bombs != null)
            {
                m_Bombs.Remove(bomb);
            }
            bomb.AddToPool();
            bomb = null;
        }

        PlayComboFX(m_TypedData.m_SmallExplosionFX, aBomb.transform.position, Vector3.zero, 1f, -1f);

        for (int i = 0; i < enemies.Count; ++i)
        {
            if (enemies[i] != null && enemies[i].IsTargetable())
            {
                enemies[i].ReceiveHit(m_HitData);
            }
        }
    }

    public override void ActivateEffects()
    {
        StartCoroutine("SpawnBombs");
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("SpawnBombs");

        // On a normal end, bombs in flight keep their handler and still explode when they land.
        if (aIsPhaseCanceled)
        {
            if (m_Bombs != null)
            {
                for (int i = 0; i < m_Bombs.Count; ++i)
                {
                    m_Bombs[i].GetComponent<ExplosionBehaviorBomb>().OnGroundTouched -= OnBombLanding;
                    m_Bombs[i].AddToPool();
                    m_Bombs[i] = null;
                }
                m_Bombs.Clear();
                m_Bombs = null;
            }
        }
    }
}
