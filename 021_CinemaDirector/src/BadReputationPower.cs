/*
 * Marks the enemy nearest the caster with a thumb effect that hits it again and again. When a
 * marked enemy dies it explodes, damaging enemies within the explode radius, and half a second
 * later it marks the targetable, unmarked enemies that were near it, so the mark chains through a
 * group. Cast stores the typed data that UnleashPower and every later step read, so it must run
 * first. m_ThumbedEnemiesDict links each marked enemy to its thumb FX and is the shared record of
 * live marks. The power ends early when it finds no enemy or when the last mark is removed, and
 * ManagePowerDone releases any marks that remain.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using Object = UnityEngine.Object;

public class BadReputationPower : Power
{
    BadReputationData m_TypedPowerData;

    /// <summary>
    /// Keys are marked enemies and values their thumb FX; a new dictionary is created in each
    /// UnleashPower.
    /// </summary>
    Dictionary<EnemyController, PlayingFX> m_ThumbedEnemiesDict;

    /// <summary>
    /// Both hit records are built once per unleash, and the same thumb record is handed to every
    /// ThumbDown.
    /// </summary>
    HitData m_ThumbHitData;
    HitData m_ExplosionHitData;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BadReputationData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, mCaster.transform.position);

        m_ThumbedEnemiesDict = new Dictionary<EnemyController, PlayingFX>();

        m_ThumbHitData = new HitData(m_TypedPowerData.m_BaseDotDamage, mCaster, mPowerData.m_PowerElement);
        m_ThumbHitData.PowerColor = mPowerData.PowerColor;
        m_ThumbHitData.AttackPowerPercent = m_TypedPowerData.m_DotAP;
        m_ExplosionHitData = new HitData(m_TypedPowerData.m_BaseExplosionDamage, mCaster, mPowerData.m_PowerElement);
        m_ExplosionHitData.PowerColor = mPowerData.PowerColor;
        m_ExplosionHitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAP;
        // The floor effect gets the duration plus the fade wait, then the bare duration; for
        // example, a 6 s power with a 1 s fade passes 7 and then 6.
        PlayPowerFX(m_TypedPowerData.m_FloorImpactFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
        if(enemy != null)
        {
            EnemyController enemyController = enemy.GetEnemyController();
            // This death subscription drives the chain, and ManagePowerDone removes it for each
            // enemy still in the dictionary.
            enemyController.DeathReached += OnDeathReached;

            PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ThumbFX, mCaster.transform.position, Vector3.zero, 0f);
            fx.GetComponent<ThumbDown>().Init(m_TypedPowerData, enemyController, m_ThumbHitData);

            m_ThumbedEnemiesDict.Add(enemyController, fx);
        }
        else
        {
            // With nothing to mark, the power ends itself after 0.5 s.
            StartCoroutine("WaitAndKillPower");
        }
    }

    IEnumerator WaitAndKillPower()
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    void OnDeathReached(CharacterController aEnemy)
    {
        // Unsubscribes at once so this handler does not run again for the same enemy.
        aEnemy.DeathReached -= OnDeathReached;

        EnemyExplode(aEnemy);

        // Nearby enemies are gathered at the moment of death, before SpawnThumbs waits 0.5 s, so
        // enemies that arrive during the wait are not marked.
        StartCoroutine(SpawnThumbs(aEnemy, CombatEnemyUtil.GetEnemiesInRangeExcept(aEnemy.transform.position, m_TypedPowerData.m_ExplodeRadius, null)));
    }

    void EnemyExplode(CharacterController aEnemy)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ExplosionSFX, aEnemy.transform.position);
        PlayPowerFX(m_TypedPowerData.m_ExplosionFX, aEnemy.transform.position, Vector3.zero, 1f);
        ApplyExplosionDamage(aEnemy);
    }

    void ApplyExplosionDamage(CharacterController aEnemy)
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRangeExcept(aEnemy.transform.position,
                                                                                    m_TypedPowerData.m_ExplodeRadius,
                                                                                    null);
        // Every enemy returned gets the same explosion hit record.
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].ReceiveHit(m_ExplosionHitData);
        }
    }

    IEnumerator SpawnThumbs(CharacterController aEnemy, List<CharacterController> enemies)
    {
        yield return new WaitForSeconds(0.5f);
        
        // A missing or empty list spreads nothing; the power ends below only if no mark is left.
        if (enemies == null || enemies.Count == 0)
        {
            enemies = new List<CharacterController>();
        }

        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyController enemy = enemies[i] as EnemyController;
            // Marked enemies are skipped so the dictionary never gets a duplicate key, which Add
            // would reject with an exception.
            if (enemy.IsTargetable() && !IsEnemyAlreadyThumbed(enemy))
            {
                enemy.DeathReached += OnDeathReached;

                PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ThumbFX, enemy.transform.position, Vector3.zero, 0f);
                fx.GetComponent<ThumbDown>().Init(m_TypedPowerData, enemy, m_ThumbHitData);

                m_ThumbedEnemiesDict.Add(enemy, fx);
            }
        }
        // The dead enemy's thumb is removed only after the new marks are added, so the count below
        // is zero only when nothing new was marked and no other mark is alive.
        DestroyThumbOnEnemy(aEnemy.GetEnemyController());
        if(m_ThumbedEnemiesDict.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    bool IsEnemyAlreadyThumbed(EnemyController aEnemy)
    {
        return m_ThumbedEnemiesDict.ContainsKey(aEnemy);
    }

    void DestroyThumbOnEnemy(EnemyController aEnemy)
    {
        PlayingFX thumbFx;
        // TryGetValue makes this do nothing for an enemy that holds no mark.
        if(m_ThumbedEnemiesDict.TryGetValue(aEnemy, out thumbFx))
        {
            // Stops the thumb's movement coroutines before its FX goes back to the pool.
            thumbFx.GetComponent<ThumbDown>().OnAddToPool();
            thumbFx.AddToPool();
            m_ThumbedEnemiesDict.Remove(aEnemy);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops a pending WaitAndKillPower or SpawnThumbs so neither runs after the power ends.
        StopAllCoroutines();
        
        // The dictionary exists only after UnleashPower has run.
        if (m_ThumbedEnemiesDict != null)
        {
            if (m_ThumbedEnemiesDict.Count > 0)
            {
                foreach (KeyValuePair<EnemyController, PlayingFX> thumb in m_ThumbedEnemiesDict)
                {
                    // Removing the callbacks keeps later deaths from triggering explosions for a
                    // finished power.
                    thumb.Key.DeathReached -= OnDeathReached;
                    thumb.Value.AddToPool();

                    ThumbDown thumbDownSc = thumb.Value.GetComponent<ThumbDown>();
                    if (thumbDownSc != null){ thumbDownSc.OnAddToPool(); }
                }

            }
            m_ThumbedEnemiesDict.Clear();
        }
    }
}
