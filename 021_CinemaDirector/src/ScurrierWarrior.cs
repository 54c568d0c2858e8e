/*
 * Controls the warrior enemy. While idle with a target, it faces and chases the target and runs
 * two independent countdowns. A ready melee swings when both samplers touch the target. A ready
 * whirlwind steps in, then spins for a set time while chasing, dealing periodic damage and staying
 * invincible and immune, then stands stunned before going back to idle. WhirlwindStepInOver starts
 * the spin and OnAttackDone ends a swing. KillWhirlwind undoes the spin's immunities, timers and
 * effects, and it runs both on leaving the spin state and on KO.
 */
using System;
using UnityEngine;
using BelmeZa;

public class ScurrierWarrior : EnemyController
{
    private const float ANIM_TIMING = 1.2f;

    /// <summary>
    /// The implicit values are 10, 11, 12 and 13.
    /// </summary>
    public enum SCURRIER_WARRIOR_STATE {
        MELEE_ATTACK = 10,
        WHIRLWIND_STEP_IN,
        WHIRLWIND_UPDATE,
        STUNNED
    }

    protected ScurrierWarriorVisualReference mVisualReference;
    protected ScurrierWarriorData mData;

    /// <summary>
    /// These countdowns are lowered by Time.deltaTime and refilled from mData by their Reset
    /// methods.
    /// </summary>
    private float mWhirlwindtimer;
    private float mWhirlwindHitTimer;
    private float mWhirlwindCooldown;
    private float mAttackCooldown;
    private int mWhirlwindDamage;
    private float mStunTimer;
    /// <summary>
    /// Saved copy of the data's HitStrengthResistance. The spin writes MAX into mData itself, so
    /// KillWhirlwind needs this copy to put the old value back.
    /// </summary>
    private EHitStrength m_HitStrenght;
    private PlayingFX mWhirlwindSpinFX;
    private PlayingFX mWhirlwindTrailFX;
    private AudioObject mWhirlwind_SFX;

