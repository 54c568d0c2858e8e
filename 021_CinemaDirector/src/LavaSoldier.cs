/*
 * Melee enemy that chases its target and attacks on timers rather than on range checks. Two
 * coroutines count down a random normal-attack delay and a fixed charged-attack delay; each forces
 * its attack state when it reaches zero and then restarts itself. mPauseCooldown freezes both
 * timers while an attack plays and is cleared on idle and on leaving either attack state. Hit and
 * done callbacks apply damage and return the soldier to IDLE, and GetHurt and StartCombat restart
 * both timers from scratch.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using System;

public class LavaSoldier : EnemyController
{
    protected LavaSoldierData mData;
    protected float mAttackCountDown;
    protected float mChargedAttackCountDown;
    protected int mChargedAttackDamage;
    protected bool mPauseCooldown;

    public enum LAVA_SOLDIER_STATE
    {
        NORMAL_ATTACK = 10,
        CHARGED_ATTACK,
    }

    protected override void InitStateMachine()
    {
        // NORMAL_ATTACK also gets a FixedUpdate handler, so its trigger is still sent when the
        // target was out of reach on entry.
        mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterNormalAttack);
        mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateNormalAttack);
        mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitNormalAttack);
        mStateMachine.AddState(LAVA_SOLDIER_STATE.CHARGED_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterChargedAttack);
        mStateMachine.AddState(LAVA_SOLDIER_STATE.CHARGED_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitChargedAttack);

        base.InitStateMachine();

        ChangeState(CHARACTER_STATE.MOVE);
    }

    protected override void OnEnterIdle()
    {
        // Idle resumes both countdowns and hides any weapon visuals an attack left on.
        mPauseCooldown = false;
        (VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(false);
        (VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(false);

        base.OnEnterIdle();
    }

    /// <summary>
    /// Set once the NORMAL_ATTACK trigger has been sent, so the FixedUpdate handler sends it at
    /// most once per entry.
    /// </summary>
    protected bool m_NormalAttackDone;

    private void OnEnterChargedAttack()
    {
        // Pausing keeps the normal-attack timer from forcing NORMAL_ATTACK in the middle of this
        // attack.
        mPauseCooldown = true;
        (VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(true);
        (VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(true);
        mAnimator.SetTrigger("ChargedAttack");
    }

    private void OnPlayChargingSound()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_SpecialAttack_SFX", transform, 1.0f, 0.0f, 0.0f);
    }

    protected virtual void OnChargedAttackHit()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_SpecialAttack_Hit_SFX", transform, 1.0f, 0.0f, 0.0f);

        List<GameObject> enemyList = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);
        // Each sampled object takes mChargedAttackDamage and an impact FX, and
        // GetComponent<HitableObject> must find one on every object. Only objects with a
        // KnightController also get KnockBack, along the normalized direction away from the
        // soldier.
        for (int i = enemyList.Count - 1; i >= 0; --i)
        {
            enemyList[i].GetComponent<HitableObject>().ReceiveHit(new HitData(mChargedAttackDamage, this));
            Vector3 direction = enemyList[i].transform.position - transform.position;
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_CHARGE_IMPACT, enemyList[i].transform.position, direction);

            KnightController enemy = enemyList[i].GetComponent<KnightController>();
            if (enemy != null)
                enemy.KnockBack(direction.normalized, 10.0f);
        }
    }

    private void OnChargedAttackDone()
    {
        ChangeState(CHARACTER_STATE.IDLE);
        (VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(false);
        (VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(false);
    }

    /// <summary>
    /// Runs on any exit from the charged state, stopping the charging sound and resuming both
    /// timers.
    /// </summary>
    private void OnExitChargedAttack()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("LavaSoldier_SpecialAttack_SFX");
        mPauseCooldown = false;
        StopCoroutine("ChargeAttack");
    }

    private void OnEnterNormalAttack()
    {
        m_NormalAttackDone = false;
        mPauseCooldown = true;

        // If the target is in reach, the trigger is sent on entry; otherwise OnUpdateNormalAttack
        // sends it on the next FixedUpdate without a range check.
        if(CanAttackTarget())
        NormalAttack();
    }

    private void OnUpdateNormalAttack()
    {
        if (m_NormalAttackDone)
            return;

        mAnimator.SetBool("IsRunning", false);
        NormalAttack();

    }

    public override void GetHurt()
    {
        base.GetHurt();

        // Stops both cooldown coroutines as well; both timers are restarted below.
        StopAllCoroutines();

        // Resetting the triggers drops an attack that was triggered but not yet started by the
        // animator.
        mAnimator.ResetTrigger("NormalAttack");
        mAnimator.ResetTrigger("ChargedAttack");
        mAnimator.SetBool("IsRunning", false);

        // Both countdowns restart from a fresh roll, so a hit pushes the next attacks back to a
        // full delay.
        RandomizeAttackCountDown();
        RandomizeChargedAttackCountDown();
    }

    private void OnExitNormalAttack()
    {
        mPauseCooldown = false;
    }

    protected bool CanAttackTarget()
    {
        return (VisualReference as LavaSoldierVisualReference).AttackHitSampler.IsCollidingWith(m_Target.gameObject);
    }

    private void NormalAttack()
    {
        m_NormalAttackDone = true;
        mAnimator.SetTrigger("NormalAttack");
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mData = GetEnemyData() as LavaSoldierData;
    }


    public override void StartCombat()
    {
        RandomizeAttackCountDown();
        RandomizeChargedAttackCountDown();
        base.StartCombat();
    }

    IEnumerator RunAttackCooldown()
    {
        // The yield comes before the decrement, so the first frame never counts. With a 2.5 second
        // roll and no pauses, the attack fires about 2.5 seconds later.
        while (mAttackCountDown > 0.0f)
        {
            yield return null;
            if (mPauseCooldown == false)
            {
                mAttackCountDown -= Time.deltaTime;
            }
        }

        // The attack is forced whatever the distance; RandomizeAttackCountDown then starts a new
        // countdown for the next one.
        ChangeState(LAVA_SOLDIER_STATE.NORMAL_ATTACK);
        RandomizeAttackCountDown();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target)
        {
            Vector3 target = m_Target.transform.position;
            float distance = Vector3.Distance(transform.position, target);
            // The soldier stops under 3 units, while OnUpdateIdle only resumes chasing beyond 4.
            // At 3.5 units it therefore stays idle instead of flipping between states each frame.
            if (distance < 3.0f)
            {
                LookAtTarget();
                ChangeState(CHARACTER_STATE.IDLE);
                if(HasMoveDest)
                    DestinationReached();
                
            }
            else
            {
                MoveTowards(target, true, true);
            }
        }
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (m_Target || HasMoveDest)
        {
            LookAtTarget();
            // Without a target, the idle check measures the distance to MoveDestination instead.
            Vector3 target = m_Target ? m_Target.transform.position : HasMoveDest ? MoveDestination : Vector3.zero;
            
            float distance = Vector3.Distance(transform.position, target);
            if (distance > 4.0f)
            {
                ChangeState(CHARACTER_STATE.MOVE);
            }
        }
    }

    void OnExitMoveTowardsTarget()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    void RandomizeAttackCountDown()
    {
        StopCoroutine("RunAttackCooldown");
        // Random.Range with floats includes both ends. Stopping the old coroutine first keeps a
        // single countdown running per timer.
        mAttackCountDown = UnityEngine.Random.Range(mData.MinNormalAttackCooldown, mData.MaxNormalAttackCooldown);
        StartCoroutine("RunAttackCooldown");
    }

    void RandomizeChargedAttackCountDown()
    {
        StopCoroutine("RunChargedAttackCooldown");
        // Both range ends are 3.0, so the charged attack comes 3 unpaused seconds after its timer
        // starts.
        mChargedAttackCountDown = UnityEngine.Random.Range(3.0f, 3.0f);
        StartCoroutine("RunChargedAttackCooldown");
    }

    IEnumerator RunChargedAttackCooldown()
    {
        while (mChargedAttackCountDown > 0.0f)
        {
            yield return null;
            if (mPauseCooldown == false)
            {
                mChargedAttackCountDown -= Time.deltaTime;
            }
        }

        ChangeState(LAVA_SOLDIER_STATE.CHARGED_ATTACK);
        RandomizeChargedAttackCountDown();
    }

    #region ANIMATION_CALLBACKS
    /// <summary>
    /// Unlike the charged hit, this one applies no knockback, and its damage is the base Damage
    /// rather than mChargedAttackDamage.
    /// </summary>
    public virtual void OnNormalAttackHit()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_Attack_SFX", transform, 1.0f, 0.0f, 0.0f);

        List<GameObject> enemyList = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);
        for (int i = enemyList.Count - 1; i >= 0; --i)
        {
            Vector3 direction = enemyList[i].transform.position - transform.position;
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, enemyList[i].transform.position, direction);
            enemyList[i].GetComponent<HitableObject>().ReceiveHit(new HitData(Damage, this));
        }
    }

    public void OnNormalAttackDone()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }
    #endregion

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mChargedAttackDamage = GetEnemyStat("Assault_Damage");
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
