/*
 * A pooled effect zone that deals fire damage over time for a limited period and then stops
 * detecting collisions. It returns its effect object to the pool when the fight ends.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;


public class LavaTrail : EffectZone, IPoolableObject
{
    private LavaBeetleData m_Data;

    public void Init(LavaBeetleData aData, int aDamage, string aPoolGroupName, CharacterController aTrailOwner, EPowerColor aPowerColor = EPowerColor.NONE)
    {
        m_Data = aData;

        HitData lHit = new HitData(aDamage, aTrailOwner, null);
        lHit.PowerColor = aPowerColor;
        lHit.AttackPowerPercent = 0;
      
        DamageOverTimeData lData = new DamageOverTimeData()
        {
            HitFrequency = 2,
            m_StatusClass = typeof(FireTrailDamageOverTimeEffect),
            m_HitData = lHit
        };

        // Each Init appends another entry to the configured status list; only OnDestroy, or
        // ClearAllStatuses with m_ClearEffectOnDisable set, empties it.
        this.AddStatus(lData);

        // Stopping before starting restarts the damage timer when a pooled trail is initialised
        // again.
        StopCoroutine("WaitAndStopDmg");
        StartCoroutine("WaitAndStopDmg");

        // Removing before adding keeps a single OnFightDone subscription across repeated Init
        // calls.
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += this.OnFightDone;
    }

    IEnumerator WaitAndStopDmg()
    {
        yield return new WaitForSeconds(m_Data.m_PuddleDmgDuration);         

        // Disabling the sampler stops new collision detection once the damage window is over.
        m_CollisionSampler.enabled = false;
    }

    public override void OnDisable()
    { 
        // Unsubscribes only while the spawn manager instance exists.
        if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;
        }
        base.OnDisable(); 
    }

    void OnFightDone()
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;   
        PlayingFX lFX = GetComponent<PlayingFX>();

        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }

    /// <summary>
    /// While the trail is pooled, the timer is stopped, the fight subscription is dropped and
    /// collision detection is off; OnExitPool turns detection back on.
    /// </summary>
    public void OnEnterPool()
    {
        StopAllCoroutines();
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= this.OnFightDone;
        m_CollisionSampler.enabled = false;
    }

    public void OnExitPool()
    {
        m_CollisionSampler.enabled = true;
    }
}
