/*
 * Melee spider enemy run by a small state loop. Idle faces the target and drains an attack
 * cooldown, then switches to moving. While moving, a target touching both the damage and distance
 * samplers starts a leg attack. Damage, attack sound and the attack's end are separate methods,
 * and the end reloads the cooldown and returns to idle. On knock-out the guard leaves an acid
 * splash whose pool damage comes from the Damage_Pool stat.
 */
using UnityEngine;
using BelmeZa;

public class SpiderGuard : EnemyController
{
    public enum SPIDER_GUARD_STATE
    {
        MELEE_ATTACK = 10
    }

    protected SpiderGuardVisualReference mVisualReference;
    protected SpiderGuardData mData;
    /// <summary>
    /// Seconds before idle gives way to moving; counts down only while idle.
    /// </summary>
    protected float mAttackCooldown;
    protected int mPoolDamage;
    
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SPIDER_GUARD_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);

        base.InitStateMachine();

        if(!IsCrowdControlled())
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mVisualReference = GetComponent<SpiderGuardVisualReference>();
        mData = GetEnemyData() as SpiderGuardData;
        mAttackCooldown = mData.mAttackCooldown;
    }

    /// <summary>
    /// Ticks only when called from idle. E.g. a 2 s cooldown at 60 fps takes about 120 idle frames,
    /// after which each idle update requests MOVE until OnLegAttackDone reloads the value.
    /// </summary>
    private void RunAttackCooldown()
    {
        if (mAttackCooldown > 0.0f)
        {
            mAttackCooldown -= Time.deltaTime;
        }
        else
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        LookAtTarget();

        RunAttackCooldown();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if(m_Target == null)
        {
            return;
        }

        // Both samplers must touch the target; the damage sampler alone does not start the attack.
        if(mVisualReference.mDamageCollisionSampler.IsCollidingWith(m_Target.gameObject) && mVisualReference.mDistanceCollisionSampler.IsCollidingWith(m_Target.gameObject))
        {
            ChangeState(SPIDER_GUARD_STATE.MELEE_ATTACK);
        }
    }

    protected override void OnEnterHurt()
    {
        mAnimator.SetBool("IsRunning", false);
        
        base.OnEnterHurt();
    }

    private void OnEnterAttack()
    {
        mAnimator.SetTrigger("LegAttack");
    }

    protected virtual void DealDamage()
    {
        // The contact check only picks the impact effect and hit sound, or the miss sound;
        // MeleeHit below runs either way.
        if(mVisualReference.mDamageCollisionSampler.IsCollidingWith(m_Target.gameObject))
        {
            FXManager.Instance.PlayFX(mData.mMeleeAttackImpact, m_Target.transform.position, Vector3.zero, 1.0f, "CombatSpecific");
            AudioManager.Instance.PlaySound("SpiderGuard_Hurt_SFX", transform);
        }
        else
        {
            AudioManager.Instance.PlaySound("SpiderGuard_Miss_SFX", transform);
        }

        MeleeHit(mVisualReference.mDamageCollisionSampler, Damage);
    }

    protected virtual void PlayAttackSound()
    {
		AudioManager.Instance.PlaySound("SpiderGuard_Attack_SFX", transform);
    }

    protected virtual void OnLegAttackDone()
    {
        mAttackCooldown = mData.mAttackCooldown;
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected override void OnEnterKO()
    {
        AudioManager.Instance.PlaySound("SpiderGuard_SpecialAttack_SFX", transform);

        RaycastHit vHitInfo;
        Ray vRay = new Ray(transform.position + Vector3.up, -Vector3.up);

        Vector3 vSplashPosition = Vector3.zero;

        // The ray starts one unit above the feet and points straight down, ground layer only, with
        // no length limit. E.g. ground found at y = 3 puts the splash at y = 3.1; with no ground
        // hit, the splash sits 0.1 above the guard's own position.
        if(Physics.Raycast(vRay, out vHitInfo, Mathf.Infinity, 1 << LayerConstants.GROUND))
        {
            vSplashPosition = vHitInfo.point;
            vSplashPosition.y += 0.1f;
            CreateAcidSplash(vSplashPosition);
        }
        else
        {
            vSplashPosition = transform.position;
            vSplashPosition.y += 0.1f;
            CreateAcidSplash(vSplashPosition);
        }

        base.OnEnterKO();
    }

    private void CreateAcidSplash(Vector3 aSplashPos)
    {
        PlayingFX vPlayingFx = FXManager.Instance.PlayFX(mData.mAcidSplash, aSplashPos, Vector3.zero, 5.0f, "CombatSpecific");

        AcidSplash vAcidSplash = vPlayingFx.GetComponent<AcidSplash>();
        if(vAcidSplash != null)
        {
            // Pool damage comes from the Damage_Pool stat read in InitEnemyStats, and puddle
            // lifetime comes from the data.
            vAcidSplash.Init(this, mData, mPoolDamage, mData.AcidPuddleDuration, "SpiderGuard_AcidSplash", EPowerColor.NONE);
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mPoolDamage = GetEnemyStat("Damage_Pool");
    }

    /// <summary>
    /// Empty override: a cutscene leaves the guard's current attack and animator state as they are.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        // Do nothing here.
    }
}
