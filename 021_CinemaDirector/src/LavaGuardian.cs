/*
 * Melee enemy whose idle state chooses between a close swing and a shatter strike that damages and
 * knocks back knights in a sphere around it. Each attack has a countdown that UpdateCooldowns
 * lowers by Time.deltaTime and OnUpdateIdle refills when it switches state, so a cooldown keeps
 * running while its attack plays. SetupEnemy caches the data and visual reference that every later
 * handler reads.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaGuardian : EnemyController
{
    protected LavaGuardianData m_Data;
    protected LavaGuardianVisualReference m_VisualReference;

    /// <summary>
    /// ATTACK is 10 and SHATTER_STRIKE is 11.
    /// </summary>
    public enum LAVA_GUARDIAN_STATE
    {
        ATTACK = 10,
        SHATTER_STRIKE,
    }

    public const string ATTACK_SOUND = "LavaGuardian_Attack_SFX";
    public const string SPECIAL_SOUND = "LavaGuardian_SpecialAttack_SFX";
    public const string SPECIAL_HIT = "LavaGuardian_Shatter_SFX";

    protected float m_AttackCountdown;
    protected float m_ShatterStrikeCountdown;
    protected const float ATTACK_WAIT_DELAY = 0.5f;
    protected const float MELEE_RANGE = 3.0f;

    protected int m_ShatterDamage;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_GUARDIAN_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(LAVA_GUARDIAN_STATE.SHATTER_STRIKE, StateMachineGame.TypeActionState.OnEnter, OnEnterShatterStrike);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // The as casts give null for other data or visual types, so the lines below need
        // LavaGuardianData and LavaGuardianVisualReference.
        m_Data = GetData() as LavaGuardianData;

        // Both countdowns start full, so neither attack can fire the instant the guardian spawns.
        m_AttackCountdown = m_Data.m_AttackCooldown;
        m_ShatterStrikeCountdown = m_Data.m_ShatterStrikeCooldown;

        m_VisualReference = VisualReference as LavaGuardianVisualReference;
        m_VisualReference.m_WeaponGlow.SetActive(false);
        m_VisualReference.m_WeaponTrail.SetActive(false);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        LookAtTarget();

        if (m_Target == null)
            return;

        // The shatter strike wins when both attacks are ready. Because the refill happens here,
        // with a 2 second cooldown the next attack may start 2 seconds after this one began.
        if (CanShatterStrike())
        {
            ChangeState(LAVA_GUARDIAN_STATE.SHATTER_STRIKE);
            m_ShatterStrikeCountdown = m_Data.m_ShatterStrikeCooldown;
        }
        else if (CanStartAttack())
        {
            ChangeState(LAVA_GUARDIAN_STATE.ATTACK);
            m_AttackCountdown = m_Data.m_AttackCooldown;
        }
        else
        {
            float distance = Vector3.Distance(transform.position, m_Target.transform.position);

            if (distance > MELEE_RANGE)
                ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target == null)
            return;

        float distance = Vector3.Distance(transform.position, m_Target.transform.position);

        // CanStartAttack is only true under MELEE_RANGE, so this stops moving exactly when closer
        // than 3 units. At exactly 3.0, neither this check nor the idle move check, which needs
        // more than 3, changes state.
        if (CanStartAttack() || distance < MELEE_RANGE)
            ChangeState(CHARACTER_STATE.IDLE);
    }

    protected void OnEnterAttack()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ATTACK_SOUND, transform);
        m_VisualReference.m_WeaponTrail.SetActive(true);
        mAnimator.SetTrigger("StartAttack");
    }

    /// <summary>
    /// Each knight in the collider gets an impact FX aimed from the guardian to that knight. The
    /// damage itself goes through MeleeHit with the base Damage.
    /// </summary>
    protected virtual void OnStrike()
    {
        m_VisualReference.m_WeaponTrail.SetActive(false);

        CollisionSampler attackCollider = m_VisualReference.m_AttackCollider;

        List<GameObject> enemyList = attackCollider.GetCollisions(LayerMaskConstants.KNIGHT);
        foreach (GameObject enemy in enemyList)
        {
            Vector3 direction = enemy.transform.position - transform.position;
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, enemy.transform.position, direction);
        }

        MeleeHit(attackCollider, Damage);
    }

    protected void OnEnterShatterStrike()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SPECIAL_SOUND, transform);
        m_VisualReference.m_WeaponGlow.SetActive(true);
        m_VisualReference.m_WeaponTrail.SetActive(true);
        mAnimator.SetTrigger("StartShatterStrike");
    }

    protected virtual void OnShatterStrikeHit()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SPECIAL_HIT, transform);

        m_VisualReference.m_WeaponGlow.SetActive(false);
        m_VisualReference.m_WeaponTrail.SetActive(false);

        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HitShatterStrikeFX, transform.position, Vector3.zero, 0.5f);
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, transform.position, Vector3.zero);

        StartCoroutine("KillShatter");

        // Only colliders carrying a KnightController are hurt.
        Collider[] enemyCollided = Physics.OverlapSphere(transform.position, m_Data.m_ShatterStrikeRange, (int)LayerMaskConstants.KNIGHT);
        // The sphere uses the full m_ShatterStrikeRange, wider than the 80% needed to start the
        // strike. Each knight is pushed straight away from the guardian.
        for (int i = 0; i < enemyCollided.Length; ++i)
        {
            KnightController enemy = enemyCollided[i].GetComponent<KnightController>();

            if (enemy != null)
            {
                enemy.ReceiveHit(new HitData(m_ShatterDamage, this));

                Vector3 direction = enemy.transform.position - transform.position;
                enemy.KnockBack(direction.normalized, m_Data.m_ShatterStrikeKnockback);
            }
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_ShatterDamage = GetEnemyStat("Shatter");
    } 

    /// <summary>
    /// There is no clamping: a 2 second countdown after 2.1 seconds of frames is -0.1, which counts
    /// as ready.
    /// </summary>
    protected override void UpdateCooldowns()
    {
        m_AttackCountdown -= Time.deltaTime;
        m_ShatterStrikeCountdown -= Time.deltaTime;

        base.UpdateCooldowns();
    }

    /// <summary>
    /// Needs a non-null m_Target; both callers check it first.
    /// </summary>
    bool CanStartAttack()
    {
        if (m_AttackCountdown > 0.0f)
            return false;

        return (Vector3.Distance(transform.position, m_Target.transform.position) < MELEE_RANGE);
    }

    /// <summary>
    /// With m_ShatterStrikeRange 5, the guardian must be within 4 units to begin, while the blast
    /// reaches 5.
    /// </summary>
    bool CanShatterStrike()
    {
        if (m_ShatterStrikeCountdown > 0.0f)
            return false;

        return (Vector3.Distance(transform.position, m_Target.transform.position) < m_Data.m_ShatterStrikeRange * 0.8f);
    }

    /// <summary>
    /// After half a second it plays the explosion where the guardian stands then, not where the
    /// strike landed.
    /// </summary>
    IEnumerator KillShatter()
    {
        yield return new WaitForSeconds(0.5f);

        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionShatterFX, transform.position, Vector3.zero, 0.5f);
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
