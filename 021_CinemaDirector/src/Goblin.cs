/*
 * Runs a melee enemy on top of the base state machine, adding a MELEE_ATTACK state. From idle or
 * moving, it enters the attack state whenever its CollisionSampler touches the target. Otherwise
 * it moves toward the target. A random cooldown of 0.5 to 2.5 seconds gates each swing. When it
 * expires in the attack state, the MeleeAttack animation trigger fires and a new cooldown is
 * rolled. OnMeleeHit deals damage through the sampler, and MeleeAttackDone returns to idle unless
 * the enemy is crowd controlled or KO.
 */
using BelmeZa;
using UnityEngine;

public class Goblin : EnemyController
{
    public enum GOBLIN_STATE : int
    {
        MELEE_ATTACK = 11,
    }

    /// <summary>
    /// Seconds until the next swing. It also counts down in idle and moving, so time spent
    /// approaching shortens the first wait.
    /// </summary>
    private float mAttackCD;

    /// <summary>
    /// Set once a swing is triggered and cleared on entering the attack state. While it is set, the
    /// attack state stops counting the cooldown, so only one swing happens per entry.
    /// </summary>
    private bool mAttackTriggered;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
        mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);

        base.InitStateMachine();
    }

    private void OnEnterMeleeAttack()
    {
        mAttackTriggered = false;
    }

    public void SpawnDust()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        mAttackCD -= Time.deltaTime;

        // With no target the enemy stays idle.
        if (m_Target != null)
        {
            if ((VisualReference as GoblinVisualReference).CollisionSampler.IsCollidingWith(m_Target.gameObject))
            {
                ChangeState(GOBLIN_STATE.MELEE_ATTACK);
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

        LookAtTarget();
        mAttackCD -= Time.deltaTime;

        if (m_Target != null)
        {
            if ((VisualReference as GoblinVisualReference).CollisionSampler.IsCollidingWith(m_Target.gameObject))
            {
                ChangeState(GOBLIN_STATE.MELEE_ATTACK);
            }
            else
            {
                MoveTowards(m_Target.transform.position);
            }
        }
    }

    protected void OnUpdateMeleeAttack()
    {
        // For example, entering with 1.2 seconds left counts that down and then swings. The newly
        // rolled value, say 1.8, stays frozen until the state is left.
        if (mAttackCD <= 0)
        {
            mAttackTriggered = true;
            LookAtTarget();
            mAnimator.SetTrigger("MeleeAttack");

            RandomizeAttackCD();
        }
        else if(!mAttackTriggered)
        {
            mAttackCD -= Time.deltaTime;
        }
    }

    private void MeleeAttackDone()
    {
        // The animation's end does not override crowd control or KO.
        if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
        {
            return;
        }

        ChangeState(CHARACTER_STATE.IDLE);
    }

    private void RandomizeAttackCD()
    {
        mAttackCD = Random.Range(0.5f, 2.5f);
    }

    protected virtual void OnMeleeHit()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);

        CollisionSampler collision = (VisualReference as GoblinVisualReference).CollisionSampler;
        // Uses the generic impact FX with no pool group or colour list.
        MeleeHit(collision, Damage, m_isCreatedByPower, FXToRDataMapper.GetValue(EFX.GENERIC_IMPACT), null, null);
    }

    public override void OnExitPool()
    {
        // Each reuse from the pool starts with a fresh random cooldown.
        RandomizeAttackCD();
        base.OnExitPool();
    }

    protected override void CancelAttackForCutscene()
    {
        
    }
}

public class GoblinVisualReference : EnemyVisualReference
{
    public CollisionSampler CollisionSampler;
}
