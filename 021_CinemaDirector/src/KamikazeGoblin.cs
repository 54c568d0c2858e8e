/*
 * A goblin that closes on its target and blows itself up, built on the exploding-goblin base. The
 * idle and move updates hand off on the trigger distance: moving switches to idle when near, and
 * idle then calls GoKO, or returns to moving if the target is still far. SetupEnemy caches the
 * data and passes delay, radius, the explosion damage stat and the main renderer to
 * SetupExplosion.
 */
using BelmeZa;
using UnityEngine;

public class KamikazeGoblin : ExplodingGloblin
{
    private KamikazeGoblinData mData;

    private int mExplosionDamage;

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target != null)
        {
            float aDist = Vector3.Distance(transform.position, m_Target.transform.position);

            // With the default 2.5 trigger distance, a target 2.0 away triggers GoKO, and one 3.0
            // away sends the goblin back to MOVE.
            if (aDist < (GetData() as KamikazeGoblinData).ExplosionTriggerDist)
            {
                GoKO();
            }
            else
            {
                ChangeState(CHARACTER_STATE.MOVE);
            }
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
 
        if (m_Target != null)
        {
            float aDist = Vector3.Distance(transform.position, m_Target.transform.position);

            if (aDist < mData.ExplosionTriggerDist)
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
    }
    
    public void SpawnDust()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, this.transform.position, Vector3.forward, 1);
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mData = GetData() as KamikazeGoblinData;

        KamikazeGoblinVisualReference aVisualReference = VisualReference as KamikazeGoblinVisualReference;

        SetupExplosion(mData.ExplosionDelay, mData.ExplosionRadius, mExplosionDamage, aVisualReference.MainRenderer);
    }

    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        if (aHitData.Hitter != null)
        {
            // Turns the goblin to face whoever hit it; a hit with no hitter leaves its facing
            // unchanged.
            transform.LookAt(aHitData.Hitter.transform.position, Vector3.up);
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mExplosionDamage = GetEnemyStat("Explosion");
    }
}
