/*
 * Casts the unicorn power: once the caster's cast completes, UnleashPower spawns unicorn FX at the
 * screen edges, each carrying a UnicornMightHitter whose hits feed OnEnemyKnockedUp. Each enemy is
 * handled once per cast. It is knocked up and crowd controlled, or taken straight to landing if
 * immune, and on landing it takes damage and drops memory bits. The three lists hold the
 * subscriptions and FX that ManagePowerDone unhooks and returns to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BelmeZa;

public class UnicornMightPower : Power
{
    private const string APP_SFX = "UnicornMight_Appear_SFX";
    private const string HIT_SFX = "UnicornMight_EnemyHit_SFX";
    private const string LAND_SFX = "UnicornMight_EnemyHitGround_SFX";

    private const float HIT_FX_DURATION = 1f;                      // seconds
    private const float OUTSIDE_START = 15;
    private const float MIN_SCREEN = 0.2f;
    private const float MAX_SCREEN = 0.8f;
    private const float BACKWARD_ANGLE = 180;
    private const string KNOCKED_ID = "FabulousKnockUp";
    private const string KNOCK_ENEMY_ID = "HitEnemiesUp";

    /// <summary>
    /// A single cached wait object is reused for every knock-up instead of being allocated per
    /// enemy.
    /// </summary>
    private WaitForSeconds m_Delay = new WaitForSeconds(0.5f);

    private UnicornMightData m_Data;
    private List<UnicornMightHitter> m_HitterList;
    private List<PlayingFX> m_HitterFXList;
    private List<CharacterController> m_HitEnemyList;
    private HitData m_HitData;
    
    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as UnicornMightData;
        // UnleashPower is handed to the caster as the callback, so the effect starts only when the
        // caster's cast completes.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The cast FX and unicorns live for the power duration plus the particle fade time.
        float fullDuration = GetDuration() + m_Data.m_WaitingTimeFadeParticules;
        m_HitData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
            {
                AttackPowerPercent = m_Data.m_AttackPercent,
                PowerColor = mPowerData.PowerColor
            };

        m_HitterFXList = new List<PlayingFX>();
        m_HitterList = new List<UnicornMightHitter>();
        m_HitEnemyList = new List<CharacterController>();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX);

        PlayingFX castFX = PlayPowerFX(m_Data.m_CastFX, mCaster.Position, 
            Vector3.zero, fullDuration, fullDuration - m_Data.m_WaitingTimeFadeParticules, false);
        
        castFX.SetFxColor(m_Data.m_CastFXColours);
        castFX.SetParent(mCaster.transform);

        Camera cam = GetHudCamera();
        bool dir = true;

        for (int i = 0; i < m_Data.m_NumOfUnicorns; i++)
        {
            // Random.Range with an int upper bound excludes 2, so each unicorn independently has
            // an even chance of starting at the right (1) or left (0) edge.
            dir = (UnityEngine.Random.Range(0, 2) == 1);
            // The vertical ratio is 0.2 + i * (0.8 / N). For example, with four unicorns the rows
            // sit at 0.2, 0.4, 0.6 and 0.8 of the screen height, at depth 100.
            Vector3 fxPos = CombatEnemyUtil.GetWorldPositionByRatio(cam, new Vector2(dir ? 1 : 0, MIN_SCREEN + (i * (MAX_SCREEN / m_Data.m_NumOfUnicorns))), 100);
            PlayingFX unicornFX = PlayPowerFX(m_Data.m_UnicornsFX, fxPos, Vector3.zero, fullDuration, -1, false);

            UnicornMightHitter handle = unicornFX.GetComponent<UnicornMightHitter>();
            // A unicorn starting at the right edge travels left and is turned 180 degrees to face
            // that way.
            handle.Init(dir ? Vector3.left : Vector3.right, m_Data.m_UnicornMoveSpeed);
            handle.OnEnemyHit += OnEnemyKnockedUp;

            if (dir)
                unicornFX.transform.Rotate(0, BACKWARD_ANGLE, 0);

            m_HitterList.Add(handle);
            m_HitterFXList.Add(unicornFX);
        }        
    }
	
	 private Camera GetHudCamera()
     {
        return MonoSingleton<CombatManager>.Instance.GetCombatHUD().m_ScreenCameras[0]; 
     }

    private void OnEnemyKnockedUp(CharacterController aKnockedUpEnemy)
    {
        // The list keeps an enemy from being hit again when several unicorns run into it.
        if (!m_HitEnemyList.Contains(aKnockedUpEnemy))
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, aKnockedUpEnemy.Position);
            m_HitEnemyList.Add(aKnockedUpEnemy);
            // The death handler removes the enemy from the list and unsubscribes itself.
            aKnockedUpEnemy.DeathReached += OnDeathReached;
            PlayPowerFX(m_Data.m_UnicornHitFX, aKnockedUpEnemy.Position, Vector3.zero, HIT_FX_DURATION, -1f, false);

            // Immune enemies skip the knock-up but still go through OnLanded with KNOCKED_ID, so
            // they still take the damage and drop loot.
            if (aKnockedUpEnemy.IsImmuneToCrowdControl)
            {
                OnLanded(aKnockedUpEnemy, KNOCKED_ID);
            }
            else
            {
                // Started by name, so KNOCK_ENEMY_ID must match the coroutine method's name.
                StartCoroutine(KNOCK_ENEMY_ID, aKnockedUpEnemy);
            }
        }
    }

    private IEnumerator HitEnemiesUp(CharacterController aHitEnemy)
    {
        aHitEnemy.KnockBack(Vector3.up, m_Data.m_KnockupStrength);
        aHitEnemy.GetCrowdControlled(new CrowdControlledInfo(KNOCKED_ID, typeof(KnockedInAirBehavior), 
            ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor, null));

        // Landing is detected through CrowdControlledBehaviorDone. OnLanded ignores any other
        // crowd-control ID.
        aHitEnemy.CrowdControlledBehaviorDone += OnLanded;

        yield return m_Delay;

        // After the half-second delay the enemy is pushed down with the same strength it was
        // lifted with.
        aHitEnemy.KnockBack(Vector3.down, m_Data.m_KnockupStrength);
    }

    private void OnLanded(CharacterController aFaller, string aCCID)
    {
        if (aCCID == KNOCKED_ID)
        {
            aFaller.CrowdControlledBehaviorDone -= OnLanded;
            PlayPowerFX(m_Data.m_ImpactFX, aFaller.Position, Vector3.zero, 1f, -1f, false);

            SpawnMemoryBits(aFaller);

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(LAND_SFX, aFaller.Position);
            aFaller.ReceiveHit(m_HitData);
        }
    }

    private void SpawnMemoryBits(CharacterController aEnemy)
    {
        EnemyData data = aEnemy.GetEnemyData();
        // Drops half of the enemy's MemoryBitDropMax at its position.
        MonoSingleton<LootManager>.Instance.SpawnMemoryBit(data.MemoryBitDropMax / 2, aEnemy.Position, null, false, true, true, "CombatGeneric");
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnDeathReached;
        m_HitEnemyList.Remove(aEnemy);
    }

    /// <summary>
    /// The null checks cover a call before UnleashPower has built the lists. The method unhooks
    /// death and hit handlers and returns every unicorn FX to the pool.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_HitEnemyList != null)
        {
            for (int i = 0; i < m_HitEnemyList.Count; i++)
            {
                m_HitEnemyList[i].DeathReached -= OnDeathReached;
            }

            m_HitEnemyList.Clear();
            m_HitEnemyList = null;
        }

        if (m_HitterList != null)
        {
            for (int i = 0; i < m_HitterList.Count; i++)
            {
                m_HitterList[i].OnEnemyHit -= OnEnemyKnockedUp;
            }

            m_HitterList.Clear();
            m_HitterList = null;
        }

        if (m_HitterFXList != null)
        {
            for (int i = 0; i < m_HitterFXList.Count; i++)
            {
                m_HitterFXList[i].AddToPool();
            }

            m_HitterFXList.Clear();
            m_HitterFXList = null;
        }
    }
}
