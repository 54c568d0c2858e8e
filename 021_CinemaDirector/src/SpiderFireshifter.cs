/*
 * Ranged spider AI that keeps its distance from its target. From idle it blinks when the blink
 * timer expires, otherwise attacks when the attack timer expires. Failing both, it closes in or
 * backs off by comparing squared ground distance with the flee range. Both timers tick down in
 * UpdateCooldowns and reset when their states exit. An attack ends after three spit-done events, a
 * blink ends from a coroutine, and any received hit forces a flee.
 */
using static StateMachineGame;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using static CharacterController;

public class SpiderFireshifter : EnemyController
{
    public enum SPIDER_FIRESHIFTER_STATE
    {
        ATTACK = 10,
        BLINK = 11,
        MOVE_DEFENSIVE = 12,
    }

    protected SpiderFireshifterVisualReference  m_Ref;
    protected SpiderFireshifterData             m_Data;
    /// <summary>
    /// Body fire effect parented to the fire anchor for the spider's life; released on death.
    /// </summary>
    protected PlayingFX                         m_SelfFireFX;
    /// <summary>
    /// Holds only the latest fireball effect, overwritten on each spit, so death releases just that
    /// one.
    /// </summary>
    protected PlayingFX                         m_FireSpitFX;
    /// <summary>
    /// Seconds until the next attack; it keeps dropping below zero until idle or flee acts on it.
    /// </summary>
    protected float                             m_AttackCooldown;
    protected float                             m_BlinkCooldown;
    /// <summary>
    /// Spit-done events in the current attack; the third ends it.
    /// </summary>
    protected int                               m_NumberOfFireballs;
    
    protected override void InitStateMachine()
    {
        // Attack gets enter, update and exit handlers; blink has none for update because its work
        // runs in a coroutine.
        mStateMachine.AddState(SPIDER_FIRESHIFTER_STATE.ATTACK, TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(SPIDER_FIRESHIFTER_STATE.ATTACK, TypeActionState.Update, OnUpdateAttack);
        mStateMachine.AddState(SPIDER_FIRESHIFTER_STATE.ATTACK, TypeActionState.OnExit, OnExitAttack);

        mStateMachine.AddState(SPIDER_FIRESHIFTER_STATE.BLINK, TypeActionState.OnEnter, OnEnterBlink);
        mStateMachine.AddState(SPIDER_FIRESHIFTER_STATE.BLINK, TypeActionState.OnExit, OnExitBlink);
        
        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data                      = GetEnemyData() as SpiderFireshifterData;
        m_Ref                       = VisualReference as SpiderFireshifterVisualReference;

        m_SelfFireFX                = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Bluefire, transform.position, 
            Vector3.zero, 0f, "CombatSpecific", -1f);
        // Parented to the fire anchor with zero local offset so the flame follows the body.
        m_SelfFireFX.transform.parent = m_Ref.m_FireTransform;
        m_SelfFireFX.transform.localPosition = Vector3.zero;

        m_AttackCooldown            = m_Data.m_AttackCooldown;
        // The first blink comes after half the normal wait: a 10 s blink cooldown gives a first
        // blink 5 s after setup.
        m_BlinkCooldown             = m_Data.m_BlinkCooldown / 2f;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (m_Target == null)
            return;
        // Squared distance on the XZ plane, ignoring height, compared with m_FleeRange_squared to
        // avoid a square root: offsets 3 and 4 give 25.
        float distance = Mathf.Pow(this.transform.position.x - m_Target.transform.position.x, 2) 
            + Mathf.Pow(this.transform.position.z - m_Target.transform.position.z, 2);

        // Priority is blink, then attack, then movement. The last two branches split on one
        // threshold: move when beyond the flee range, flee when within it.
        if (m_BlinkCooldown <= 0)
        {
            ChangeState(SPIDER_FIRESHIFTER_STATE.BLINK);
        }
        else if (m_AttackCooldown <= 0)
        {
            ChangeState(SPIDER_FIRESHIFTER_STATE.ATTACK);
        }
        else if (distance > m_FleeRange_squared)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (distance <= m_FleeRange_squared)
        {
            ChangeState(ENEMY_STATE.FLEE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        if (m_Target == null)
            return;

        float distance = Mathf.Pow(this.transform.position.x - m_Target.transform.position.x, 2) 
            + Mathf.Pow(this.transform.position.z - m_Target.transform.position.z, 2);
        // Once inside the flee range while moving it attacks without checking m_AttackCooldown.
        if (distance < m_FleeRange_squared)
        {
            ChangeState(SPIDER_FIRESHIFTER_STATE.ATTACK);
        }
    }

    protected override void OnUpdateFlee()
    {
        base.OnUpdateFlee();

        float distance = Mathf.Pow(this.transform.position.x - m_Target.transform.position.x, 2) 
            + Mathf.Pow(this.transform.position.z - m_Target.transform.position.z, 2);
        // Flee ends when the attack is ready or the spider is beyond the flee range; idle then
        // picks the next action.
        if (m_AttackCooldown <= 0 || distance > m_FleeRange_squared)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }
    
    protected override void OnExitFlee()
    {
        // Does not call the base exit; it only clears the running animation flag.
        mAnimator.SetBool("IsRunning", false);
    }

    private void OnEnterAttack()
    {
        // Reset on entry too, so a volley always starts counting from zero.
        m_NumberOfFireballs = 0;
        LookAtTarget();
        mAnimator.SetTrigger("Attack");
    }

    private void OnUpdateAttack()
    {
        // Crowd control cuts the volley short through idle, and OnExitAttack still restarts the
        // cooldown.
        if (IsCrowdControlled())
        {
            mStateMachine.SetState(CHARACTER_STATE.IDLE);
        }

        LookAtTarget();
    }

    private void OnExitAttack()
    {
        m_NumberOfFireballs     = 0;
        // Reset on exit rather than entry, so the wait counts from when the volley ends or is
        // interrupted.
        m_AttackCooldown        = m_Data.m_AttackCooldown;
    }

    protected override void UpdateCooldowns()
    {
        // Both timers drop every tick in any state and stay negative until idle or flee picks them
        // up.
        m_AttackCooldown        -= Time.deltaTime;
        m_BlinkCooldown         -= Time.deltaTime;
        base.UpdateCooldowns();
    }

    protected virtual void OnSpit()
    {
        // A crowd-controlled spider skips this shot but still gets its spit-done count.
        if (IsCrowdControlled())
            return;

        LookAtTarget();

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifter_Attack_SFX", this.transform, 1, 0);
        m_FireSpitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Fireball, m_Ref.m_ProjectileTransform.position);
        SpiderFireshifterFireball fireball = m_FireSpitFX.GetComponent<SpiderFireshifterFireball>();
        // Aims at the target's position at this moment with an arc peak of 5; a moving target can
        // leave the landing point.
        fireball.Shoot(m_Target.transform.position, Damage, this, 5f, m_Data);
    }

    private void OnSpitAcidDone()
    {
        m_NumberOfFireballs++;
        // The third completed spit returns to idle, which runs OnExitAttack.
        if (m_NumberOfFireballs >= 3)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }    
    }

