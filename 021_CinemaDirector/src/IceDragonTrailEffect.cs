/*
 * Specialises TrailEffect for the ice dragon: characters entering the trail are slowed and deal
 * less damage until they leave, and each trail segment later raises ice spikes that hit nearby
 * characters twice, on rising and on shattering. Init turns the duration into a trail end and a
 * later power end and schedules when dropping stops; CreateColliderFX gives each segment a capped
 * lifetime and starts its spike coroutine. Hit characters sit in two lists kept clear of the dead
 * by death handlers, and live FX are tracked until DestroyTrail pools them.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;


public class IceDragonTrailEffect : TrailEffect
{
    /// <summary>
    /// Raised once the number of finished shatters equals the current collider count.
    /// </summary>
    public event Action<IceDragonTrailEffect> OnFinalIceShatter;

    IceDragonData m_Data;
    IceDragonTrailEffectData m_TrailData;


    float m_TimeEndTrail;
    float m_TimeEndPower;

    float m_AttackModifier;
    float m_SpeedModifier;
    LayerMaskConstants m_HitMask;

    float m_MaxTrailSegmentLifetime;
    float m_TrailSingleFadeTime;

    List<CharacterController> m_HitBySpawnEnemies = new List<CharacterController>();
    List<CharacterController> m_HitByShatterEnemies = new List<CharacterController>();

    HashSet<PlayingFX> m_FXs = new HashSet<PlayingFX>();

    HitData m_SpikeSpawnHit;
    HitData m_SpikeShatterHit;

    int m_ShatterCount = 0;

    public override void Init(StatusEffectData aData)
    {
        m_Data = PowerUtil.GetPowerData(EPower.ICE_DRAGON).SpecificData as IceDragonData;
        m_TrailData = aData as IceDragonTrailEffectData;


        m_MinDistBetweenDrops = m_TrailData.m_MinDistBetweenDrops;
        m_DropFrequency = m_TrailData.m_DropFrequency;
        m_UseDistanceOnlyForColliderDrop = m_TrailData.m_OnlyUseDistanceForColliderDrop;
        m_MaxTrailSegmentLifetime = m_TrailData.m_MaxTrailSegmentLifetime;
        m_TrailSingleFadeTime = m_TrailData.m_TrailFXFadeTime;

        // Example: Time.time 100, duration 10 and fade 2 give power end 110 and trail end 108,
        // leaving the fade time between them.
        m_TimeEndPower = Time.time + m_TrailData.m_Duration;
        m_TimeEndTrail = m_TimeEndPower - m_Data.m_WaitingTimeFadeParticules;

        base.Init(aData);

        // Unsubscribes any death handlers still held in the hit lists before the lists are reused.
        ClearLists();

        m_SpeedModifier = m_TrailData.m_SpeedModifier;
        m_AttackModifier = m_TrailData.m_AttackModifier;

        m_HitMask = m_TrailData.m_HitLayer;


        m_SpikeSpawnHit = m_TrailData.m_SpikeRiseDamage;
        // Both spike hits are set to STRONG, whatever strength the power gave them.
        m_SpikeSpawnHit.HitStrength = EHitStrength.STRONG;

        m_SpikeShatterHit = m_TrailData.m_SpikeShatterDamage;
        m_SpikeShatterHit.HitStrength = EHitStrength.STRONG;

        // Example: trail end 108, Time.time 100 and a 1 second spike lead give a delay of 108 -
        // 100 - 1 = 7 seconds before dropping stops.
        StartCoroutine(StopDroppingCollidersAfterDelay(m_TimeEndTrail - Time.time - m_TrailData.m_TimeBeforeEndOfFXToSpawnSpike));
    }

    IEnumerator StopDroppingCollidersAfterDelay(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        StopDroppingColliders();
    }

    protected override PlayingFX CreateColliderFX()
    {
        float colliderDuration = GetDurationForColliderAndFX();

        //FX has it's own manager because we can't parent it to a trailcollider object since we need it to live after the collider is destroyed
        PlayingFX trailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TrailData.m_TrailSingleFX, transform.position, Vector3.zero, colliderDuration + m_TrailSingleFadeTime, "Power", colliderDuration);
        // Tracked so DestroyTrail can pool it, and untracked by FXAddedToPool if the pool takes it
        // first.
        trailFX.OnAddedToPool += FXAddedToPool;
        m_FXs.Add(trailFX);

        ParticleSystem[] parts = trailFX.GetComponentsInChildren<ParticleSystem>(true); //initial life time on all FXs is 2 at the moment because we 
                                                                                        //dont know the duration in their initialisation, so we have to manually set it here
        for (int i = 0; i < parts.Length; i++)
        {
            var ma = parts[i].main;
            ma.startLifetime = colliderDuration;
        }

        PlayingFX returnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, colliderDuration, "Power", colliderDuration);

        // A 5 second segment with a 1 second lead raises its spike after 4 seconds.
        StartCoroutine(DoSpikeAtPosAfterDelay(colliderDuration - m_TrailData.m_TimeBeforeEndOfFXToSpawnSpike, returnFX));

        return returnFX;
    }

    IEnumerator DoSpikeAtPosAfterDelay(float aDelay, PlayingFX aFX)
    {
        yield return new WaitForSeconds(aDelay);

        // Read once after the wait and reused for the shatter, so both hits land at the same spot.
        var colliderPos = aFX.transform.position;


        PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_IceSpikes, colliderPos, Vector3.forward, 3); //forward is specified so FX isn't rotated

        MonoSingleton<AudioManager>.Instance.PlaySound("Spawn_Spikes");

        fx.OnAddedToPool += FXAddedToPool;
        m_FXs.Add(fx);

        List<CharacterController> enemyHit;

        // A positive hit mask queries characters on those layers, otherwise enemies; both use the
        // fixed 2f range and pass the rise list.
        if (m_HitMask > 0)
        {
            enemyHit = CombatEnemyUtil.GetCharactersInRange(
                                                            colliderPos,
                                                            2f,
                                                            (int)m_HitMask,
                                                            m_HitBySpawnEnemies
                                                           );
        }
        else
        {
            enemyHit = CombatEnemyUtil.GetEnemiesInRange(
                                                         colliderPos,
                                                         2f,
                                                         m_HitBySpawnEnemies
                                                        );
        }

        HitEnemies(enemyHit, m_SpikeSpawnHit, m_HitBySpawnEnemies);



        yield return new WaitForSeconds(m_Data.m_DelayForShatterDamage);

        if (m_HitMask > 0)
        {
            enemyHit = CombatEnemyUtil.GetCharactersInRange(
                                                            colliderPos,
                                                            2f,
                                                            (int)m_HitMask,
                                                            m_HitByShatterEnemies
                                                           );
        }
        else
        {
            enemyHit = CombatEnemyUtil.GetEnemiesInRange(
                                                         colliderPos,
                                                         2f,
                                                         m_HitByShatterEnemies
                                                        );
        }

        HitEnemies(enemyHit, m_SpikeShatterHit, m_HitByShatterEnemies);
        m_ShatterCount++;

        // Example: with three colliders in mColliderList, the third shatter gives 3 - 3 = 0 and
        // raises OnFinalIceShatter if anyone subscribed.
        if (mColliderList.Count - m_ShatterCount == 0 && OnFinalIceShatter != null)
        {
            OnFinalIceShatter(this);
        }
    }

    /// <summary>
    /// Skips null or dead entries; a character hit by both rise and shatter is subscribed and
    /// recorded once per list.
    /// </summary>
    void HitEnemies(List<CharacterController> aEnemyHit, HitData aHitData, List<CharacterController> aEnemyListToAddTo)
    {
        for (int i = 0; i < aEnemyHit.Count; i++)
        {
            if (aEnemyHit[i] == null || aEnemyHit[i].IsDead()) 
                continue; // Just to be safe if someone calls this shenanigan in death sequence

            aEnemyHit[i].ReceiveHit(aHitData);
            aEnemyHit[i].DeathReached += EnemyDeath;
            aEnemyListToAddTo.Add(aEnemyHit[i]);
        }
    }


    /// <summary>
    /// Example: 8 seconds left with a cap of 5 gives 5, while a cap of 0 or less leaves 8. The
    /// value turns negative once the trail end has passed.
    /// </summary>
    float GetDurationForColliderAndFX()
    {
        float returnTimeLeft = m_TimeEndTrail - Time.time;

        if (m_MaxTrailSegmentLifetime > 0 && returnTimeLeft > m_MaxTrailSegmentLifetime)
        {
            returnTimeLeft = m_MaxTrailSegmentLifetime;
        }

        return returnTimeLeft;
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("IceDragon_Footstep_SFX", transform);
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // Entering applies the negated modifiers and leaving applies them unchanged, so a speed
        // modifier of 0.3 gives -0.3 then +0.3.
        aEnemy.ChangeMoveSpeed(-m_SpeedModifier, true);
        aEnemy.AddDealtDamageMultiplier(-m_AttackModifier);
    }

    void FXAddedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= FXAddedToPool;
        m_FXs.Remove(aFX);
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        aEnemy.ChangeMoveSpeed(m_SpeedModifier, true);
        aEnemy.AddDealtDamageMultiplier(m_AttackModifier);
    }
    
    protected override void EffectDone()
    {
        // The hit lists are emptied and their handlers removed before the base effect ends.
        ClearLists();

        base.EffectDone();
    }

    void ClearLists()
    {
        // Removes one subscription per list entry, matching the one HitEnemies added for it.
        for (int i = m_HitBySpawnEnemies.Count-1; i >=0; i--)
        {
            m_HitBySpawnEnemies[i].DeathReached -= EnemyDeath;
        }
        m_HitBySpawnEnemies.Clear();

        for (int i = m_HitByShatterEnemies.Count-1; i >=0; i--)
        {
            m_HitByShatterEnemies[i].DeathReached -= EnemyDeath;
        }
        m_HitByShatterEnemies.Clear();
    }

    void EnemyDeath(CharacterController aEnemy)
    {
        m_HitBySpawnEnemies.Remove(aEnemy);
        m_HitByShatterEnemies.Remove(aEnemy);
    }

    protected override void DestroyTrail()
    {
        // Iterates a copy: if pooling an FX raises OnAddedToPool, FXAddedToPool removes it from
        // m_FXs, which would change the set mid-loop.
        List<PlayingFX> fxList = m_FXs.ToList();

        for (int i = fxList.Count - 1; i >= 0; i--)
        {
            fxList[i].AddToPool();
        }

        fxList.Clear();
        m_FXs.Clear();

        base.DestroyTrail();
    }
}
