/*
 * An exploding goblin that keeps its distance and spits fireballs at its target. Each idle frame
 * compares the target distance against the spit range. It spits when the cooldown is over and the
 * target is in range. Otherwise it backs away when closer than 60% of the range, and advances when
 * beyond the range. MOVE_BACK steps away from the target, and SPIT_FIRE triggers the attack
 * animation. OnFireSpitted launches the fireball. A flame effect is attached once spawning ends
 * and is returned to its pool before the base explosion.
 */
using BelmeZa;
using UnityEngine;

public class FireSpitterGloblin : ExplodingGloblin
{
    public enum FIRE_SPITTER_STATE
    {
        MOVE_BACK = 10,
        SPIT_FIRE = 11
    }

    protected FireSpitterGloblinData m_Data;
    protected FireSpitterGloblinVisualReference m_VisualReference;

    /// <summary>
    /// Cooldown until spitter can spit fire again
    /// </summary>
    protected float m_SpitFireCountdown;

    /// <summary>
    /// This value is read from the "Explosion" enemy stat. SetupEnemy uses it only when the
    /// explosion radius is positive.
    /// </summary>
    protected int m_SpitterExplosionDamage;

    protected PlayingFX m_Fire;


    protected override void InitStateMachine()
    {
        mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveBack);
        mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveBack);
        mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnExit, OnExitMoveBack);

        mStateMachine.AddState(FIRE_SPITTER_STATE.SPIT_FIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterSpitFire);
        m_AllowedPillarState.Add(FIRE_SPITTER_STATE.SPIT_FIRE);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_VisualReference = VisualReference as FireSpitterGloblinVisualReference;
        m_Data = GetData() as FireSpitterGloblinData;

        // With a radius of 0 or less, the explosion is set up with 0 damage.
        var explosionDamage = (m_Data.m_ExplosionRadius > 0f) ? m_SpitterExplosionDamage : 0;
        SetupExplosion(m_Data.m_ExplosionDelay, m_Data.m_ExplosionRadius, explosionDamage, m_VisualReference.MainRenderer);

        // The countdown starts full, so the first spit waits one whole cooldown after setup.
        m_SpitFireCountdown = m_Data.m_SpitFireCooldown;
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        // The flame effect is parented to the flame base at zero local offset so it follows the
        // model. It is kept in m_Fire so KillFireFX can return it.
        m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, this.transform.position, Vector3.zero, 0f, "CombatSpecific");
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void UpdateCooldowns()
    {
        // The countdown keeps falling below zero while idle. CanSpitFire only checks whether it is
        // still above zero.
        m_SpitFireCountdown -= Time.deltaTime;
        base.UpdateCooldowns();
    }

    private bool CanSpitFire()
    {
        if (m_SpitFireCountdown > 0f)
            return false;

        // The range test is strict: a target exactly at m_SpitFireRange is out of range.
        return Vector3.Distance(transform.position, m_Target.transform.position) < m_Data.m_SpitFireRange;
    }

    protected override void OnUpdateIdle()
    {
        if (m_Target == null)
            return;

        if (CanSpitFire())
        {
            ChangeState(FIRE_SPITTER_STATE.SPIT_FIRE);
            // The cooldown restarts when the spit is chosen, not when the fireball leaves the
            // mouth.
            m_SpitFireCountdown = m_Data.m_SpitFireCooldown;
        }
        else if (m_IsOnPillar == false)
        {
            // This is only reached off a pillar. On a pillar the goblin never moves back or
            // forward and only spits.
            var distance = Vector3.Distance(transform.position, m_Target.transform.position);
            // For example, with a range of 10, a distance of 6 or less moves back and more than 10
            // moves in. Between those it stays idle until the cooldown ends.
            if (distance <= m_Data.m_SpitFireRange * 0.6f)
            {
                ChangeState(FIRE_SPITTER_STATE.MOVE_BACK);
            }
            else if (distance > m_Data.m_SpitFireRange)
            {
                ChangeState(CHARACTER_STATE.MOVE);
            }
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target)
        {
            var distance = Vector3.Distance(transform.position, m_Target.transform.position);
            // Moving stops as soon as the target is inside range, even if the cooldown is still
            // running. Idle then decides whether to wait or retreat.
            if (CanSpitFire() || (distance < m_Data.m_SpitFireRange))
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
    }

    protected void OnEnterMoveBack()
    {
        mAnimator.SetBool("IsMovingBack", true);
    }

    protected void OnExitMoveBack()
    {
        mAnimator.SetBool("IsMovingBack", false);
    }

    protected void OnUpdateMoveBack()
    {
        LookAtTarget();

        var distance = Vector3.Distance(transform.position, m_Target.transform.position);
        // Retreat ends once the distance passes 60% of the range or a spit becomes available.
        if (CanSpitFire() || distance > m_Data.m_SpitFireRange * 0.6f)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
        else
        {
            // The direction points from the target to the goblin, so the destination lies 4 units
            // farther from the target. It is then pulled back inside the arena.
            var dir = transform.position - m_Target.transform.position;
            var destination = transform.position + dir.normalized * 4f;
            destination = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), destination);
            MoveTowards(destination, false);
        }
    }

    private void OnEnterSpitFire()
    {
        LookAtTarget();

        mAnimator.SetTrigger("SpitFire");
        // The sound name is built from the enemy's name plus a fixed suffix.
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
    }

    protected virtual void OnFireSpitted()
    {
        // The FIRE_SPIT effect spawns at the mouth. Its FireBallProjectile is aimed at the
        // target's current position with a 4-second lifetime and an arc height of 2.
        var projectile = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIRE_SPIT, m_VisualReference.m_Mouth.transform.position, transform.forward, 0f, "CombatSpecific");
        var fireBall = projectile.GetComponent<FireBallProjectile>();
        fireBall.Init(this, Damage);
        fireBall.Shoot(m_Target.transform.position, 4f, 2f);
    }

    public void SpawnDust()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1f, "CombatSpecific");
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        m_SpitterExplosionDamage = GetEnemyStat("Explosion");
    }

    protected override void Explode()
    {
        // The flame is removed first, so it doesn't remain after the base explosion runs.
        KillFireFX();
        base.Explode();
    }

    protected void KillFireFX()
    {
        // The null check and the cleared reference make repeat calls do nothing.
        if (m_Fire == null)
            return;

        m_Fire.AddToPool();
        m_Fire = null;
    }

}
