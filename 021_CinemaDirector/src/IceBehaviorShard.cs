/*
 * Defines one falling ice shard spawned by IceBehavior. Init builds its hit data and shoots it
 * straight down. Its first ground contact plays splatter effects and damages each enemy within the
 * splash radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceBehaviorShard : DirectProjectile
{
    public SphereCollider mCollider;
    const string SHARD_FALL_SFX = "IceBehaviorFall_SFX";
    const string SHARD_HIT_SFX = "IceBehaviorHit_SFX";

    /// <summary>
    /// Stops a second ground contact from repeating the splash. Init resets it, because the shard's
    /// effect object goes back to a pool.
    /// </summary>
    bool mHasHit;
    HitData mHitData;
    IceBehaviorData mData;
    
    public void Init(IceBehaviorData aData, GenericPowerData aPowerData, MechController aCaster)
    {                
        mHasHit = false;
        mData = aData;
        mHitData = new HitData(aData.m_FlatDamage, aCaster, aPowerData.m_PowerElement);
        mHitData.AttackPowerPercent = aData.m_AttackPowerPercent;
        mHitData.PowerColor = aPowerData.PowerColor;
        mHitData.IsCrit = true;

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SHARD_FALL_SFX, transform, 1f, 0.0f);

        Shoot(Vector3.down, aData.m_IceShardFallSpeed);
    }

    protected override void OnHit(Collider aOther)
    {           
        // Only ground-layer contacts count. Damage comes solely from the splash, not from touching
        // an enemy.
        if (aOther && aOther.gameObject.layer == LayerConstants.GROUND && !mHasHit)
        {
            mHasHit = true;
            KillShardFX();
            BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(SHARD_HIT_SFX, this.transform.position, 0, 500f);
            BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_SplatterFX, this.transform.position, Vector3.zero, 3f, "Power", 2f, false, false);
            HitEnemiesInRange();            
        }        
    }

    void HitEnemiesInRange()
    {
        // Each enemy in range receives the same HitData object and an impact effect at its
        // position.
        List<CharacterController> EnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, mData.m_SplashAOERange);
        for (int i = 0; i < EnemiesInRange.Count; i++)
        {
            EnemiesInRange[i].ReceiveHit(mHitData);
            BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ImpactFX, EnemiesInRange[i].Position, Vector3.zero, 2f, "Power", -1f, false, false);
        }
    }

    void KillShardFX()
    {        
        PlayingFX FXPlaying = GetComponent<PlayingFX>();

        if (FXPlaying)
        {
            // Hands the shard's PlayingFX back to the pool. Kill uses the same path.
            FXPlaying.AddToPool();
            FXPlaying = null;
        }
    }

    public override void Kill()
    {
        KillShardFX();
    }
}
