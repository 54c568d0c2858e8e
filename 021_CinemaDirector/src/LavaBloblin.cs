/*
 * Extends the pounding bloblin with a damaging fire trail and a flame on its body. It walks toward
 * its target until inside pound range, then idles facing it and pounds once a randomized countdown
 * drops below zero, after which a fresh countdown starts. The trail is created by a coroutine
 * after a delay, and both flames are detached and pooled when the enemy is knocked out.
 */
using UnityEngine;
using System.Collections;

using BelmeZa.CommonInterface;

using BelmeZa;

public class LavaBloblin : PoundingBloblin
{
    /// <summary>
    /// Filled in SetupEnemy from this object's component and the enemy data; the soft cast leaves
    /// mData null for any other data type.
    /// </summary>
    protected LavaBloblinVisualReference mVisualReference;
    protected LavaBloblinData mData;

    protected PlayingFX m_FireTrail;
    protected PlayingFX m_SelfFire;

    /// <summary>
    /// Seconds until the next pound is allowed, re-rolled at setup and on each pound.
    /// </summary>
    protected float mAttackCountDown = 0.0f;    
    /// <summary>
    /// Read from the "Fire_Trail" stat and handed to the trail's damage component.
    /// </summary>
    protected int mFireTrailDamage = 0;

    public enum LAVA_BLOBLIN_STATE
    {
        POUND_ATTACK = 10,
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mVisualReference = GetComponent<LavaBloblinVisualReference>();
        mData = GetEnemyData() as LavaBloblinData;

        StartCoroutine(CreateFireTrail());

        RandomizeAttackCountDown();

        // The pound duration comes from this enemy's data and the pound uses its regular damage
        // value.
        InitPoundingGoblin(mData.PoundDuration, Damage);
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();

        // Started once spawning ends and attached to the flame anchor at zero offset.
        m_SelfFire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_BLOBLIN_FIRE_LARGE, transform.position);
        m_SelfFire.transform.parent = mVisualReference.m_SelfFlameTransform;
        m_SelfFire.transform.localPosition = Vector3.zero;
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mFireTrailDamage = GetEnemyStat("Fire_Trail");
    }

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPoundAttack);       
        mStateMachine.AddState(LAVA_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitPoundAttack);      

        base.InitStateMachine();

        // Enters MOVE as soon as the states exist.
        ChangeState(CHARACTER_STATE.MOVE);
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        this.DecreaseCooldowns();


        // Without a target the distance is infinite, so it keeps moving.
        float distanceFromTarget = m_Target ? Vector3.Distance(transform.position, m_Target.transform.position) : Mathf.Infinity;

        // Being strictly inside range switches to idle, where the pound decision is made.
        if (distanceFromTarget < mData.m_PoundAttackRange)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }       
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        
        this.DecreaseCooldowns();

        this.LookAtTarget();

        // As in the move state, with no target the distance is infinite, so it returns to moving.
        float distanceFromTarget = m_Target ? Vector3.Distance(transform.position, m_Target.transform.position) : Mathf.Infinity;
    
        // Beyond range returns to moving; within range, including exactly at it, it pounds once
        // the countdown is negative.
        if (distanceFromTarget > mData.m_PoundAttackRange)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if(mAttackCountDown < 0.0f)
        {
            ChangeState(LAVA_BLOBLIN_STATE.POUND_ATTACK);
        }
    }

    private void OnEnterPoundAttack()
    {        
        // Re-rolled on entry so the next pound waits a fresh random interval.
        RandomizeAttackCountDown();

        PoundAttack();
    }    

    private void OnExitPoundAttack()
    {
        ReturnTargetFXToPool();
    }

    /// <summary>
    /// Detaches both flames before pooling so they leave this enemy's hierarchy, and clears the
    /// references so a second KO skips them.
    /// </summary>
    override protected void OnEnterKO()
    {
        if(m_FireTrail != null)
        {
            m_FireTrail.transform.parent = null;
            m_FireTrail.AddToPool();

            m_FireTrail = null;
        }

        if(m_SelfFire != null)
        {
            m_SelfFire.transform.parent = null;
            m_SelfFire.AddToPool();

            m_SelfFire = null;
        }

        base.OnEnterKO();     
    }

    void RandomizeAttackCountDown()
    {
        // A float between the min and max seconds, by default 0.5 to 1.0.
        mAttackCountDown = Random.Range(mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
    }

    void DecreaseCooldowns()
    {
        mAttackCountDown -= Time.deltaTime;
    }

    /// <summary>
    /// After the start delay, spawns the trail, parents it to the visual transform and sets up its
    /// damage with the hit frequency, the stat-based damage, the hit sound name and this object as
    /// owner. If no effect is returned, nothing more happens.
    /// </summary>
    IEnumerator CreateFireTrail()
    {
        yield return new WaitForSeconds(mData.FireTrailStartDelay);

        m_FireTrail = PlayEnemyFX(mData.FireTrail, transform.position, Quaternion.identity.eulerAngles);
        if (m_FireTrail != null)
        {
            m_FireTrail.transform.SetParent(VisualTransform);
            m_FireTrail.GetComponent<DamageTrail>().Init(
                mData.FireTrailHitFrequency, 
                -0.8f,
                mFireTrailDamage,
                1f,
                "LavaBloblin_Fire_Trail_Hit_SFX",
                gameObject);
        }        
    }
}
