/*
 * Runs the prune juice power. Cast stores the typed data and starts the cast with UnleashPower as
 * its callback. UnleashPower starts a loop sound and an aura, then a coroutine drops five juices
 * at random intervals around the caster. Every juice gets the same hit data and the same gazed and
 * taunted collections, so state changed by one juice is seen by the power and the other juices.
 * After the last drop, a loop taunts enemies toward the nearest remaining juice every few seconds.
 * An exploding juice frees the enemies taunted toward it, and ManagePowerDone fades the juices,
 * ends damage over time, releases every taunt and fades the loop sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class PruneJuicePower : Power
{
    /// <summary>
    /// Number of juices dropped per cast.
    /// </summary>
    private const int	JUS_NUMBER                  = 5;
    private const float	FALLING_HEIGHT              = 10.0f;
    /// <summary>
    /// Random wait after each drop. Five drops take between 1.0 s (5 × 0.2) and 4.0 s (5 × 0.8)
    /// before the taunt loop starts.
    /// </summary>
    private const float	MIN_DELAY                   = 0.2f;
    private const float	MAX_DELAY                   = 0.8f;
    private const string TAUNT_ID                   = "Taunt";
    /// <summary>
    /// Seconds between taunt passes.
    /// </summary>
    private const float TAUNT_CHECK_FREQUENCE       = 3.0f;
    
	private PruneJuiceData m_TypedPowerData;

	private PlayingFX m_CasterAuraFX;
	private List<PruneJuice> m_PruneJuices;
    /// <summary>
    /// Enemies currently gassed, mapped to their gas FX. The same instance is handed to every
    /// PruneJuice, and enemies in it are never taunted.
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_GazedEnemies;
    /// <summary>
    /// Enemies this power has taunted. It is shared with each PruneJuice and is emptied by
    /// StopTauntEffect, OnDeathReached and ManagePowerDone.
    /// </summary>
    private List<CharacterController> m_TauntedEnemies;
    private HitData m_PruneJuiceHitData;
    private HitData m_PoisonHitData;

    private AudioObject   m_LoopSFX = null;

    public override void Cast()
    {
        // The typed data is cached before the cast so that UnleashPower and everything after it
        // can read it.
        m_TypedPowerData = mPowerData.SpecificData as PruneJuiceData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    override
    public void UnleashPower()
    {
        base.UnleashPower();

        // FX on caster
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX, 1.0f, 0.0f);

        if (m_LoopSFX != null)
        {
            // Clears the field once the sound finishes, so ManagePowerDone only fades a sound that
            // is still playing.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LoopSFX = null;
            });
        }

		// The aura lives for the power duration plus the particle fade time. Parenting it to the
		// caster makes it follow them.
		m_CasterAuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero,
            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_CasterAuraFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.Color_PruneJuice_Activate);
		m_CasterAuraFX.SetParent(mCaster.transform);
		
		StartCoroutine(DropPruneJuice());
    }

	private IEnumerator DropPruneJuice()
	{
		// The collections and hit data are created here, before any juice exists, because every
		// juice's Init receives these same instances.
		m_PruneJuices = new List<PruneJuice>();
        m_GazedEnemies = new Dictionary<CharacterController, PlayingFX>();
        m_TauntedEnemies = new List<CharacterController>();

        m_PruneJuiceHitData = new HitData(m_TypedPowerData.m_GazBaseDot, mCaster, mPowerData.m_PowerElement);
        m_PruneJuiceHitData.PowerColor = mPowerData.PowerColor;
        m_PruneJuiceHitData.AttackPowerPercent = m_TypedPowerData.m_GazDotAP;

        m_PoisonHitData = new HitData(m_TypedPowerData.m_PoisonBaseDot, mCaster, mPowerData.m_PowerElement);
        m_PoisonHitData.PowerColor = mPowerData.PowerColor;
        m_PoisonHitData.AttackPowerPercent = m_TypedPowerData.m_PoisonDotAP;

		for (int i = 0 ; i < JUS_NUMBER ; i++)
		{
            float randomDelay = 0.0f;

            // A random point may fall outside the arena. It is then replaced by the closest point
            // inside.
            Vector3 pos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, m_TypedPowerData.m_JuiceZoneRadius);

            if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(pos))
            {
                pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null,pos, 0.0f);
            }

            // The juice FX is spawned FALLING_HEIGHT (10) units above the chosen ground point.
            PruneJuice pruneJuice = PlayPowerFX(m_TypedPowerData.m_PruneJuiceFX, pos + Vector3.up * FALLING_HEIGHT, Vector3.zero, 0.0f, m_TypedPowerData.m_WaitingTimeFadeParticules).GetComponent<PruneJuice>();
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FallingSFX, pruneJuice.transform, 1.0f, 0.0f);

            // OnDeathReached is passed as a callback so a juice can hand back enemies it gasses
            // for cleanup on death.
            pruneJuice.Init(m_TypedPowerData, m_PruneJuiceHitData, m_PoisonHitData, m_GazedEnemies, m_TauntedEnemies,OnDeathReached);
            pruneJuice.JuiceExplosion += OnJuiceExplosion;
			m_PruneJuices.Add(pruneJuice);

            randomDelay = UnityEngine.Random.Range(MIN_DELAY, MAX_DELAY);
			yield return new WaitForSeconds(randomDelay);
		}

        // Taunting starts only after all five juices exist, so GetNearestTarget chooses among the
        // full set.
        StartCoroutine(TauntEnemyEffect());
	}

    private IEnumerator TauntEnemyEffect()
    {
        // Ends once every juice has exploded and been removed by OnJuiceExplosion.
        while (null != m_PruneJuices && m_PruneJuices.Count > 0)
        {
            TauntEnemy();

            yield return new WaitForSeconds(TAUNT_CHECK_FREQUENCE);
        }
    }

    private void TauntEnemy()
    {
        List<CharacterController> enemyList = CombatEnemyUtil.GetEnemyAliveListExcept();

        if (null != enemyList)
        {
            for (int i = 0 ; i < enemyList.Count ; i++)
            {
                // Only targetable enemies that are neither taunted nor gassed are taken. An enemy
                // that is already in the list is never taunted twice.
                if (enemyList[i].IsTargetable() && false == m_TauntedEnemies.Contains(enemyList[i]) && false == m_GazedEnemies.ContainsKey(enemyList[i]))
                {
                    m_TauntedEnemies.Add(enemyList[i]);
                    // The taunt lasts the power duration and aims at the transform of the juice
                    // nearest to this enemy.
                    enemyList[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof (TauntBehaviour), ECrowdControlPriority.BLIND, mPowerData.PowerColor, new object[]{ 1.0f, GetDuration(), GetNearestTarget(enemyList[i]).transform }));
                }
            }
        }
    }

    /// <summary>
    /// Linear scan that keeps the closest juice. For example, juices 4 and 2 units away give the
    /// second. It returns null when the list is empty.
    /// </summary>
    private PruneJuice GetNearestTarget(CharacterController aEnemy)
    {
        PruneJuice toReturn = null;
        float toReturnDistance = Mathf.Infinity;
        float dist;

        for (int i = 0 ; i < m_PruneJuices.Count ; i++)
        {
            dist = Vector3.Distance(aEnemy.transform.position, m_PruneJuices[i].transform.position);

            if (null != m_PruneJuices[i] &&  toReturnDistance > dist)
            {
                toReturn = m_PruneJuices[i];
                toReturnDistance = Mathf.Min(toReturnDistance, dist);
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Unsubscribes and pools the juice, then drops it from the list so the taunt loop and
    /// GetNearestTarget stop using it. Only enemies taunted toward this juice are released.
    /// </summary>
    private void OnJuiceExplosion(PruneJuice aPruneJuice)
    {
        aPruneJuice.JuiceExplosion -= OnJuiceExplosion;

        aPruneJuice.GetComponent<PlayingFX>().AddToPool();

        m_PruneJuices.Remove(aPruneJuice);

        StopTauntEffect(false, aPruneJuice);
    }

    /// <summary>
    /// Walks backward so RemoveAt does not skip entries. With aStopAll true the juice argument is
    /// ignored and may be null. Enemies without a TauntBehaviour stay in the list.
    /// </summary>
    private void StopTauntEffect(bool aStopAll, PruneJuice aPruneJuice)
    {
        if (null != m_TauntedEnemies)
        {
            for (int i = m_TauntedEnemies.Count - 1 ; i >= 0 ; i--)
            {
                TauntBehaviour taunt = m_TauntedEnemies[i].GetComponent<TauntBehaviour>();

                if (taunt != null)
                {
                    if (aStopAll || taunt.GetTarget() == aPruneJuice.transform)
                    {
                        taunt.OnInterrupted();
                        m_TauntedEnemies.RemoveAt(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public because it is handed to each PruneJuice. It does nothing unless the enemy is in the
    /// gassed map; otherwise it pools the gas FX, ends all status effects and forgets the enemy in
    /// both collections.
    /// </summary>
    public void OnDeathReached(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnDeathReached;

        if (null != m_GazedEnemies && m_GazedEnemies.ContainsKey(aEnemy))
        {
            PlayingFX   gazFX = null;

            m_GazedEnemies.TryGetValue(aEnemy, out gazFX);

            if (null != gazFX)
            {
                gazFX.AddToPool();
                gazFX = null;
            }

            aEnemy.EndAllStatusEffect();

            m_TauntedEnemies.Remove(aEnemy);

            m_GazedEnemies.Remove(aEnemy);
        }
    }

    /// <summary>
    /// Two passes: first unsubscribe and stop particle emission, then wait the fade time and pool.
    /// Only juices that still have an idle FX are pooled, and their idle FX reference is cleared.
    /// </summary>
    private IEnumerator FadeOut()
    {
        if (null != m_PruneJuices)
        {
            for (int i = 0; i < m_PruneJuices.Count; ++i)
            {
                m_PruneJuices[i].JuiceExplosion -= this.OnJuiceExplosion;

                if (m_PruneJuices[i].PruneJuiceIdleFX != null)
                {
                    MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_PruneJuices[i].PruneJuiceIdleFX.gameObject);
                    MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_PruneJuices[i].gameObject);
                }
            }
            yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
            for (int i = 0; i < m_PruneJuices.Count; ++i)
            {
                if (m_PruneJuices[i].PruneJuiceIdleFX != null)
                {
                    m_PruneJuices[i].PruneJuiceIdleFX.AddToPool();
                    m_PruneJuices[i].GetComponent<PlayingFX>().AddToPool();
                    m_PruneJuices[i].PruneJuiceIdleFX = null;
                }
            }
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Ends every DamageOverTimeEffect on every living enemy, whatever its source, plus any
    /// PruneJuiceTrailEffect.
    /// </summary>
    private void EndAllDamageOverTimeEffect()
    {
        List<CharacterController> aliveEnemies = CombatEnemyUtil.GetEnemyAliveListExcept();

        for (int i = 0 ; i < aliveEnemies.Count ; i++)
        {
            DamageOverTimeEffect[] dotList = aliveEnemies[i].GetComponents<DamageOverTimeEffect>();

            for (int j = 0 ; j < dotList.Length ; j++)
            {
                dotList[j].EndEffect();
            }

            PruneJuiceTrailEffect dotTE = aliveEnemies[i].GetComponent<PruneJuiceTrailEffect>();

            if (null != dotTE)
            {
                dotTE.EndEffect();
                dotTE = null;
            }
        }
    }

    /// <summary>
    /// Order matters. Death handlers are removed while the gassed map still exists, and taunts are
    /// interrupted before the taunted list is cleared. m_PruneJuices is kept so FadeOut can still
    /// walk it after its wait.
    /// </summary>
    override
    protected void ManagePowerDone(bool a_IsPowerCanceled)
    {
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FadeOut());

        if (null != m_GazedEnemies)
        {
            foreach (KeyValuePair<CharacterController, PlayingFX> entry in m_GazedEnemies)
            {
                entry.Key.DeathReached -= OnDeathReached;
            }
        }

        EndAllDamageOverTimeEffect();

        if (null != m_GazedEnemies)
        {
            m_GazedEnemies.Clear();
            m_GazedEnemies = null;
        }

        StopTauntEffect(true, null);

        if (null != m_TauntedEnemies)
        {
            m_TauntedEnemies.Clear();
            m_TauntedEnemies = null;
        }

        // Null once the completion callback has run.
        if(m_LoopSFX)
        {
            m_LoopSFX.FadeOut(2.0f);
        }
    }
}
