/*
 * A beetle enemy that chases its target, claws it when close, then backs away before chasing
 * again. It adds ATTACK and INSECT_SENSES states to the base state machine. The methods
 * OnLavaBeetleAttackEnd, OnInsectSenseEnd and OnHurtEnd move it out of attack, retreat and hurt.
 * On KO it spawns a death effect with its collider off. After four seconds it arms that effect's
 * lava trail with the beetle's data and damage, then returns itself to the pool.
 */
using static StateMachineGame;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class LavaBeetle : RotatingEnemy
{
    public enum LAVA_BEETLE_STATE
    {
        /// <summary>
        /// Numbering starts at 10, so ATTACK is 10, INSECT_SENSES is 11 and POOL is 12.
        /// </summary>
        ATTACK = 10,
        INSECT_SENSES,
        POOL,
    }

    /// <summary>
    /// Base attack range, scaled by transform.localScale.x when it is checked: a beetle at scale
    /// 1.5 attacks within 5.4 units.
    /// </summary>
    private const float DISTANCE_TO_ATTACK = 3.6f;
    protected LavaBeetleData mData;
    protected GameObject mDeathFXGO;
    protected LavaTrail mLavaTrail;
    private float m_AnimatorAttackSpeed;
    /// <summary>
    /// Defaults to 1, so OnExitAttack and OnEnterPool restore a normal speed even if no attack has
    /// saved one yet.
    /// </summary>
    private float m_AnimatorPreAttackSpeed = 1;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_BEETLE_STATE.ATTACK, TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(LAVA_BEETLE_STATE.ATTACK, TypeActionState.OnExit, OnExitAttack);
        mStateMachine.AddState(LAVA_BEETLE_STATE.INSECT_SENSES, TypeActionState.OnEnter, OnEnterInsectSense);
        mStateMachine.AddState(LAVA_BEETLE_STATE.INSECT_SENSES, TypeActionState.FixedUpdate, OnUpdateInsectSense);

        base.InitStateMachine();
    }

    protected override void OnEnterMoving()
    {
        mAnimator.SetBool("IsRunning", true);
    }

    protected override void OnExitMoving()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mData = GetEnemyData() as LavaBeetleData;
        // Copied once at setup; OnEnterAttack applies it to the animator.
        m_AnimatorAttackSpeed = mData.m_AnimatorAttackSpeed;
    }

    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();
        mAnimator.SetBool("IsIdle", true);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target == null)
        {
            return;
        }

        // Any target sends the beetle straight to chasing; with none it stays idle.
        ChangeState(CHARACTER_STATE.MOVE);
    }

    protected override void OnEnterHurt()
    {
        mAnimator.SetBool("IsRunning", false);
        base.OnEnterHurt();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        // A set move destination is chased instead of the target, and the distance is measured to
        // that destination, yet attacking still needs a target to exist.
        if (HasMoveDest)
        {
            MoveTowards(MoveDestination, false, false);

            float aDist = Vector3.Distance(transform.position, MoveDestination);
            if (m_Target)
            {
                if (aDist < DISTANCE_TO_ATTACK * transform.localScale.x)
                {
                    ChangeState(LAVA_BEETLE_STATE.ATTACK);
                }
            }
        }
        else if (m_Target != null)
        {
            MoveTowards(m_Target.transform.position, false, false);

            float aDist = Vector3.Distance(transform.position, m_Target.transform.position);
            if (aDist < DISTANCE_TO_ATTACK * transform.localScale.x)
            {
                ChangeState(LAVA_BEETLE_STATE.ATTACK);
            }
        }
    }

    protected void OnEnterAttack()
    {
        // Saves the current animator speed so OnExitAttack can restore it; with the default 1.5
        // the attack animation plays 50% faster.
        m_AnimatorPreAttackSpeed = mAnimator.speed;
        mAnimator.speed = m_AnimatorAttackSpeed;
        mAnimator.SetTrigger("Attack");
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaBeetle_Attack_SFX", transform);
    }

    protected void OnExitAttack()
    {
        mAnimator.speed = m_AnimatorPreAttackSpeed;
    }

    private void OnLavaBeetleAttackEnd()
    {
        // The impact effect plays at the claw, aligned with the target's forward. The hit sound
        // plays only if the claw sampler touches the target, while MeleeHit is applied through the
        // same sampler either way.
        MonoSingleton<FXManager>.Instance.PlayFX(mData.m_AttackImpact, (VisualReference as LavaBeetleVisualReference).ClawImpact.position, m_Target.transform.forward, 1);

        CollisionSampler aCollisionSampler = (VisualReference as LavaBeetleVisualReference).ClawCollisionSampler;

        if (aCollisionSampler.IsCollidingWith(m_Target.gameObject))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("LavaBeetle_Attack_Hit", transform.position);
        }

        MeleeHit(aCollisionSampler, Damage);

        // Every finished attack enters INSECT_SENSES, the backing-away step.
        ChangeState(LAVA_BEETLE_STATE.INSECT_SENSES);
    }

    protected void OnEnterInsectSense()
    {
        mAnimator.SetTrigger("InsectSense");
    }

    protected void OnUpdateInsectSense()
    {
        LookAtTarget();

        // Destination lies 4 units straight away from the target and is then clamped into the
        // arena. For example, beetle at (0,0,0) and target at (2,0,0) give (-4,0,0) before
        // clamping; this runs in FixedUpdate.
        Vector3 aDirection = transform.position - m_Target.transform.position;        
        Vector3 aDestination = transform.position + (aDirection.normalized * 4);

        aDestination = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(this.GetComponent<Collider>(), aDestination, 0);

        MoveTowards(aDestination, false, false);
    }

    protected void OnInsectSenseEnd()
    {
        ChangeState(CHARACTER_STATE.MOVE);
    }
    
    private void OnHurtEnd()
    {
        ChangeState(CHARACTER_STATE.MOVE);
    }

    protected override void OnEnterKO()
    {
        mDeathFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_Death, this.transform.position, m_Target.transform.position, 14, "CombatSpecific").gameObject;
        // The puddle's collider stays off until WaitForDeath enables it, so it deals no damage
        // during the death animation.
        mDeathFXGO.GetComponent<Collider>().enabled = false;
        mLavaTrail = mDeathFXGO.GetComponent<LavaTrail>();

        mAnimator.SetTrigger("KO");

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform);

        StartCoroutine(WaitForDeath());

        base.OnEnterKO();
    }

    protected IEnumerator WaitForDeath()
    {
        yield return new WaitForSeconds(4f);

        // After four seconds the trail gets the beetle's data and damage, and its collider is
        // enabled. Then status effects end and the beetle goes back to the pool.
        mLavaTrail.Init(mData, Damage, "CombatSpecific", this);
        mDeathFXGO.GetComponent<Collider>().enabled = true;
        EndAllStatusEffect();
        ReturnToPool(true);
    }

    /// <summary>
    /// Overridden empty, so a cutscene leaves an attack in progress alone.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
    }

    public override void OnEnterPool()
    {
        // Restores the speed saved at attack entry, so a beetle pooled mid-attack does not keep
        // the faster speed when reused.
        mAnimator.speed = m_AnimatorPreAttackSpeed;
        base.OnEnterPool();
    }

    /// <summary>
    /// Supplies the beetle data to the RotatingEnemy base; it is null until SetupEnemy runs.
    /// </summary>
    protected override RotatingEnemyData RotatingEnemyData
    {
        get { return mData; }
    }
}
