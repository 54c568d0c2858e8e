/*
 * Runs a ranged spider enemy that switches between approaching, backing away and spitting acid
 * balls. Every attack is gated by a random countdown: RandomizeAttackCountDown refills it and
 * RunAttackCooldown drains it each frame, so spitting is allowed only in the last 1.5 seconds of
 * each cycle. StartCombat, the end of each hurt and the end of each spit pick MOVE or
 * MOVE_DEFENSIVE at random. MOVE switches to SPIT_ACID when the spider is close enough, and
 * SPIT_ACID turns into a flee if the target is too close. OnSpit launches an AcidProjectile toward
 * the position stored when the spit began.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class AcidSpiderGoblin : EnemyController
{
    public enum ACID_SPIDER_GLOBLIN_STATE
    {
        /// <summary>
        /// Numbering starts at 10, so MOVE_DEFENSIVE is 11, FLEE is 12 and ACID_SPIDER_COUNT is 13.
        /// </summary>
        SPIT_ACID = 10,
        MOVE_DEFENSIVE,
        FLEE,
        ACID_SPIDER_COUNT
    }

    /// <summary>
    /// An attack is allowed once mAttackCountDown drops to this value or below. With a 4.2-second
    /// countdown, that happens after 2.7 seconds.
    /// </summary>
    protected const float CAN_ATTACK_MIN_COUNTDOWN = 1.5f;

    protected bool m_CanSpitAcid;
    protected float m_MinAttackCooldown;
    protected float m_MaxAttackCooldown;
    protected Transform m_Mouth;
    protected EHitStrength mInitialHitResistance;
    protected int mPoolDamage;
    protected Vector3 mShootPosition;

    protected float mAttackCountDown;
    /// <summary>
    /// At this distance or closer, the spit is replaced by a flee.
    /// </summary>
    protected float MIN_SPIT_DISTANCE = 5.0f;

    private Vector3 mFleePosition;

    private AcidSpiderGoblinData mAcidData;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // Null if GetData returns another data type; OnSpit reads the puddle settings from this
        // field.
        mAcidData = GetData() as AcidSpiderGoblinData;
    }

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID, StateMachineGame.TypeActionState.OnEnter, OnEnterSpitAcid);

        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE, StateMachineGame.TypeActionState.OnEnter, OnEnterFlee);
        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateFlee);
        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE, StateMachineGame.TypeActionState.OnExit, OnExitFlee);

        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveDefensive);
        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveDefensive);
        mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.OnExit, OnExitMoveDefensive);

        base.InitStateMachine();
    }

    protected override void OnEnterFlee()
    {
        mAnimator.SetBool("IsRunning", true);
        Vector3 fleeDir = m_Target.transform.position - transform.position;
        // Rotating the vector toward the target by 60° to 300° about Y gives a heading at least
        // 60° away from the target; 180° points straight away from it.
        fleeDir = Quaternion.Euler(0, Random.Range(60f, 300f), 0) * fleeDir;
        fleeDir.Normalize();
        // The flee distance is 15 to 25 units, and the point is then pulled back inside the arena.
        fleeDir *= Random.Range(15f, 25f);
        mFleePosition = transform.position + fleeDir;
        mFleePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), mFleePosition);
    }

    protected override void OnUpdateFlee()
    {
        // A ready attack interrupts the flee. The countdown is refilled before the state change,
        // so later checks fail until the next cycle nears its end.
        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
        }
        else
        {
            MoveTowards(mFleePosition, true, true);
            // Within 1 unit of the flee point, the spider switches to backing away.
            if (Vector3.Distance(transform.position, mFleePosition) < 1.0f)
            {
                ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE);
            }
        }
    }

    public override void StartCombat()
    {
        base.StartCombat();
        SelectState();
    }

    protected override void OnExitFlee()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    private void OnEnterMoveDefensive()
    {
        // OnExitMoveDefensive passes the opposite amount (0.5), so these two calls must stay
        // paired.
        ChangeMoveSpeed(-0.5f, true);
        mAnimator.SetBool("IsMovingBack", true);
    }

    private void OnUpdateMoveDefensive()
    {
        LookAtTarget();

        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            // Going back to MOVE lets OnUpdateMoving decide whether the target is within 8 units
            // for a spit.
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else
        {

            float dist = Vector3.Distance(transform.position, m_Target.transform.position);
            // At 7.5 units or more, the spider only faces the target. When closer, it steps toward
            // a point 4 units straight away from the target, clamped into the arena.
            if (dist >= 7.5f)
            {
                mAnimator.SetBool("IsMovingBack", false);
            }
            else
            {
                mAnimator.SetBool("IsMovingBack", true);

                Vector3 backDir = transform.position - m_Target.transform.position;
                Vector3 backPosition = transform.position + backDir.normalized * 4;
                backPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), backPosition);

                MoveTowards(backPosition, false, true);
            }
        }
    }

    protected override void HurtDone()
    {
        SelectState();
    }

    private void SelectState()
    {
        if(Random.value > 0.5f)
        {
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE);
        }
        else
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    private void OnExitMoveDefensive()
    {
        ChangeMoveSpeed( 0.5f, true);
        mAnimator.SetBool("IsMovingBack", false);
    }
    
    private void OnSpiderFootStep()
    {
    }

	protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if(m_Target == null)
        {
            return;
        }

        float dist = Vector3.Distance( transform.position, m_Target.transform.position );

        // Inside 8 units but beyond 5, this leads to a real spit; at 5 units or less,
        // OnEnterSpitAcid turns it into a flee.
        if( dist < 8.0f && mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN )
        {
            RandomizeAttackCountDown();
		    ChangeState( ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID );
            return;
        }
    }

    private IEnumerator RunAttackCooldown()
    {
        // Decrements once per frame. When the countdown reaches zero, it is refilled and this
        // coroutine is restarted, so the cycle keeps repeating.
        while (mAttackCountDown > 0.0f)
        {
            mAttackCountDown -= Time.deltaTime;
            yield return null;
        }

        RandomizeAttackCountDown();
    }

    protected virtual void OnEnterSpitAcid()
    {
        // Spitting raises hit resistance to STRONG; InvincibilityDelay sets it back to
        // mInitialHitResistance one second after OnSpitAcidDone.
        mHitStrenghtResistance = EHitStrength.STRONG;

        if (m_Target != null && Vector3.Distance(transform.position, m_Target.transform.position) <= MIN_SPIT_DISTANCE)
        {
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.FLEE);
        }
        else
        {
            LookAtTarget();

            if (m_Target)
            {
                // The aim point is captured here and used later by OnSpit, so a target that moves
                // during the wind-up is not followed.
                mShootPosition = m_Target.transform.position;
            }

            mAnimator.SetTrigger("SpitAcid");
        }
    }

    private IEnumerator InvincibilityDelay()
    {
        yield return new WaitForSeconds(1.0f);
        mHitStrenghtResistance = mInitialHitResistance;
    }

    protected virtual void OnSpit()
    {
        //char shooting
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_SHOOT, m_Mouth.position, transform.forward, 1.5f);

        //acid ball
        PlayingFX acidBallFx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_BALL, m_Mouth.position, transform.forward);
        AcidProjectile shot = acidBallFx.GetComponent<AcidProjectile>();

        //acid projectile
        shot.Init(this, mAcidData.AcidPuddleDuration, mAcidData.AcidPuddleHitFrequency, Damage, mPoolDamage, true);
        shot.Shoot(mShootPosition, m_Mouth.position, 2.0f);

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGoblin_Attack_SFX", transform);
    }

    private void OnSpitAcidDone()
    {
        if (m_Target != null)
        {
            mShootPosition = m_Target.transform.position;
        }

        base.StartCoroutine("InvincibilityDelay");
        SelectState();
    }

    protected void RandomizeAttackCountDown()
    {
        // Stopping the coroutine by name before restarting it keeps a single cooldown coroutine
        // running.
        base.StopCoroutine("RunAttackCooldown");
        mAttackCountDown = Random.Range(m_MinAttackCooldown, m_MaxAttackCooldown);
        base.StartCoroutine("RunAttackCooldown");
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
