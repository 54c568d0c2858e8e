/*
 * A bell dome that damages and knocks back nearby enemies when an enemy collides with it. Init
 * stores the data, builds the hit and subscribes OnBellRung to the collision sampler. Kill undoes
 * the subscription, disables the collider and plays the out animation. Bosses and elites are hit
 * at most once per cooldown, which m_CanHitBoss tracks and BossHitCooldown resets.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChromeBellDome : UnityBehaviour
{
    [HideInInspector]
    public Action<Vector3, int> OnDomeHit;
    [HideInInspector]
    public bool m_HasRung;

    const string OUT_TRIGGER = "to_out";
    const string HIT_TRIGGER = "On_Hit"; 

    /// <summary>
    /// Matches the BossHitCooldown method name, so StartCoroutine and StopCoroutine can start and
    /// stop it by this string.
    /// </summary>
    const string TIMER_ID = "BossHitCooldown";
    const float FX_DURATION = 1.5f;

    public CollisionSampler m_Sampler;
    public Animator m_Animator;
    public SphereCollider m_Collider;

    ChromeBellData m_Data;
    HitData m_HitData;
    int m_BellID;
    bool m_CanHitBoss;

    /// <summary>
    /// Built once in Init and reused by every cooldown run.
    /// </summary>
    WaitForSeconds m_BossHitDelay;

    public void Init(ChromeBellData aData, KnightController aCaster, int aID)
    {
        m_Data = aData;
        m_BellID = aID;
        m_CanHitBoss = true;
        m_BossHitDelay = new WaitForSeconds(m_Data.m_BossHitCooldownDuration);
        m_Collider.enabled = true;
        m_HasRung = false; 

        // Every ring uses the data's flat damage with the no-bells-rung attack percent.
        m_HitData = new HitData(m_Data.m_FlatDamage, aCaster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_NoBellsRungPercent,
            PowerColor = m_Data.GenericData.PowerColor
        };

        m_Sampler.OnCollisionStart += OnBellRung;
    }
        
    void OnBellRung(GameObject aRinger)
    {
        // Only colliders on the enemy layer ring the bell.
        if(aRinger.layer == LayerConstants.ENEMY)
        {
            List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_IndvBellRange);
            EnemyController enemy = null;
            // Saved before the loop, because the loop may clear m_CanHitBoss on the first boss it
            // finds.
            bool couldHitBoss = m_CanHitBoss;

            for (int i = 0; i < enemies.Count; ++i)
            {
                enemy = enemies[i] as EnemyController;
                // Every enemy in range is pushed directly away from the dome center.
                enemy.KnockBack(enemy.Position - transform.position, m_Data.m_BellKnockbackStr);
                if (enemy.IsBoss || enemy.IsElite)
                {
                    // The first boss or elite found clears the flag and starts the timer, so later
                    // ones in the same ring or cooldown are skipped.
                    if (m_CanHitBoss)
                    {
                        m_CanHitBoss = false;
                        StartCoroutine(TIMER_ID);
                        enemy.ReceiveHit(m_HitData);
                    }
                }
                else
                {
                    enemy.ReceiveHit(m_HitData);
                }
            }

            if (OnDomeHit != null)
            {
                m_HasRung = true;
                // Only the last enemy in the loop decides this. For a boss the flag as it was
                // before the loop decides whether the trigger and callback fire.
                if (enemy.IsBoss || enemy.IsElite)
                {
                    if (couldHitBoss)
                    {
                        m_Animator.SetTrigger(HIT_TRIGGER);
                        OnDomeHit(transform.position, m_BellID);
                    }
                }
                else
                {
                    m_Animator.SetTrigger(HIT_TRIGGER);
                    OnDomeHit(transform.position, m_BellID);
                }
            }

            enemy = null;
            enemies.Clear();
            enemies = null;
        }
    }

    IEnumerator BossHitCooldown()
    {
        yield return m_BossHitDelay;
        m_CanHitBoss = true;
    }

    public void Kill()
    {
        // Stopping the cooldown keeps it from changing the flag after the dome is killed.
        StopCoroutine(TIMER_ID);
        m_Collider.enabled = false;
        m_CanHitBoss = true;

        m_Sampler.OnCollisionStart -= OnBellRung;
        m_Animator.SetTrigger(OUT_TRIGGER);
    }
}
