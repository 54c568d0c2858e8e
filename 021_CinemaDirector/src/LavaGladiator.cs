/*
 * Drives a melee enemy that alternates between swinging at a nearby target and a periodic war cry
 * that buffs nearby enemies. Idle picks the war cry when its countdown has run out, otherwise
 * attacks inside melee range or moves, and moving hands back to idle when in range or when the cry
 * is ready. The cry resets the countdown on entry; OnWarCryShouted gathers enemies in a sphere and
 * starts a coroutine that shows fire auras and, after a short delay, gives each gathered enemy a
 * damage and hit-visual status effect. m_EnemiesInRange carries the gathered list between those
 * two steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;
using BelmeZa.CommonInterface;


public class LavaGladiator : EnemyController
{
    public enum LAVA_GLADIATOR_STATE
    {
        ATTACK = 10,
        WARCRY,
    }

    /// <summary>
    /// Distance in units for starting an attack, compared with the true, not squared, distance.
    /// </summary>
    const float MELEE_RANGE = 3.0f;

    /// <summary>
    /// Seconds between the aura on the gladiator and the auras and buffs on the others.
    /// </summary>
    const float CRY_TIME_TO_REACH_ENEMIES = 0.7f;

    /// <summary>
    /// Lifetime passed to each aura effect.
    /// </summary>
    const float FIRE_AURA_DURATION = 2.2f;

    LavaGladiatorData mData;

    /// <summary>
    /// Seconds until the next war cry; it starts at the full cooldown, so the first cry comes a
    /// full cooldown after setup.
    /// </summary>
    float m_WarCryCountdown;

    /// <summary>
    /// Filled by OnWarCryShouted and emptied by ManageFireAuras after the buffs are given.
    /// </summary>
    List<EnemyController> m_EnemiesInRange;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);

        mStateMachine.AddState(LAVA_GLADIATOR_STATE.WARCRY, StateMachineGame.TypeActionState.OnEnter, OnEnterWarCry);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mData = GetData() as LavaGladiatorData;

        m_WarCryCountdown = mData.m_WarCryCooldown;

        m_EnemiesInRange = new List<EnemyController>();
    }

    /// <summary>
    /// Ticks the war cry countdown alongside the base cooldowns.
    /// </summary>
    protected override void UpdateCooldowns()
    {
        m_WarCryCountdown -= Time.deltaTime;

        base.UpdateCooldowns();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target == null)
        {
            return;
        }

        float distanceFromTarget = Vector3.Distance(transform.position, m_Target.transform.position);

        // The war cry takes priority over attacking even when the target is in melee range.
        if (m_WarCryCountdown <= 0.0f)
        {
            ChangeState(LAVA_GLADIATOR_STATE.WARCRY);
        }
        else if (distanceFromTarget <= MELEE_RANGE)
        {
            ChangeState(LAVA_GLADIATOR_STATE.ATTACK);
        }
        else
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (!m_Target)
        {
            return;
        }

        float distanceFromTarget = Vector3.Distance(transform.position, m_Target.transform.position);
        
		// Stops moving when either an attack or a war cry is possible, letting idle choose between
		// them.
		if (distanceFromTarget <= MELEE_RANGE || m_WarCryCountdown <= 0.0f)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }    

    /// <summary>
    /// Faces the target at once and shows both weapon trails until the attack state exits.
    /// </summary>
    protected void OnEnterAttack()
    {
        LookAtTarget();

        (VisualReference as LavaGladiatorVisualReference).m_WeaponLTrail.SetActive(true);
        (VisualReference as LavaGladiatorVisualReference).m_WeaponRTrail.SetActive(true);
        mAnimator.SetTrigger("Attack");
    }

    /// <summary>
    /// Follows the target during the attack at a capped turn rate.
    /// </summary>
    protected void OnUpdateAttack()
    {
        this.RotateTowardsTarget();
    }

    protected void OnExitAttack()
    {
        (VisualReference as LavaGladiatorVisualReference).m_WeaponLTrail.SetActive(false);
        (VisualReference as LavaGladiatorVisualReference).m_WeaponRTrail.SetActive(false);
    }

    /// <summary>
    /// Applies a hit through the weapon collision sampler with this enemy's damage.
    /// </summary>
    protected void OnAttackHit()
    {
        CollisionSampler attackCollisionSampler = (VisualReference as LavaGladiatorVisualReference).m_AttackCollision;

        MeleeHit(attackCollisionSampler, Damage);
    }

    public void PlayAttackSound()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1f, 0f, 0f);
    }

    protected void OnEnterWarCry()
    {
        // Resetting on entry keeps idle from choosing the war cry again until the countdown has
        // run out once more.
        m_WarCryCountdown = mData.m_WarCryCooldown;
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform, 1f, 0f, 0f);
        mAnimator.SetTrigger("WarCry");
    }

    protected void OnWarCryShouted()
    {
        // The mask selects only physics layer 16; every collider with an EnemyController is
        // recorded, which can include this gladiator itself.
        Collider[] colliders = Physics.OverlapSphere(transform.position, mData.m_WarCryRange, 1 << 16);

        for (int i = 0; i < colliders.Length; i++)
        {
            EnemyController enemy = colliders[i].GetComponent<EnemyController>();
            if (enemy)
            {
                m_EnemiesInRange.Add(enemy);
            }
        }

        StartCoroutine("ManageFireAuras");
    }

    /// <summary>
    /// Shows an aura on the gladiator first, then after CRY_TIME_TO_REACH_ENEMIES an aura slightly
    /// above each other gathered enemy, parented so it follows them. Every gathered enemy, this
    /// gladiator too if it was found, gets the war cry effects, and the list is then cleared for
    /// the next cry.
    /// </summary>
    IEnumerator ManageFireAuras()
    {
        GameObject selfFireAura = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WarCryFireAura, transform.position, Vector3.zero, FIRE_AURA_DURATION).gameObject;
        selfFireAura.transform.parent = transform;

        yield return new WaitForSeconds(CRY_TIME_TO_REACH_ENEMIES);

        var tmpGOs = new List<GameObject>();
        var offset = new Vector3(0, 0.1f, 0);
        for (int i = 0; i < m_EnemiesInRange.Count; i++)
        {
            if (m_EnemiesInRange[i].gameObject != gameObject)
            {
                GameObject fireAura = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WarCryFireAura,
                                                                               m_EnemiesInRange[i].gameObject.transform.position + offset,
                                                                               Vector3.zero,
                                                                               FIRE_AURA_DURATION).gameObject;
                fireAura.transform.parent = m_EnemiesInRange[i].transform;

                tmpGOs.Add(fireAura);
            }
            AddWarCryEffect(m_EnemiesInRange[i]);
        }

        m_EnemiesInRange.Clear();
    }

    /// <summary>
    /// Adds two status effects lasting the war cry duration: a damage-dealt multiplier shown with a
    /// spinning aura, and a visual change to the melee hit impact. Each one is initialized only if
    /// AddStatusEffect returns it.
    /// </summary>
    private void AddWarCryEffect(EnemyController aEnemy)
    {
        DamageDealtModifier dmg = aEnemy.AddStatusEffect<DamageDealtModifier>(EPowerColor.NONE, false);
        if (dmg != null)
        {
            var data = new DamageDealtModifierEffectData();

            data.DamageMultiplier = mData.m_WarCryDamageMultiplier;
            data.m_Duration = mData.m_WarCryDuration;
            data.m_StatusClass = typeof(CriticalModifierEffect);
            data.m_StatusEffectFX = mData.m_WarCrySpinningAura;
            data.m_PoolName = "CombatSpecific";

            dmg.Init(data);
        }

        MeleeHitVisualModifier hit = aEnemy.AddStatusEffect<MeleeHitVisualModifier>(EPowerColor.NONE, false);
        if (hit != null)
        {
            var data = new MeleeHitVisualModifierEffectData();

            data.VisualFX = mData.m_WarCryImpact;
            data.PoolName = "CombatSpecific";
            data.m_Duration = mData.m_WarCryDuration;
            data.m_StatusClass = typeof(MeleeHitVisualModifier);

            hit.Init(data);
        }
    }

    /// <summary>
    /// Turns at most m_AttackMaxAngularSpeed degrees per second: at the default 20 and a 0.05 s
    /// frame, the rotation moves 1 degree toward the target.
    /// </summary>
    void RotateTowardsTarget()
    {
        if (m_Target != null)
        {
            Quaternion newRotation;

            newRotation = Quaternion.LookRotation(m_Target.transform.position - transform.position);

            transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, mData.m_AttackMaxAngularSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// The empty body means a cutscene cancel runs no code from this class.
    /// </summary>
    override protected void CancelAttackForCutscene()
    {
    }
}
