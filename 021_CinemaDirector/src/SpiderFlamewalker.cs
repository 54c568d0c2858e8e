/*
 * A melee spider that closes on its target and leaves a damaging fire trail. It attacks when
 * within MELEE_RANGE and its countdown has expired. The trail starts after a data delay and deals
 * "Fire Trail" stat damage, and a flame effect attaches to the flame anchor when spawning ends. On
 * KO it releases the trail and gives a strong "Explosion" hit to nearby knight-layer colliders. It
 * then returns to the pool at the end of that frame.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CharacterController;

public class SpiderFlamewalker : EnemyController
{
    public enum SPIDER_SLAMEWALKER_STATE
    {
        ATTACK = 10,
    }

    /// <summary>
    /// One threshold for both checks: moving stops below it, and idle attacks within it.
    /// </summary>
    protected const float                   MELEE_RANGE = 4f;

    protected SpiderFlamewalkerData         m_Data;
    /// <summary>
    /// Seconds left before the next attack; reset on entering attack, so it counts from the start
    /// of a swing.
    /// </summary>
    protected float                         m_AttackCountdown;
    protected int                           m_ExplosionDamage;
    protected int                           m_FireTrailDamage;
    protected PlayingFX                     m_FireTrail;
    protected PlayingFX                     m_Fire;
    protected SpiderFlamewalkerVisualReference m_VisualReference;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SPIDER_SLAMEWALKER_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(SPIDER_SLAMEWALKER_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);

        base.InitStateMachine();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_ExplosionDamage               = GetEnemyStat("Explosion");
        m_FireTrailDamage               = GetEnemyStat("Fire Trail");
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetData() as SpiderFlamewalkerData;
        m_AttackCountdown = m_Data.m_AttackCooldown;
        m_VisualReference = VisualReference as SpiderFlamewalkerVisualReference;

        // Started on every setup; it waits the data delay before creating the trail.
        StartCoroutine(CreateFireTrail());
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();

        m_Fire                      = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, this.transform.position,
             Vector3.zero, 0f, "CombatSpecific", -1f);
        // Attached to the flame anchor with zero local offset so the flame rides on the body.
        m_Fire.transform.parent     = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void UpdateCooldowns()
    {
        m_AttackCountdown           -= Time.deltaTime;

        base.UpdateCooldowns();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target == null)
            return;

        // Full 3D distance, including height.
        float distance = Vector3.Distance(transform.position, m_Target.transform.position);

        //If too far, go to moving state
        if (distance > MELEE_RANGE)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (m_AttackCountdown <= 0)
        {
            ChangeState(SPIDER_SLAMEWALKER_STATE.ATTACK);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target == null)
            return;

        float distance = Vector3.Distance(transform.position, m_Target.transform.position);

        // At exactly 4 units the spider stays in its current state, since idle leaves only above 4
        // and moving only below 4.
        if (distance < MELEE_RANGE)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected void OnEnterAttack()
    {
        m_AttackCountdown           = m_Data.m_AttackCooldown;
        LookAtTarget();
        mAnimator.SetTrigger("Attack");
    }

    protected void OnAttackHit()
    {
        CollisionSampler attackCollision = m_VisualReference.m_AttackCollision;
        // Uses the visual reference's sampler and the Damage stat; SpiderFighter overrides
        // MeleeHit to also record whether it connected.
        MeleeHit(attackCollision, Damage, IsAlly(), null, null, null);
    }

    protected void OnExitAttack()
    {
        // Clears a trigger that was set but not consumed, so leaving the state cannot replay the
        // attack.
        mAnimator.ResetTrigger("Attack");
    }

    protected override void OnEnterKO()
    {
        base.OnEnterKO();
        // Unity's object test: true only for a live, non-destroyed trail effect.
        if (m_FireTrail)
        {
            m_FireTrail.AddToPool();
            m_FireTrail             = null;
        }
        Explode();
    }

    public void PlaySoundAttack()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX");
    }

    protected virtual void Explode()
    {
        HitData explosionHit        = new(m_ExplosionDamage, this);
        explosionHit.HitStrength    = EHitStrength.STRONG;

        // Only knight-layer colliders are tested, and each hitable one receives the same strong
        // hit.
        Collider[] colliders        = Physics.OverlapSphere(this.transform.position, m_Data.m_ExplosionRadius, (int)LayerMaskConstants.KNIGHT);
        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].GetComponent<HitableObject>() != null)
                colliders[i].GetComponent<HitableObject>().ReceiveHit(explosionHit);
        }

        // The sound name is the enemy data name followed by "_SpecialAttack_SFX".
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX");
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.EXPLOSION_2, this.transform.position,
            Vector3.zero, 2f, "CombatSpecific", -1f);
        if (m_Fire != null)
            m_Fire.AddToPool();

        StartCoroutine(DelayAndRemoveToPool());
    }

    protected IEnumerator DelayAndRemoveToPool()
    {
        // Pooling waits until the end of the frame, so the rest of this frame runs with the spider
        // still active.
        yield return new WaitForEndOfFrame();
        ReturnToPool(true);
    }

    protected IEnumerator CreateFireTrail()
    {
        yield return new WaitForSeconds(m_Data.m_FireTrailStartDelay);

        m_FireTrail                 = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FireTrail,
            transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific", -1f);
        // Parented to the flame anchor so the trail moves with the spider.
        m_FireTrail.transform.SetParent(m_VisualReference.m_FlameBase);
        // The trail deals the "Fire Trail" stat damage at the data hit frequency, with this
        // spider's object as its source.
        m_FireTrail.GetComponent<DamageTrail>().Init(m_Data.m_FireTrailHitFrequency, -1, m_FireTrailDamage, 1f, 
            "Fire_Hit_SFX", this.gameObject, EPowerColor.NONE);
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
