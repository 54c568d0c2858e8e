/*
 * Ranged caster that keeps two countdowns, one for healing and one for a dark bolt. In idle it
 * faces its target and heals first if that countdown has run out, then casts the bolt. Otherwise,
 * when not on a pillar, it moves or flees based on horizontal distance against the flee range.
 * Moving and fleeing break back to idle as soon as either countdown has run out. OnCast reads
 * m_IsAttacking to decide whether to launch a ScurrierShamanDarkBolt or play the heal, and each
 * cast state's exit handler restarts its own countdown.
 */
using UnityEngine;

public class ScurrierShaman : EnemyController
{
    public enum SHAMAN_STATE
    {
        DARK_BOLT = 10,
        HEAL_ALLY = 11
    }

    protected float m_AttackCountDown;
    protected float m_HealingCountDown;
    protected int m_DarkProjectileDamage;
    /// <summary>
    /// Set when a cast state is chosen in idle; OnCast reads it to pick between bolt and heal.
    /// </summary>
    protected bool m_IsAttacking;
    protected float m_MinimumFleeTime;
    /// <summary>
    /// Holds the flee range during a flee, because OnEnterFlee overwrites the live value.
    /// </summary>
    protected float m_FleeRangeSquaredWhenFleeStart;
    
    protected ScurrierShamanVisualReference m_Ref;
    protected ScurrierShamanData m_Data;
    protected PlayingFX m_SelfFire;
    protected PlayingFX m_DarkBolt;
    protected PlayingFX m_Healing;
    protected CharacterController m_HealingTarget;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SHAMAN_STATE.DARK_BOLT, StateMachineGame.TypeActionState.OnEnter,
            OnEnterDarkBolt);
        mStateMachine.AddState(SHAMAN_STATE.DARK_BOLT, StateMachineGame.TypeActionState.OnExit,
            OnExitDarkBolt);

        mStateMachine.AddState(SHAMAN_STATE.HEAL_ALLY, StateMachineGame.TypeActionState.OnEnter, 
            OnEnterHealAlly);
        mStateMachine.AddState(SHAMAN_STATE.HEAL_ALLY, StateMachineGame.TypeActionState.OnExit, 
            OnExitHealAlly);

        // Both cast states stay allowed while the shaman stands on a pillar.
        m_AllowedPillarState.Add(SHAMAN_STATE.DARK_BOLT);
        m_AllowedPillarState.Add(SHAMAN_STATE.HEAL_ALLY);
        
        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        
        m_Data = GetEnemyData() as ScurrierShamanData;
        m_Ref = VisualReference as ScurrierShamanVisualReference;
        
        // Blue fire is attached in setup with a small local offset and pooled in OnEnemyDeath.
        m_SelfFire = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Bluefire, transform.position, Vector3.zero);
        m_SelfFire.transform.parent = m_Ref.m_FireTransform;
        m_SelfFire.transform.localPosition = new Vector3(0f, .2f, .1f);

        m_HealingCountDown = m_Data.m_HealingCooldown;
        m_AttackCountDown = m_Data.m_DarkBoltCooldown;
        m_MinimumFleeTime = m_Data.m_MinimumFleeTime;
        // Bolt damage is taken from Damage once, at setup.
        m_DarkProjectileDamage = Damage;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target != null)
        {
            // Only x and z count, so height is ignored: dx 3 and dz 4 give 25.
            float squaredXYDistFromTarget = Mathf.Pow(transform.position.x - m_Target.transform.position.x, 2) +
                                             Mathf.Pow(transform.position.z - m_Target.transform.position.z, 2);

            LookAtTarget();
            
            // Healing wins when both countdowns are ready at once.
            if (m_HealingCountDown <= 0f)
            {
                ChangeState(SHAMAN_STATE.HEAL_ALLY);
                m_IsAttacking = false;
            }
            else if (m_AttackCountDown <= 0f)
            {
                ChangeState(SHAMAN_STATE.DARK_BOLT);
                m_IsAttacking = true;
            }
            else if (!IsOnPillar())
            {
                // On a pillar the shaman neither moves nor flees; at exactly the flee range it
                // stays idle.
                if (squaredXYDistFromTarget > m_FleeRange_squared)
                {
                    ChangeState(CHARACTER_STATE.MOVE);
                }
                else if (squaredXYDistFromTarget < m_FleeRange_squared)
                {
                    ChangeState(ENEMY_STATE.FLEE);
                }
            }
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        
        // Either ready countdown ends the move, so the next idle update can start the cast.
        if (m_AttackCountDown <= 0 || m_HealingCountDown <= 0)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected override void OnEnterFlee()
    {
        base.OnEnterFlee();
        // Flee lasts until the earlier countdown is due, but at least the minimum: countdowns of
        // 1.2 and 4 with a minimum of 2 give 2.
        m_FleeCurrentTimer = Mathf.Min(m_AttackCountDown, m_HealingCountDown);
        if (m_FleeCurrentTimer < m_MinimumFleeTime)
        {
            m_FleeCurrentTimer = m_MinimumFleeTime;
        }

        m_FleeRangeSquaredWhenFleeStart = m_FleeRange_squared;
        // Raised to float.MaxValue for the whole flee and restored in OnExitFlee, so any distance
        // test against it counts as inside range.
        m_FleeRange_squared = float.MaxValue;
    }

    protected override void OnUpdateFlee()
    {
        base.OnUpdateFlee();
        // Fleeing ends early once either cast is ready.
        if (m_AttackCountDown <= 0 || m_HealingCountDown <= 0)
        {
            ChangeState(CHARACTER_STATE.IDLE);            
        }
    }

    protected override void OnExitFlee()
    {
        base.OnExitFlee();
        m_FleeRange_squared = m_FleeRangeSquaredWhenFleeStart;
    }

    private void OnEnterDarkBolt()
    {
        LookAtTarget();
        mAnimator.SetTrigger("Casting");
    }

    private void OnExitDarkBolt()
    {
        // Restarting on exit makes the cooldown count from the end of the cast.
        m_AttackCountDown = m_Data.m_DarkBoltCooldown;
        m_IsAttacking = false;
    }

    private void OnEnterHealAlly()
    {
        ChooseEnemyToHeal();
        mAnimator.SetTrigger("Casting");
    }

    private void OnExitHealAlly()
    {
        m_HealingCountDown = m_Data.m_HealingCooldown;
        m_IsAttacking = true;
    }

    private void ChooseEnemyToHeal()
    {
        // Starts from the shaman's own health percentage, so a target must be strictly lower: self
        // at 60% and an ally at 40% picks the ally.
        float lowestHealth = this.HP / (float) this.MaxHP * 100;
        bool hasFoundEnemyToHeal = false;
        var targetableEnemyList = CombatEnemyUtil.GetTargetableEnemyList();
        
        foreach (CharacterController enemy in targetableEnemyList)
        {
            float enemyHealthPercentage = (enemy.HP / (float) enemy.MaxHP) * 100f;
            if (enemyHealthPercentage < lowestHealth)
            {
                lowestHealth = enemyHealthPercentage;
                // Ties keep the earlier list entry because the comparison is strict.
                m_HealingTarget = enemy;
                hasFoundEnemyToHeal = true;
            }
        }

        if (hasFoundEnemyToHeal)
        {
            Vector3 direction = m_HealingTarget.transform.position - transform.position;
            direction.y = 0f;
            // Turns the visual toward the chosen target on the horizontal plane only.
            VisualTransform.forward = direction;
        }
        else
        {
            // No lower-health candidate means the shaman heals itself.
            m_HealingTarget = this;
        }
    } 

    protected virtual void OnCast()
    {
        if (m_IsAttacking)
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance
                .PlaySound("ScurrierShaman_DarkBolt", transform);
            Vector3 origin = m_Ref.m_DarkBoltTransform.position;
            // The bolt is pulled from the "CombatSpecific" pool at the staff's bolt transform.
            m_DarkBolt = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DarkBolt, origin, Vector3.zero, 0f, "CombatSpecific", 0f);
            ScurrierShamanDarkBolt bolt = m_DarkBolt.GetComponent<ScurrierShamanDarkBolt>();
            // Aims at the target's current position with a maximum arc height of 5; no hit colors
            // are passed.
            bolt.Shoot(m_Target.transform.position, m_DarkProjectileDamage, this, 5f, m_Data);

            ChangeState(CHARACTER_STATE.IDLE);
        }
        else
        {
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance
                .PlaySound("ScurrierShaman_Healing", transform);
            Vector3 origin = transform.position;
            // The heal effect is placed near the ground, at y 0.1 below the shaman.
            origin.y = 0.1f;
            m_Healing = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HealingFX, origin, Vector3.forward, 3f);
            m_Healing.transform.parent = transform;
            ScurrierShamanHeal healing = m_Healing.GetComponent<ScurrierShamanHeal>();
            // Both the Init call and the Heal call only run when the heal component is present.
            if (healing != null)
            {
                CharacterController target = this;
                if (m_HealingTarget != null) 
                {
                    target = m_HealingTarget;
                }
                healing.Init(origin, target.transform.position, m_HealingTarget);
                target.Heal(0.15f);
            }

            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected override void UpdateCooldowns()
    {
        // Both countdowns tick in every state that runs UpdateCooldowns.
        m_AttackCountDown -= Time.deltaTime;
        m_HealingCountDown -= Time.deltaTime;
        base.UpdateCooldowns();
    }

    protected override void OnEnemyDeath()
    {
        // Only an active bolt is killed, so a bolt that has already been pooled is left alone.
        if (m_DarkBolt != null && m_DarkBolt.gameObject.activeSelf)
        {
            m_DarkBolt.GetComponent<ScurrierShamanDarkBolt>().Kill();
        }
        if (m_Healing != null && m_Healing.gameObject.activeSelf)
        {
            m_Healing.AddToPool();
            m_Healing = null;
        }

        m_SelfFire.AddToPool();
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
