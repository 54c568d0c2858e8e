/*
 * A melee enemy that switches between chasing, sword attacks and a timed reflective shield; a
 * HurtType enum is declared alongside it. Attack and shield cooldowns tick down in the idle,
 * moving and attack updates and are reset when their states exit. Idle picks the shield when its
 * cooldown is spent and otherwise moves. Moving attacks once the sword sampler touches the target
 * and the attack cooldown is spent. While the shield is up, ReceiveHit sends a fraction of
 * unpowered damage back to the hitter before normal damage handling.
 */
using static StateMachineGame;
using BelmeZa;
using System.Collections;
using UnityEngine;

public enum HurtType
{
    NEVER,
    LOW,
    HIGH
}

public class LavaBerserker : EnemyController
{
    public enum BERSERKER_STATE
    {
        /// <summary>
        /// Numbering starts at 10, so MELEE_ATTACK is 10 and REFLECTIVE_SHIELD is 11.
        /// </summary>
        MELEE_ATTACK = 10,
        REFLECTIVE_SHIELD,
    }

    private LavaBerserkerData m_Data;
    private LavaBerserkerVisualReference m_Ref;
    private float m_AttackCD;
    private float m_ShieldCD;
    private bool m_ReflectingHits;
    private bool m_IsAttacking;
    private CharacterController m_Enemy;
    private PlayingFX m_Shield;
    private const float YOFFSET = 1f;
    private const float SLASH_DURATION = 1f;
    private const float HURT_COOLDOWN_MAX = 1f;
    /// <summary>
    /// The hurt state lasts until this counter, starting at 1 second, drops below zero; it is then
    /// refilled for the next hurt.
    /// </summary>
    private float m_HurtCooldown = HURT_COOLDOWN_MAX;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BERSERKER_STATE.MELEE_ATTACK, TypeActionState.OnEnter, OnEnterMeleeAttack);
        mStateMachine.AddState(BERSERKER_STATE.MELEE_ATTACK, TypeActionState.Update, OnUpdateMeleeAttack);
        mStateMachine.AddState(BERSERKER_STATE.MELEE_ATTACK, TypeActionState.OnExit, OnExitMeleeAttack);

        mStateMachine.AddState(BERSERKER_STATE.REFLECTIVE_SHIELD, TypeActionState.OnEnter, OnEnterShield);
        mStateMachine.AddState(BERSERKER_STATE.REFLECTIVE_SHIELD, TypeActionState.OnExit, OnExitShield);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_Data = GetEnemyData() as LavaBerserkerData;
        m_Ref = VisualReference as LavaBerserkerVisualReference;

        // Both cooldowns start full, so with the defaults a new berserker waits 3 seconds before
        // attacking and 20 before shielding.
        m_ShieldCD = m_Data.m_ShieldCooldown;
        m_AttackCD = m_Data.m_AttackCooldown;
        // Reflection starts off; only OnReflectiveShield turns it on.
        m_ReflectingHits = false;
    }

    private void OnEnterMeleeAttack()
    {
        LookAtTarget();
        mAnimator.SetTrigger("MeleeAttack");
        // While true, OnUpdateMeleeAttack keeps turning toward the target; OnMeleeHit clears it,
        // so facing locks once the hit lands.
        m_IsAttacking = true;
    }

    private void SwordSwing()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
    }

    private void OnUpdateMeleeAttack()
    {
        if (m_IsAttacking)
        {
            LookAtTarget();
        }
        // Cooldowns keep ticking during the swing, so the shield can come due mid-attack.
        ManageCooldowns();
    }

    private void OnExitMeleeAttack()
    {
        // The attack cooldown restarts when the attack state exits, so the default 3 seconds count
        // from the end of the swing.
        m_AttackCD = m_Data.m_AttackCooldown;
    }

    private void OnEnterShield()
    {
        mAnimator.SetTrigger("ReflectiveShield");
    }

    private void OnExitShield()
    {
        // OnReflectiveShield leaves this state at once, so with the defaults the next shield comes
        // due 20 seconds after the 10-second shield appears.
        m_ShieldCD = m_Data.m_ShieldCooldown;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        ManageCooldowns();

        if (m_Target != null)
        {
            if (m_ShieldCD <= 0)
            {
                ChangeState(BERSERKER_STATE.REFLECTIVE_SHIELD);
            }
            else
            {
                ChangeState(CHARACTER_STATE.MOVE);
            }
        }
    }

    private void ManageCooldowns()
    {
        // Counts down by frame time and may go below zero; only the state exits refill the values.
        m_AttackCD -= Time.deltaTime;
        m_ShieldCD -= Time.deltaTime;
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        LookAtTarget();
        ManageCooldowns();

        // Going to IDLE hands off to OnUpdateIdle, which enters the shield state while this
        // cooldown is spent.
        if (m_ShieldCD <= 0)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }

        if (m_Target != null)
        {
            // Range is decided by the sword sampler touching the target, not by distance. In range
            // but still on cooldown, the berserker stands still instead of moving.
            if (m_Ref.m_AttackSampler.IsCollidingWith(m_Target.gameObject))
            {
                if (m_AttackCD <= 0)
                {
                    ChangeState(BERSERKER_STATE.MELEE_ATTACK);
                }
            }
            else
            {
                MoveTowards(m_Target.transform.position);
            }
        }
    }

    private void OnMeleeHit()
    {
        CollisionSampler aCollisionSampler = (VisualReference as LavaBerserkerVisualReference).m_AttackSampler;
        // Hits through the same sampler used for the range check and passes m_isCreatedByPower to
        // the base hit.
        MeleeHit(aCollisionSampler, Damage, m_isCreatedByPower);
        m_IsAttacking = false;
    }

    private void MeleeAttackDone()
    {
        // A crowd control or KO that arrived during the swing keeps its state instead of being
        // replaced by IDLE.
        if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
        {
            return;
        }
        ChangeState(CHARACTER_STATE.IDLE);
    }

    private void OnReflectiveShield()
    {
        LookAtTarget();
        m_ReflectingHits = true;
        MonoSingleton<AudioManager>.Instance.PlaySound("LavaBerserker_ShieldLoop_SFX");
        // The shield effect lasts the configured duration and is parented to the berserker so it
        // follows it. The state returns to IDLE at once, so the berserker keeps fighting while
        // reflecting.
        m_Shield = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_WarcryFX, transform.position, Vector3.forward, m_Data.m_ShieldDuration);
        m_Shield.transform.parent = transform;
        StartCoroutine(ShieldDuration());
        ChangeState(CHARACTER_STATE.IDLE);
    }

    private IEnumerator ShieldDuration()
    {
        yield return new WaitForSeconds(m_Data.m_ShieldDuration);
        ReflectiveShieldDone();
    }

    private void ReflectiveShieldDone()
    {
        m_ReflectingHits = false;
        MonoSingleton<AudioManager>.Instance.StopSound("LavaBerserker_ShieldLoop_SFX", 0.5f);
        if (m_Shield != null)
        {
            m_Shield.AddToPool();
            m_Shield = null;
        }
    }    

    public override void ReceiveHit(HitData aHitData)
    {
        // Reflects only for a living hitter other than itself and a hit with no power colour. With
        // the default 0.2 multiplier, 50 damage sends back 10, and 12 damage sends back 2.4, which
        // rounds to 2.
        if (m_ReflectingHits && aHitData.Hitter != null && !aHitData.Hitter.IsDead() &&
            aHitData.Hitter != this && aHitData.PowerColor == EPowerColor.NONE)
        {
            m_Enemy = aHitData.Hitter;
            float receivedDamage = CalculateDamageToReceive(aHitData);
            int damage = Mathf.RoundToInt(receivedDamage * m_Data.m_ReceivedDamageMultiplier);
            HitData hitData = new HitData(damage, this);
            hitData.HitSoundName = "LavaBerserker_ReflectHit_SFX";
            m_Enemy.ReceiveHit(hitData);
            // The slash effect appears YOFFSET above the current target and is aligned with the
            // berserker's visual forward.
            Vector3 hitPos = new Vector3(m_Target.transform.position.x, m_Target.transform.position.y + YOFFSET, m_Target.transform.position.z);
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SlashFX, hitPos, m_Ref.transform.forward, 1);
        }
        // The berserker still takes the hit itself; reflecting adds damage to the hitter but
        // absorbs none.
        base.ReceiveHit(aHitData);
    }

    protected override void OnEnemyDeath()
    {
        // Shield cleanup runs only when the berserker is not already KO and its death lock is
        // free.
        if (!mStateMachine.CompareState(ENEMY_STATE.KO) && !mCanDieLock.IsLocked())
        {
            StopCoroutine(ShieldDuration());
            if (m_Shield != null && m_Shield.gameObject.activeSelf)
            {
                m_Shield.AddToPool();
                m_Shield = null;
            }
        }
    }

    protected override void CancelAttackForCutscene()
    {
    }

    protected override void OnUpdateHurt()
    {
        // With the default of one second, this countdown ends hurt by returning to IDLE.
        m_HurtCooldown -= Time.deltaTime;
        if (m_HurtCooldown < 0)
        {
            m_HurtCooldown = HURT_COOLDOWN_MAX;
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }
}
