/*
 * A short-lived decoy that stands idle and counts down its explosion timer. It then plays the KO
 * animation and explodes 1.5 s later. The blast gives a strong hit to hitable knight-layer
 * colliders within the explosion radius and returns the decoy to the pool. Explosion damage comes
 * from the "Explosion" enemy stat.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;
using static CharacterController;

public class SpiderFireshifterDecoy : EnemyController
{
    public enum SPIDER_FIRESHIFTER_DECOY_STATE
    {
        EXPLODING = 10
    }
    
    protected SpiderFireshifterDecoyData        m_Data;
    protected SpiderFireshifterDecoyVisualReference m_Ref;
    protected float                             m_ExplosionTimer;
    protected int                               m_ExplosionDamage;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SPIDER_FIRESHIFTER_DECOY_STATE.EXPLODING, 
            StateMachineGame.TypeActionState.OnEnter, OnEnterExplode);
        
        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data                          = GetEnemyData() as SpiderFireshifterDecoyData;
        m_Ref                           = VisualReference as SpiderFireshifterDecoyVisualReference;

        // Copied from data on every setup, so a reused pooled decoy gets a fresh countdown.
        m_ExplosionTimer                = m_Data.m_ExplosionTimer;
        LookAtTarget();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_ExplosionDamage               = GetEnemyStat("Explosion");
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        // Counts down only while idle. A 3 s timer means 3 s idle, then 1.5 s of KO animation, so
        // the blast comes about 4.5 s after spawn.
        m_ExplosionTimer                -= Time.deltaTime;
        if (m_ExplosionTimer <= 0)
        { 
            ChangeState(SPIDER_FIRESHIFTER_DECOY_STATE.EXPLODING);
        }
    }

    private void OnEnterExplode()
    {
        mAnimator.SetTrigger("KO");
        StartCoroutine(ExplodeAndDisappear());
    }

    private IEnumerator ExplodeAndDisappear()
    {
        // The wait lets the KO animation play before GoKO leads into OnEnterKO.
        yield return new WaitForSeconds(1.5f);
        GoKO();
    }

    /// <summary>
    /// Does not call the base KO. The decoy leaves the combat manager and the pool first, and the
    /// blast and effect then use its last position.
    /// </summary>
    protected override void OnEnterKO()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifterDecoy_Death_SFX");

        SpawnBlueprint();
        RemoveFromCombatManager();
        ReturnToPool(false);

        HitData explosionHit            = new(m_ExplosionDamage, this);
        explosionHit.HitStrength        = EHitStrength.STRONG;

        // Only knight-layer colliders are tested, and each hitable one receives the same hit
        // object.
        Collider[] colliders            = Physics.OverlapSphere(this.transform.position, m_Data.m_ExplosionRadius, (int)LayerMaskConstants.KNIGHT);
        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].GetComponent<HitableObject>() != null)
                colliders[i].GetComponent<HitableObject>().ReceiveHit(explosionHit);
        }

        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, m_Ref.m_ExplosionTransform.position,
            Vector3.zero, 1f);
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
