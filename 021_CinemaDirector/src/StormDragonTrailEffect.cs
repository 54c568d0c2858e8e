/*
 * A trail status effect that drops lightning-bolt orbs. Each new orb activates the one before it,
 * so the electric gates form a chain, and dropping stops once the maximum orb count is reached.
 * Enemies entering the trail are queued and hit by one coroutine every tick until a tick passes
 * with no new entries. When the effect ends, the orbs are destroyed and exploded one by one across
 * the explosion period, and only after the last one does the base effect finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BelmeZa;

public class StormDragonTrailEffect : TrailEffect
{
    StormDragonData m_Data;

    /// <summary>
    /// Enemies waiting for the next electrocute tick. The Contains check keeps each enemy in the
    /// list at most once per tick.
    /// </summary>
    List<CharacterController> m_HitterEnemyList = new List<CharacterController>();

    /// <summary>
    /// True while HitEnemies is running, so a new entry never starts a second copy.
    /// </summary>
    bool m_HittingEnemies = false;

    float m_ExplosionPeriod = 0;

    const string m_EffectName = "StormDragonElectrocute";

    StormDragonTrailEffectData m_TypedData;
    public override void Init(StatusEffectData aData)
    {
        m_Data = (PowerUtil.GetPowerData(EPower.STORM_DRAGON).SpecificData as StormDragonData);
        m_TypedData = aData as StormDragonTrailEffectData;

        m_ExplosionPeriod = m_TypedData.m_ExplosionPeriodDuration;

        // The drop interval is set before base.Init runs.
        m_DropFrequency = m_Data.m_DelayBetweenDrops;
        
        // Reset so that a second Init does not carry enemies or a running flag over from an
        // earlier use.
        m_HitterEnemyList.Clear();
        m_HittingEnemies = false;

        base.Init(aData);
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        int lNumberOfColliders = mColliderList.Count;

        // The newest dropped collider is the last one in the list.
        StormDragonLightningBolt lighningBolt = mColliderList[lNumberOfColliders - 1].GetComponent<StormDragonLightningBolt>();

        // The first orb has no predecessor. Each later drop links the previous orb to this one.
        if(lNumberOfColliders > 1)
        {
            StormDragonLightningBolt previousLightningBolt = mColliderList[lNumberOfColliders - 2].GetComponent<StormDragonLightningBolt>();
            previousLightningBolt.Activate(lighningBolt);
        }

        AudioManager.Instance.PlaySound("Orb_Dropped_SFX", this.transform);

        // Uses >= so dropping stops as soon as the count reaches the configured maximum.
        if(lNumberOfColliders >= m_Data.m_NbMaxOrbs)
        {
            StopDroppingColliders();
        }
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // Each enemy is queued once and hit on the next tick.
        if(!m_HitterEnemyList.Contains(aEnemy))
        {
            m_HitterEnemyList.Add(aEnemy);
        }

        if(!m_HittingEnemies)
        {
            StartCoroutine(HitEnemies());
        }
    }

    protected override void EffectDone()
    {
        // The explosion sequence runs on the CoroutineManager singleton, and base.EffectDone is
        // deferred until the sequence finishes.
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ExplodeOrbs());

        StopDroppingColliders();
    }

    IEnumerator ExplodeOrbs()
    {
        // Spreads the explosions evenly. For example, a 2 s period over 4 orbs gives 0.5 s between
        // them. With no orbs the wait is 0, which avoids dividing by zero.
        var timeBetweenExplosions = mColliderList.Count > 0 ? (m_ExplosionPeriod / mColliderList.Count) : 0;

        for (int i = 0; i < mColliderList.Count; ++i)
        {
            mColliderList[i].DestroyCollider();

            StormDragonLightningBolt orb = mColliderList[i].GetComponent<StormDragonLightningBolt>();
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, orb.transform.position, Vector3.zero);
            orb.Explode(m_Caster);

            AudioManager.Instance.PlaySound("StormDragon_Explode_SFX", orb.transform.position);

            // The wait also follows the last orb, so the whole sequence lasts the full explosion
            // period.
            yield return new WaitForSeconds(timeBetweenExplosions);
        }
        mColliderList.Clear();

        base.EffectDone();
    }

    IEnumerator HitEnemies()
    {
        // HitData is changed in place here, so these settings stay on m_ElectrocuteDamage for
        // later hits.
        m_HittingEnemies = true;

        HitData hitData = m_TypedData.m_ElectrocuteDamage;
        hitData.PowerColor = m_Data.GenericData.PowerColor;
        hitData.HitStrength = EHitStrength.WEAK;
        hitData.HitSoundName = "Sound_TODO";
        hitData.HitFX = m_Data.m_ElectrocuteFX;
        hitData.FxPoolName = "Power";

        // The outer loop repeats while enemies entered during the last wait. After a wait with no
        // new entries it exits and clears the flag, so the next entry starts a fresh coroutine.
        while (m_HitterEnemyList.Count > 0)
        {
            for (int i = 0; i < m_HitterEnemyList.Count; ++i)
            {
                m_HitterEnemyList[i].ReceiveHit(hitData);
            }
            m_HitterEnemyList.Clear();

            // Enemies that enter during this wait are hit on the next tick.
            yield return (new WaitForSeconds(m_Data.m_TrailTickFrequency));
        }

        m_HittingEnemies = false;
    }
}
