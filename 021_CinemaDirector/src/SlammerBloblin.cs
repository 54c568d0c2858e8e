/*
 * Runs a bloblin enemy that approaches its target, waits in range for a countdown, then performs a
 * pound attack made of several bounces. Moving and idle both lower the countdown and switch
 * between each other by comparing the target distance with the pound range. Entering the pound
 * resets the countdown. Each landing squishes and damages knights nearby, and a bounce counter
 * decides when the jump sequence hands back to the base behaviour.
 */
using UnityEngine;
using BelmeZa;


/// Script for bloblin that jumps around and pounds its target.
public class SlammerBloblin : PoundingBloblin
{
    public enum BLOBLIN_STATE
    {
        POUND_ATTACK = 10,
    };

    private SlammerBloblinData m_Data;

    private int m_NumberOfJumps = 0; // Number of time the Bloblin is bouncing on the ground
    private float mAttackCountDown;
    private PlayingFX m_SelfFireFX;    // Self fire effect.

    protected EEnemy m_EnemyToSpawn;


    /// <summary>
    /// Registers the pound state before the base setup, then forces the moving state, so a new
    /// bloblin starts by approaching.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPoundAttack);
        mStateMachine.AddState(BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitPoundAttack);

        base.InitStateMachine();
        //if a bloblin is being created it's defaut state should be move
        ChangeState(CHARACTER_STATE.MOVE);
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetEnemyData() as SlammerBloblinData;

        ResetAttackCountdown();
        InitPoundingGoblin(m_Data.PoundDuration, Damage, 3, m_EnemyToSpawn);

        // The blue fire effect is parented to the bloblin so it follows it.
        m_SelfFireFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BluefireBig, this.transform.position, Vector3.zero, 0, "CombatSpecific", -1, false, false);
        m_SelfFireFX.transform.parent = transform;
        m_SelfFireFX.transform.localPosition = new Vector3(0.0f, 0.3f, 0.0f);
        m_SelfFireFX.transform.localPosition = Vector3.zero;
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        DecreaseCooldowns();
        // With no target the distance is infinite, so it keeps moving.
        float distance = m_Target ? Vector3.Distance(transform.position, m_Target.transform.position) : Mathf.Infinity;
        if (distance < m_Data.m_PoundAttackRange)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        DecreaseCooldowns();
        LookAtTarget();
        // With no target the distance is infinite, so the bloblin goes back to moving. The
        // countdown only runs in move and idle, so time spent pounding does not count toward the
        // next attack.
        float distance = m_Target ? Vector3.Distance(transform.position, m_Target.transform.position) : Mathf.Infinity;
        if (distance > m_Data.m_PoundAttackRange)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (mAttackCountDown < 0)
        {
            ChangeState(BLOBLIN_STATE.POUND_ATTACK);
        }
    }

    /// <summary>
    /// Starts the base pound and restarts the countdown, for example 2.5 seconds with the default
    /// m_PoundAttackCooldown.
    /// </summary>
    void OnEnterPoundAttack()
    {
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_Attack_SFX", transform.position);
        PoundAttack();
        ResetAttackCountdown();
    }

    void OnExitPoundAttack()
    {
        ReturnTargetFXToPool();
    }

    /// <summary>
    /// The first two bounces re-enable physics for another jump, and the third resets the counter
    /// and hands over to the base. A squish sets the counter to 4, so the next bounce also passes
    /// the limit and ends the sequence early.
    /// </summary>
    protected override void OnBounceBack()
    {
        m_NumberOfJumps++;
        // It won't be until the Bloblin made all his animation jump that he should have his jump element taken off
        if (m_NumberOfJumps < 3) // Number of jump before starting moving
        {
            EnablePhysics();
        }
        else
        {
            m_NumberOfJumps = 0;
            base.OnBounceBack();
        }
    }

    /// <summary>
    /// Every landing plays the impact effect; a dead or crowd controlled bloblin only plays the
    /// miss sound and deals nothing.
    /// </summary>
    protected override void OnLand()
    {
        FXManager.Instance.PlayFX(EFX.BLOBLIN_MELEE_ATTACK, this.transform.position, Vector3.forward, 1.5f, "CombatSpecific");
        if(this.IsDead() || this.IsCrowdControlled())
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_MissAttack_SFX", this.transform);
            return;
        }

        bool hitSignal = false;
        // Anything on the knight layer within 1.5 units counts: characters get a squish lasting
        // m_PoundDuration, and any HitableObject takes m_PoundAttackDamage.
        Collider[] hitTargets = Physics.OverlapSphere(this.transform.position, 1.5f, (int)LayerMaskConstants.KNIGHT);
        for(int i = 0; i < hitTargets.Length; i++)
        {
            // Screw this, grab that player
            CharacterController character = hitTargets[i].GetComponent<CharacterController>();
            if(character != null)
            {
                // Here we would apply a squish or whatnot
                SquishedEffect thisStatusEffect = character.AddStatusEffect<SquishedEffect>(EPowerColor.NONE, false);
                if (thisStatusEffect != null)
                {
                    StatusEffectData thisData = new StatusEffectData();
                    thisData.m_StatusClass = typeof(SquishedEffect);
                    thisData.m_Duration = m_PoundDuration;
                    thisStatusEffect.Init(thisData);
                }

                mAnimator.SetTrigger("AttackSuccess");

                // Bonus jump again :D
                m_NumberOfJumps = 4;
            }

            // Blowing up some stuff too
            HitableObject hitTarget = hitTargets[i].GetComponent<HitableObject>();
            if (hitTarget != null)
            {
                hitSignal = true;
                hitTarget.ReceiveHit(new HitData(m_PoundAttackDamage, this));

                BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_HitAttack_SFX", this.transform);
            }
        }
        // After a miss on one of the first two jumps, the bloblin aims its next jump at the
        // target's current position; otherwise no new jump position is set here.
        if (hitSignal == false && m_NumberOfJumps < 2)
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_MissAttack_SFX", this.transform);
            LookAtTarget();
            SetNextJumpPos(m_Target.transform.position);
        }
        else
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_MissAttack_SFX", this.transform);
        }

    }

    /// <summary>
    /// Knockout starts the blueprint spawn and the destroy-and-spawn coroutine; the death sound
    /// name is built from the data name, so a name X plays X_Death_SFX.
    /// </summary>
    protected override void OnEnterKO()
    {
        SpawnBlueprint();
        StartCoroutine(DestroyAndSpawnGoblin());
        string tSoundName = GetEnemyData().Name + "_Death_SFX";
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(tSoundName, this.transform);
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("SlammerBloblin_Explode_SFX", this.transform);
    }

    private void ResetAttackCountdown()
    {
        mAttackCountDown = m_Data.m_PoundAttackCooldown;
    }

    private void DecreaseCooldowns()
    {
        mAttackCountDown -= UnityEngine.Time.deltaTime;
    }

    protected override void OnEnemyDeath()
    {
        ReturnTargetFXToPool();
    }

    /// <summary>
    /// The empty override means a cutscene cancels nothing specific to this bloblin.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
    }
}
