/*
 * A pounding enemy walks toward its target until the target is within pound range. It then idles,
 * turning to face the target while a cooldown counts down, and pounds once the countdown drops
 * below zero. Setup reads this enemy's data record, fills the countdown, and passes the pound
 * duration, damage, the value 6 and the enemy type to spawn to the pounding base. Entering the
 * pound state refills the countdown, so successive pounds are spaced by the data's cooldown.
 * Leaving the pound state turns physics back on.
 */
using BelmeZa;
using UnityEngine;

public class Bloblin : PoundingBloblin
{
    /// <summary>
    /// Hides the base class's state enum with this one, and the pound state is registered in the
    /// state machine under the value 10.
    /// </summary>
    public new enum BLOBLIN_STATE
    {
        POUND_ATTACK = 10,
    };

    private float mAttackCountDown;
    private BloblinData mData;

    /// <summary>
    /// Subclasses overwrite this before calling SetupEnemy (Bouldron sets GRAVELLER), because
    /// SetupEnemy hands it to InitPoundingGoblin.
    /// </summary>
    protected EEnemy m_EnemyToSpawn = EEnemy.FIERY_GOBLIN;

    /// <summary>
    /// The pound handlers are added before base.InitStateMachine runs, and the machine then starts
    /// in the MOVE state.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPoundAttack);
        mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitPoundAttack);

        base.InitStateMachine();

        ChangeState(CHARACTER_STATE.MOVE);
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // The data must be a BloblinData, because the as cast gives null otherwise and the next
        // two lines read from mData.
        mData = GetEnemyData() as BloblinData;
        RandomizeAttackCountDown();
        InitPoundingGoblin(mData.PoundDuration, Damage, 6, m_EnemyToSpawn);
    }

    //=================================================================
    // MOVING
    //=================================================================
    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        // The cooldown keeps ticking while moving, so a target reached after a long walk can be
        // pounded as soon as idle checks it.
        DecreaseCooldowns();

        if (m_Target)
        {
            float tDistanceToTarget = Vector3.Distance(transform.position, m_Target.transform.position);
            // The check is strictly less-than, while idle leaves only on strictly greater. With
            // range 5 and distance exactly 5, moving does not stop and idle does not leave.
            if (tDistanceToTarget < mData.m_PoundAttackRange)
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
    }

    //=================================================================
    // IDLE
    //=================================================================
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        DecreaseCooldowns();
        LookAtTarget();

        // As in the move state, with no target the distance is infinite, so it returns to moving.
        float tDistanceToTarget = m_Target ? Vector3.Distance(transform.position, m_Target.transform.position) : Mathf.Infinity;

        // The range is checked before the cooldown, so a target that has stepped out of range
        // sends the enemy moving even when the pound is ready.
        if (tDistanceToTarget > mData.m_PoundAttackRange)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (mAttackCountDown < 0)
        {
            // Reached only once the countdown goes strictly below zero; reaching exactly zero is
            // not enough.
            ChangeState(BLOBLIN_STATE.POUND_ATTACK);
        }
    }

    //=================================================================
    // ATTACK POUND
    //=================================================================
    private void OnEnterPoundAttack()
    {
        // Refilled on entry, so after this pound the idle state waits a full cooldown before the
        // next one.
        RandomizeAttackCountDown();
        PoundAttack();
    }

    private void OnExitPoundAttack()
    {
        // Physics is re-enabled whenever this state is left, whatever state comes next.
        EnablePhysics();
    }

    protected override void OnEnterKO()
    {
        // With nothing left to spawn, the base KO handles the death and none of the code below
        // runs.
        if(m_NbGloblinToSpawn <= 0)
        {
            base.OnEnterKO();
            return;
        }

        SpawnBlueprint();

        // Play sound
        AudioManager.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform, 1, 0, 0);

        // Elites go straight back to the pool, while others run the DestroyAndSpawnGoblin
        // coroutine. The explode sound plays in both cases.
        if (m_IsElite)
        {
            ReturnTargetFXToPool();
            ReturnToPool();
        }
        else
        {
            StartCoroutine(DestroyAndSpawnGoblin());
        }

        AudioManager.Instance.PlaySound("Bloblin_Explode_SFX", transform, 1, 0, 0);
    }

    //=================================================================
    // METHODS
    //=================================================================
    private void RandomizeAttackCountDown()
    {
        mAttackCountDown = mData.m_PoundAttackCooldown;
    }

    private void DecreaseCooldowns()
    {
        mAttackCountDown -= Time.deltaTime;
    }
}
