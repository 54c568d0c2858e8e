/*
 * Drives the spearmaster through three states of its own (move back, spear throw, piercing attack)
 * added to the base controller's state machine. Each idle update picks one move in priority order:
 * a piercing attack if it is ready, in range and the enemy is off a pillar; otherwise a spear
 * throw if ready and in range; otherwise backing away from a close target or chasing a distant
 * one. Two countdowns, lowered in UpdateCooldowns, gate the attacks and are refilled when an
 * attack is chosen. OnSpearThrown, OnPiercingStrike and OnPiercingStrikeEnd launch the projectile
 * and open and close the strike's damage window.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class ScurrierSpearmaster : EnemyController
{
    protected ScurrierSpearmasterData m_Data;
    protected ScurrierSpearmasterVisualReference m_VisualReference;
    /// <summary>
    /// Seconds left before each attack may start again. They are not clamped and can go negative,
    /// which the Can checks treat as ready.
    /// </summary>
    protected float m_PiercingStrikeCountdown;
    protected float m_ThrowSpearCountdown;
    protected int m_PiercingStrikeDamage;
    /// <summary>
    /// True from OnPiercingStrike until OnPiercingStrikeEnd. Damage ticks happen only while it is
    /// set.
    /// </summary>
    protected bool m_IsStriking;
    /// <summary>
    /// Starts at 0, so the first tick lands on the first update after the strike opens.
    /// </summary>
    protected float m_StrikeDamageCooldown;

    protected HitData m_SpearHitData;

    protected PlayingFX m_ThrownSpear;
    protected PlayingFX m_SpearCharge;
    
    public enum SCURRIER_SPEARMASTER_STATE
    {
        MOVE_BACK = 10,
        THROW_SPEAR = 11,
        PIERCING_ATTACK = 12
    }

    protected override void InitStateMachine() {
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveBack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveBack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnExit, OnExitMoveBack);

        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR, StateMachineGame.TypeActionState.OnEnter, OnEnterSpearThrow);

        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPiercingAttack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdatePiercingAttack);

        // Only the throw is allowed on a pillar, which matches the !m_IsOnPillar guards in
        // OnUpdateIdle.
        m_AllowedPillarState.Add(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        
        // GetData must return ScurrierSpearmasterData. Otherwise the as-cast gives null and the
        // countdown setup below fails.
        m_Data = GetData() as ScurrierSpearmasterData;
        m_SpearHitData = new HitData(Damage, this);
        m_VisualReference = VisualReference as ScurrierSpearmasterVisualReference;

        // Both attacks start on full cooldown. With the defaults, no throw comes before 3 s and no
        // piercing strike before 10 s.
        m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
        m_ThrowSpearCountdown = m_Data.m_ThrowSpearCooldown;
    }

    protected override void UpdateCooldowns()
    {
        m_PiercingStrikeCountdown -= Time.deltaTime;
        m_ThrowSpearCountdown -= Time.deltaTime;

        base.UpdateCooldowns();
    }

    private bool CanStartPiercingAttack()
    {
        if (m_PiercingStrikeCountdown > 0)
            return false;

        // The range test uses strict less-than, so a target exactly 5 away (default) is out of
        // piercing range.
        return (Vector3.Distance(transform.position, m_Target.transform.position)) < m_Data.m_PiercingAttackRange;
    }

    private bool CanThrowSpear()
    {
        if (m_ThrowSpearCountdown > 0)
            return false;

        return (Vector3.Distance(transform.position, m_Target.transform.position)) < m_Data.m_ThrowSpearRange;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if(m_Target == null)
            return;

        // The order sets the priority: a ready piercing strike wins over a ready throw.
        if (CanStartPiercingAttack() && !m_IsOnPillar)
        {
            ChangeState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK);
            // The cooldown restarts when the attack is chosen, not when it ends.
            m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
        }
        else if (CanThrowSpear())
        {
            LookAtTarget();

            ChangeState(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR);
            m_ThrowSpearCountdown = m_Data.m_ThrowSpearCooldown;
        }
        else if (!m_IsOnPillar)
        {
            // With the defaults, a target at 10 or closer makes it back away, one beyond 20 makes
            // it chase, and one at 15 with both attacks cooling leaves it idle.
            float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);
            if (distToTarget <= m_Data.m_MinTargetDistToFlee)
                ChangeState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK);
            else if (distToTarget > m_Data.m_ThrowSpearRange)
                ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target == null)
            return;

        float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);
        // With the default ranges the first two checks already imply the third, so moving stops
        // once the target is within 20.
        if (CanStartPiercingAttack() || CanThrowSpear() || distToTarget < m_Data.m_ThrowSpearRange)
            ChangeState(CHARACTER_STATE.IDLE);
    }

    protected void OnEnterMoveBack()
    {
        // The exit action passes +0.5 to undo this, so the two calls must stay paired.
        ChangeMoveSpeed(-0.5f, true);

        mAnimator.SetBool("IsMovingBack", true);
    }

    protected void OnExitMoveBack()
    {
        ChangeMoveSpeed(0.5f, true);

        mAnimator.SetBool("IsMovingBack", false);
    }

    protected void OnUpdateMoveBack()
    {
        LookAtTarget();
        float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);

        // Backing away ends as soon as an attack is ready or the target is beyond the flee
        // distance.
        if (CanStartPiercingAttack() || CanThrowSpear() || distToTarget > m_Data.m_MinTargetDistToFlee)
        {
            ChangeState(CHARACTER_STATE.IDLE);
            return;
        }

        // Points from the target to this enemy. With self at (0,0,0) and target at (3,0,0), the
        // flee point is (-4,0,0) before it is clamped into the arena.
        Vector3 targetDir = this.transform.position - m_Target.transform.position;
        Vector3 fleeTarget = transform.position + targetDir.normalized * 4.0f;
        fleeTarget = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), fleeTarget, 0);
        MoveTowards(fleeTarget, false);
    }

    protected virtual void OnSpearThrown()
    {
        // The spear effect spawns at the held spear, then takes the visual transform's facing.
        m_ThrownSpear = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Spear, m_VisualReference.m_Spear.transform.position, transform.forward);
        m_ThrownSpear.transform.forward = VisualTransform.forward;
        StickyProjectile stickyProjectile = m_ThrownSpear.GetComponent<StickyProjectile>();
        // The spear is aimed at where the target stands at the moment of the throw.
        stickyProjectile.Shoot(m_Target.transform.position, m_SpearHitData, m_Data.m_SpearImpact, null, null, false, 5.0f, string.Empty);
        // The held spear stays hidden until ReloadSpear shows it again.
        m_VisualReference.m_Spear.SetActive(false);

        StartCoroutine("ReloadSpear");

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);        
    }

    IEnumerator ReloadSpear() {
        // Counts down about 2 seconds of frame time before showing the held spear.
        float reloadTime = 2f;
        while(reloadTime > 0f) {
            reloadTime -= Time.deltaTime;
            yield return null;
        }
        m_VisualReference.m_Spear.SetActive(true);
    }

    protected void OnEnterSpearThrow()
    {
        LookAtTarget();
        mAnimator.SetTrigger("StartThrowSpear");
    }

    protected void OnEnterPiercingAttack()
    {
        // Shows the spear even if ReloadSpear has not finished, so the strike always has a visible
        // spear.
        m_VisualReference.m_Spear.SetActive(true);
        mAnimator.SetTrigger("StartPiercingStrike");
        // The charge effect is parented to the spear with zero local offset so it follows it. It
        // is kept in m_SpearCharge so the strike's end or a KO can return it to the pool.
        m_SpearCharge = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeCharge, m_VisualReference.m_Spear.transform.position, Vector3.forward);
        m_SpearCharge.transform.parent = m_VisualReference.m_Spear.transform;
        m_SpearCharge.transform.localPosition = Vector3.zero;
        m_SpearCharge.transform.localRotation = Quaternion.identity;

        // Resetting here means damage starts only after OnPiercingStrike sets the flag.
        m_IsStriking = false;
        m_StrikeDamageCooldown = 0;
    }

    protected void OnUpdatePiercingAttack()
    {
        if (m_IsStriking)
        {
            m_StrikeDamageCooldown -= Time.deltaTime;
            // With the 0.2 default, a tick lands on the first striking update and then about every
            // 0.2 s, so a 1 s strike gives about five or six hits.
            if (m_StrikeDamageCooldown <= 0)
            {
                m_StrikeDamageCooldown = m_Data.m_StrikeDmgInterval;
                CollisionSampler collider = ((ScurrierSpearmasterVisualReference)VisualReference).m_PiercingStrikeCollider;
                MeleeHit(collider, m_PiercingStrikeDamage, false);
            }            
        }
        else
        {
            // Runs on every update outside the damage window, so the strike sound is cut both
            // before the strike opens and after it ends.
            MonoSingleton<AudioManager>.Instance.StopSound(GetEnemyData().Name + "_SpecialAttack_SFX");
        }
    }

    protected virtual void OnPiercingStrike()
    {
        m_IsStriking = true;
        GameObject go = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeRelease, m_VisualReference.m_Spear.transform.position, Vector3.forward, 3.0f).gameObject;
        go.transform.parent = m_VisualReference.m_Spear.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);
    }


    protected void OnPiercingStrikeEnd()
    {
        m_IsStriking = false;

        // Clearing the field after pooling stops the KO handler from pooling the same effect a
        // second time.
        if (m_SpearCharge)
        {
            m_SpearCharge.AddToPool();
            m_SpearCharge = null;
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_PiercingStrikeDamage = GetEnemyStat("Piercing_Strike");
    }

    protected override void OnEnterKO()
    {
        base.OnEnterKO();

        // If KO interrupts a charge, the charge effect is returned to the pool here.
        if (m_SpearCharge)
        {
            m_SpearCharge.AddToPool();
            m_SpearCharge = null;
        }
    }

    protected override void CancelAttackForCutscene()
    {
        
    }
}