    protected override void InitStateMachine() {
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);        
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterWhirlwindStepIn);
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE, StateMachineGame.TypeActionState.FixedUpdate, UpdateWhirlwind);
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE, StateMachineGame.TypeActionState.OnExit, ExitWhirlwind);
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.STUNNED, StateMachineGame.TypeActionState.Update, UpdateStun);

        base.InitStateMachine();
        // After the base setup, the warrior goes idle unless it is already crowd controlled.
        if (!IsCrowdControlled())
            ChangeState(CHARACTER_STATE.IDLE);        
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mVisualReference = GetComponent<ScurrierWarriorVisualReference>();
        mData = GetEnemyData() as ScurrierWarriorData;
        m_HitStrenght = mData.HitStrengthResistance;
        // Every timer starts full. With the defaults, the first whirlwind comes no sooner than 15
        // s after setup.
        ResetWhirlwindDamageLoop();
        RandomizeAttackCoolDown();
        ResetWhirlWindCoolDown();
        ResetWhirlwindTimer();
        ResetStunTimer();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mWhirlwindDamage = GetEnemyStat("Spinning_Strike");
    }

    private void RandomizeAttackCoolDown() {
        // Picks a random value between the two data values, 1 to 3 s by default.
        mAttackCooldown = UnityEngine.Random.Range(mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
    }

    private void AttackCooldown() {
        if (mAttackCooldown > 0)
            mAttackCooldown -= Time.deltaTime;
        else {
            // A swing needs both samplers touching the target and no whirlwind phase in progress.
            if (mVisualReference.mMeleeAttackCollisionSampler.IsCollidingWith(m_Target.gameObject) && mVisualReference.mDistanceCollisionSampler.IsCollidingWith(m_Target.gameObject) && !mStateMachine.CompareState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE) && !mStateMachine.CompareState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN))
                ChangeState(SCURRIER_WARRIOR_STATE.MELEE_ATTACK);
        }
    }

    private void OnEnterAttack(){        
        mAnimator.SetTrigger("MeleeAttack");
        // The glow stays on from the start of the swing until DealDamage turns it off.
        mVisualReference.m_AttackGlow.SetActive(true);
    }

    protected virtual void OnAttackDone(){
        RandomizeAttackCoolDown();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected virtual void DealDamage() {
        mVisualReference.m_AttackGlow.SetActive(false);
        if (mVisualReference.mMeleeAttackCollisionSampler.IsCollidingWith(m_Target.gameObject)) {
            // The impact effect plays only when the melee sampler touches the target, but MeleeHit
            // is called either way.
            MonoSingleton<FXManager>.Instance.PlayFX(mData.mMeleeAttackImpact, m_Target.transform.position, Vector3.zero, 1f);
        }
        MeleeHit(mVisualReference.mMeleeAttackCollisionSampler, Damage);
    }

    protected virtual void PlayAttackSound() {
        MonoSingleton<AudioManager>.Instance.PlaySound("ScurrierWarrior_Attack_SFX", transform);
    }

    private void ResetWhirlWindCoolDown() {
        mWhirlwindCooldown = mData.mWhirlwindCoolDown;
    }

    private void WhirlWindCooldown() {
        if (mWhirlwindCooldown > 0)
                mWhirlwindCooldown -= Time.deltaTime;
            else {
                // A whirlwind needs only the distance sampler to touch the target, and is blocked
                // during a melee swing.
                if (mVisualReference.mDistanceCollisionSampler.IsCollidingWith(m_Target.gameObject) && !mStateMachine.CompareState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE) && !mStateMachine.CompareState(SCURRIER_WARRIOR_STATE.MELEE_ATTACK))
                    ChangeState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN);
            }
    }

    private void ResetWhirlwindTimer() {
        mWhirlwindtimer = mData.mWhirlwindDuration;
    }

    private void OnEnterWhirlwindStepIn() {
        mAnimator.SetTrigger("WhirlwindStepIn");
        // The sound is kept so KillWhirlwind can stop it.
        mWhirlwind_SFX = MonoSingleton<AudioManager>.Instance.PlaySound("ScurrierWarrior_SpecialAttack_SFX", transform.position, null) as AudioObject;
    }

    private void WhirlwindStepInOver() {
        mAnimator.SetBool("IsSpinning", true);

        // Both effects are parented so they follow the trail anchor and the body during the spin.
        mWhirlwindTrailFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.mWhirlwindTrail, mVisualReference.mWhirlwindTrailPos.position, Vector3.zero);
        mWhirlwindTrailFX.transform.SetParent(mVisualReference.mWhirlwindTrailPos);

        mWhirlwindSpinFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.mWhirlwindSpin, transform.position, Vector3.zero);
        mWhirlwindSpinFX.transform.SetParent(transform);

        IsInvincible = true;
        IsImmuneToStatusEffect = true;
        IsImmuneToCrowdControl = true;
        // Saves the current resistance before raising it to MAX for the spin.
        m_HitStrenght = mData.HitStrengthResistance;
        mData.HitStrengthResistance = EHitStrength.MAX;
        ChangeState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE);
    }

    private void UpdateWhirlwind() {
        Chase();

        // Time.deltaTime inside FixedUpdate is the fixed step. With the defaults (7 s spin, 1 s
        // hits), the first hit comes after about 1 s and the spin deals about six or seven hits.
        if (mWhirlwindtimer > 0) {
            mWhirlwindtimer -= Time.deltaTime;
            WhirlwindDamageLoop();
        }

        else
            ChangeState(SCURRIER_WARRIOR_STATE.STUNNED);
    }

    private void ExitWhirlwind() {
        KillWhirlwind();
    }

    private void WhirlwindDamageLoop() {
        if (mWhirlwindHitTimer > 0)
            mWhirlwindHitTimer -= Time.deltaTime;
        else {
            DealWhirlwindDamage();
            ResetWhirlwindDamageLoop();
        }
        
    }

    private void ResetWhirlwindDamageLoop() {
        mWhirlwindHitTimer = mData.WhirlwindHitFrequency;
    }

    private void DealWhirlwindDamage() {
        MeleeHit(mVisualReference.mWhirlwindCollisionSampler, mWhirlwindDamage);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target != null) {
            // The whirlwind is checked before the melee swing. AttackCooldown refuses to swing
            // while a whirlwind phase is the current state.
            WhirlWindCooldown();
            AttackCooldown();
            LookAtTarget();
                Chase();
        }
    }

    protected override void OnEnterHurt()
    {
        // Clears the running animation so the hurt reaction does not play over a run.
        mAnimator.SetBool("IsRunning", false);

        base.OnEnterHurt();
    }

    protected override void OnEnterKO()
    {
        // Undoes a spin interrupted by KO. The null checks in KillWhirlwind make this harmless
        // when no spin is active.
        KillWhirlwind();
        base.OnEnterKO();
    }

    private void UpdateStun() {
        // Nothing moves the warrior while stunned. After mPostWhirlwindStunTime (3 s default) it
        // refills the timer and goes idle.
        mAnimator.SetBool("IsRunning", false);
        if (mStunTimer > 0)
            mStunTimer -= Time.deltaTime;
        else {
            ResetStunTimer();
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    private void ResetStunTimer() {
        mStunTimer = mData.mPostWhirlwindStunTime;
    }

    private void KillWhirlwind() {
        IsInvincible = false;
        IsImmuneToStatusEffect = false;
        IsImmuneToCrowdControl = false;
        // Resetting the cooldown here means the next whirlwind waits the full cooldown from the
        // end of this one, not from its start.
        ResetWhirlwindTimer();
        ResetWhirlwindDamageLoop();
        ResetWhirlWindCoolDown();
        // Puts back the resistance saved when the spin began.
        mData.HitStrengthResistance = m_HitStrenght;
        mAnimator.SetBool("IsSpinning", false);

        if (mWhirlwindTrailFX != null) {
            mWhirlwindTrailFX.AddToPool();
            mWhirlwindTrailFX = null;
        }

        if (mWhirlwindSpinFX != null) {
            mWhirlwindSpinFX.AddToPool();
            mWhirlwindSpinFX = null;
        }

        if (mWhirlwind_SFX != null) {
            mWhirlwind_SFX.Stop();
            mWhirlwind_SFX = null;
        }
    }

    private void Chase() {
        // The warrior moves only while the distance sampler does not touch the target, and stops
        // running once it does.
        if (!mVisualReference.mDistanceCollisionSampler.IsCollidingWith(m_Target.gameObject)) {
            MoveTowards(m_Target.gameObject.transform.position, false, true);
            mAnimator.SetBool("IsRunning", true);
        }
        else
            mAnimator.SetBool("IsRunning", false);
    }

    protected void OnDestroy() {
        base.OnDestroy();
    }

    protected override void CancelAttackForCutscene()
    {
        
    }
}