    protected virtual void OnEnterBlink()
    {
        LookAtTarget();
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Teleport, this.transform.position, 
            Vector3.zero, 1.5f);
        // The actual move is delayed inside the coroutine; this method only plays the departure
        // flash and sound.
        StartCoroutine(TeleportToOtherSide());

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifter_Blink_SFX", this.transform, 1, 0);
    }

    protected virtual IEnumerator TeleportToOtherSide()
    {
        yield return new WaitForSeconds(.5f);
        Vector3 spiderPos           = transform.position;
        Vector3 toKnight            = m_Target.transform.position - this.transform.position;
        // Mirrors the spider across its target: spider at (0,0,0) and target at (3,0,4) give
        // (6,0,8). The assignment moves the transform there before the arena clamp below.
        Vector3 desiredPos          = transform.position += toKnight * 2f;
        Vector3 teleportPos         = MonoSingleton<CombatManager>.Instance.
            GetClosestPositionInArenaForObject(GetComponent<Collider>(), desiredPos, 0f);
        transform.position          = teleportPos;
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Teleport, teleportPos, 
            Vector3.zero, 1.5f);
        
        yield return new WaitForSeconds(.5f);        
        // Leaving blink runs OnExitBlink, which restarts the full blink cooldown, about one second
        // after the blink began.
        ChangeState(CHARACTER_STATE.IDLE);
    }

    private void OnExitBlink()
    {
        m_BlinkCooldown = m_Data.m_BlinkCooldown;
    }

    public override void ReceiveHit(HitData aHitData)
    {
        // Flee is set before the base handles the hit, so any hit cuts an attack or blink short.
        ChangeState(ENEMY_STATE.FLEE);
        base.ReceiveHit(aHitData);
    }

    protected override void OnEnemyDeath()
    {
        // Each effect is released only while still active, and the reference is cleared so a
        // second call cannot pool it twice.
        if (m_SelfFireFX != null && m_SelfFireFX.gameObject.activeSelf)
        {
            m_SelfFireFX.AddToPool();
            m_SelfFireFX = null;
        }

        if (m_FireSpitFX != null && m_FireSpitFX.gameObject.activeSelf)
        {
            m_FireSpitFX.AddToPool();
            m_FireSpitFX = null;
        }
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
