/*
 * Drives a pooled fox companion through a small state machine. Init stores the data and caster,
 * builds the hit data and passes straight from initialisation to orbit. In orbit, the fox circles
 * the caster at a fixed radius; whenever it has no target and is not attacking, it takes the
 * closest enemy and switches to attack. The attack coroutine leaps to the target, hits it, runs
 * back within orbit range and returns to orbit, and the target is cleared after the cooldown so
 * that a new one gets picked. Update and FixedUpdate forward to the machine only after Init has
 * created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritFoxKitsune : UnityBehaviour, IPoolableObject
{
    private const string ATT_SFX = "SpiritFox_Attack_SFX";
    private const string HIT_SFX = "SpiritFox_Hit_SFX";
    private const string LEAP_TRIGGER = "to_attack";
    private const float FX_DURATION = 2f;
    /// <summary>
    /// Compared with squared distances; a squared value of 1 still means 1 unit.
    /// </summary>
    private const float MIN_DISTANCE_TO_TARGET = 1f;
    private const float MIN_DISSOLVE = 1f;
    private const float MAX_DISSOLVE = 0f;

    private const float DISSOLVE_SPEED = 3f;
    
    public Animator m_Animator = null;

    /// <summary>
    /// Howl handle, nulled by its completion callback, so only one howl plays at a time.
    /// </summary>
    private AudioObject m_HowlSFX = null;
    
    private SpiritFoxData m_Data = null;
    private KnightController m_Caster = null;
    private CharacterController m_CurrentTarget = null;
    private HitData m_HitData = null;
    private StateMachineGame m_StateMachine = null;
    /// <summary>
    /// True from entering attack until leaving it; stops orbit from picking or clearing a target in
    /// between.
    /// </summary>
    private bool m_IsAttacking = false;
    /// <summary>
    /// Handle of the running Attack coroutine, so that exactly that coroutine can be stopped.
    /// </summary>
    private Coroutine m_AttackRoutine = null;
    /// <summary>
    /// Time in orbit since entering it or since the last target clear, compared with
    /// m_FoxAttackCoolDown.
    /// </summary>
    private float m_Timer = 0;

    #region Unity Methods
    
    public void Init(SpiritFoxData aData, KnightController aCaster)
    {
        m_Data = aData;
        m_Caster = aCaster;
        m_IsAttacking = false;

        // Enters initialisation, which switches to orbit at once.
        InitStateMachine();

        // Starts the fox one orbit radius in front of the caster, the radius the orbit update then
        // keeps.
        transform.position += (aCaster.transform.forward * m_Data.m_FoxOrbitDistance);
        transform.rotation = Quaternion.identity;

        // Built once per Init and reused for every bite.
        m_HitData = new HitData(m_Data.m_FlatDamage, aCaster, aData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent,
            PowerColor = m_Data.GenericData.PowerColor,
            HitSoundName = HIT_SFX,
            HitFX = m_Data.m_HitFX,
            FxPoolName = "Power",
            HitStrength = m_Data.m_HitStrength
        };
    }

    #region FSM

    private void InitStateMachine()
    {
        m_StateMachine = new StateMachineGame();

        m_StateMachine.AddState(EFoxState.INITIALISATION,StateMachineGame.TypeActionState.OnEnter, OnEnterInitialisation);
        
        m_StateMachine.AddState(EFoxState.ORBIT,StateMachineGame.TypeActionState.OnEnter, OnEnterObrit);
        // Orbit movement runs in FixedUpdate, while the dead-target check for attack runs in
        // Update.
        m_StateMachine.AddState(EFoxState.ORBIT,StateMachineGame.TypeActionState.FixedUpdate, OnUpdateOrbit);
        m_StateMachine.AddState(EFoxState.ORBIT,StateMachineGame.TypeActionState.OnExit, OnExitOrbit);
        
        m_StateMachine.AddState(EFoxState.ATTACK,StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        m_StateMachine.AddState(EFoxState.ATTACK,StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        m_StateMachine.AddState(EFoxState.ATTACK,StateMachineGame.TypeActionState.OnExit, OnExitAttack);

        m_StateMachine.AddState(EFoxState.DESPAWN, StateMachineGame.TypeActionState.OnEnter, OnEnterDespawn);
        
        m_StateMachine.SetState(EFoxState.INITIALISATION);
    }

    private void FixedUpdate()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.SMFixedUpdate();
        }
    }

    private void Update()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.SMUpdate();
        }
    }

    private void OnEnterDespawn()
    {
        StopAllCoroutines();
    }

    private IEnumerator SpawnOut()
    {
        yield return null;
    }


    private void OnExitAttack()
    {
        m_IsAttacking = false;
        // Stops the running leap through its stored handle.
        StopAttackRoutine();
    }

    private void StopAttackRoutine()
    {
        if (m_AttackRoutine != null)
        {
            StopCoroutine(m_AttackRoutine);
            m_AttackRoutine = null;
        }
    }

    private void OnUpdateAttack()
    {
        // If the target dies mid-attack the leap stops and the fox returns to orbit. The dead
        // target stays set until the cooldown clears it.
        if (m_CurrentTarget != null && m_CurrentTarget.IsDead())
        {
            StopAttackRoutine();
            m_StateMachine.SetState(EFoxState.ORBIT);            
        }
    }

    private IEnumerator Attack()
    {
        if (m_CurrentTarget != null)
        {
            if (m_HowlSFX == null)
            {
                m_HowlSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(ATT_SFX, transform.position, 0);
                if (m_HowlSFX != null)
                    m_HowlSFX.SetPlayingCompleteCallback(aAudioObject => { m_HowlSFX = null;});
            }
            
            float distanceToTarget = Vector3.SqrMagnitude(transform.position - m_CurrentTarget.Position);

            m_Animator.SetTrigger(LEAP_TRIGGER);
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_LaunchFX, transform.position, m_CurrentTarget.Position - transform.position, FX_DURATION, "Power");

            // Moves at m_FoxRunAttackSpeed units per second, facing the target with its right
            // axis, until in range or the target dies.
            while (distanceToTarget > MIN_DISTANCE_TO_TARGET && !m_CurrentTarget.IsDead())
            {
                transform.right = m_CurrentTarget.Position - transform.position;
                transform.position = Vector3.MoveTowards(transform.position, m_CurrentTarget.Position, m_Data.m_FoxRunAttackSpeed * Time.deltaTime);
                
                distanceToTarget = Vector3.SqrMagnitude(transform.position - m_CurrentTarget.Position);
                yield return null;
            }

            if(m_CurrentTarget)
                m_CurrentTarget.ReceiveHit(m_HitData);
                
            // Then runs back until its squared distance to the caster is at most
            // m_DistanceToStartOrbiting.
            distanceToTarget = Vector3.SqrMagnitude(transform.position - m_Caster.Position);

            while (distanceToTarget > m_Data.m_DistanceToStartOrbiting)
            {
                transform.right = m_Caster.Position - transform.position;
                transform.position = Vector3.MoveTowards(transform.position, m_Caster.Position, m_Data.m_FoxRunAttackSpeed * Time.deltaTime);
                
                distanceToTarget = Vector3.SqrMagnitude(transform.position - m_Caster.Position);
                yield return null;
            }

            // Entering orbit resets the timer, so the next target clear waits a full cooldown.
            m_StateMachine.SetState(EFoxState.ORBIT);

        }
        else
        {
            // No enemy was found; the fox returns to orbit and looks again on its next fixed step.
            m_StateMachine.SetState(EFoxState.ORBIT);
        }
        
    }

    private void OnEnterAttack()
    {
        m_IsAttacking = true;
        // Stops any earlier leap so only one Attack coroutine runs.
        StopAttackRoutine();
        m_AttackRoutine = StartCoroutine(Attack());
    }

    private void OnExitOrbit()
    {
        StopCoroutine(Attack());
    }

    private void OnUpdateOrbit()
    {
        // Snaps the fox back to m_FoxOrbitDistance from the caster, so the radius holds while the
        // caster moves.
        transform.position = m_Caster.Position + ((transform.position - m_Caster.Position).normalized * m_Data.m_FoxOrbitDistance);

        transform.forward = transform.position - m_Caster.Position;
        // Faces away from the caster, then rotates around it on the world vertical by
        // m_FoxOrbitSpeed degrees per second.
        transform.RotateAround(m_Caster.Position, Vector3.up, m_Data.m_FoxOrbitSpeed * Time.deltaTime);

        if (m_CurrentTarget == null && !m_IsAttacking)
        {
            m_CurrentTarget = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
            m_StateMachine.SetState(EFoxState.ATTACK);
        }

        m_Timer += Time.deltaTime;
        // Example: with a cooldown of 3, the target is cleared about 3 seconds into orbit and the
        // next step picks the closest enemy.
        if (m_Timer > m_Data.m_FoxAttackCoolDown && !m_IsAttacking)
        {
            m_Timer = 0;
            m_CurrentTarget = null;
        }
    }

    private void OnEnterObrit()
    {
        m_Timer = 0;
        StopCoroutine(Attack());
    }

    private void OnEnterInitialisation()
    {
        m_StateMachine.SetState(EFoxState.ORBIT);
    }


    public void OnEnterPool()
    {
        // Poof effect at the fox's position, tinted with m_FXColours.
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PoofFX, transform.position, Vector3.zero, FX_DURATION, "Power").SetFxColor(m_Data.m_FXColours);
    }

    public void OnExitPool()
    {
            // Reloads the fox data from the spirit fox power entry each time it leaves the pool.
            m_Data = PowerUtil.GetPowerData(EPower.SPIRIT_FOX).SpecificData as SpiritFoxData;
    }

    #endregion
    #endregion
}
