/*
 * Drives a boss enemy that cycles through a data-defined list of attacks for each boss phase. The
 * attacks are a close-range smash, a thrown rock that spawns a minion where it breaks, a jump that
 * crushes anyone near the landing spot, and a series of ground thumps with changing radius, plus a
 * timed stun. Idle updates count down a cooldown and then start the next entry in the current
 * phase's attack order. Each attack's enter step starts an animation, and the animation events
 * raised by that clip do the hits, effects and sounds before calling GoIdle to hand control back
 * to the idle loop. The flags m_Smashing and m_Jumping, the held rock and the jump target marker
 * are shared across these steps. They are cleared on pool exit, or when a cutscene cancels the
 * attack.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class Grimroc : ForbiddenBoss
{
    protected GrimrocVisualReference m_VisualReference;
    protected GrimrocData m_Data;

    /// <summary>
    /// State ids for this boss's own attacks. AttackSequence entries in GrimrocData store these
    /// values, and SetNextState passes them straight to ChangeState.
    /// </summary>
    public enum GRIMROC_STATE
    {
        GRIMROC_POWER_ACTIVATION = 10,
        SMASH = 13,
        HURL = 14,
        JUMP = 15,
        THUMP = 16,
        STUN = 17,
    }

    /// <summary>
    /// Animator trigger names. SMASH, HURL and THUMPIN also serve as stat keys in InitEnemyStats,
    /// and JUMPOUT is also the method name that Invoke calls after the jump wind-up.
    /// </summary>
    private const string SMASH = "Smash";
    private const string HURL = "Hurl";
    private const string JUMPIN = "Jump";
    private const string JUMPOUT = "JumpOut";
    private const string STUNIN = "Stun";
    private const string STUNOUT = "StunOut";
    private const string THUMPIN = "Thump";
    private const string THUMPOUT = "ThumpOut";

    private const string GRABROCK_SFX = "Grimroc_GrabRock_SFX";
    private const string SMASH_SFX = "Grimroc_Smash_SFX";
    private const string THUMP_SFX = "Grimroc_Thump_SFX";
    private const string JUMP_SFX = "Grimroc_Jump_SFX";
    private const string LAND_SFX = "Grimroc_Land_SFX";
    private const string CRUSH_SFX = "Grimroc_Crush_SFX";
    private const string HURLROCK_SFX = "Grimroc_HurlRock_SFX";

    private const string FLOURISH_STOMP_SFX = "Grimroc_Footstomp_SFX";

    private int m_SmashDamage;
    private int m_HurlRockDamage;
    private int m_ThumpDamage;
    private int m_MeleeDamage;

    /// <summary>
    /// Index into the current phase's attack order. A value of -1 makes the first SetNextState
    /// choose entry 0.
    /// </summary>
    private int m_CurrentAttackIndex = -1;
    /// <summary>
    /// Minions created where hurled rocks break. Dead ones are pruned before each new spawn, so
    /// only living ones count against the cap.
    /// </summary>
    private List<EnemyController> m_SpawnedEnemies = new List<EnemyController>();

    /// <summary>
    /// Rock currently held or in flight. It becomes null once the rock has returned to its pool.
    /// </summary>
    private PlayingFX m_HurlRock;
    private PlayingFX m_FXTarget;

    /// <summary>
    /// m_Smashing stops OnUpdateSmash from chasing again while the swing plays. m_Jumping keeps
    /// idle from starting another attack before the landing clip ends.
    /// </summary>
    private bool m_Smashing;
    private bool m_Jumping;

    /// <summary>
    /// Seconds left before idle starts the next attack. It is reset from the chosen attack's own
    /// cooldown entry.
    /// </summary>
    private float m_Cooldown = 2f;
    /// <summary>
    /// Which thump of the current series comes next. It is also the index into m_ThumpRadius.
    /// </summary>
    private int m_ThumpCurrentCount;
    private Vector3 m_JumpDestination;

    protected override void Start()
    {
        m_MoveEpsilonSqr = GetComponent<CapsuleCollider>().radius;
        m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;
        transform.localScale = Vector3.one;

        base.Start();
    }

    protected override void InitStateMachine()
    {
        // Only smash needs a per-frame update, to chase the target into range. The other attacks
        // are driven by animation events after their enter step.
        mStateMachine.AddState(GRIMROC_STATE.SMASH, StateMachineGame.TypeActionState.OnEnter, new System.Action(OnEnterSmash));
        mStateMachine.AddState(GRIMROC_STATE.SMASH, StateMachineGame.TypeActionState.Update, new System.Action(OnUpdateSmash));

        mStateMachine.AddState(GRIMROC_STATE.HURL, StateMachineGame.TypeActionState.OnEnter, new System.Action(OnEnterHurl));

        mStateMachine.AddState(GRIMROC_STATE.JUMP, StateMachineGame.TypeActionState.OnEnter, new System.Action(OnEnterJump));

        mStateMachine.AddState(GRIMROC_STATE.THUMP, StateMachineGame.TypeActionState.OnEnter, new System.Action(OnEnterThump));

        mStateMachine.AddState(GRIMROC_STATE.STUN, StateMachineGame.TypeActionState.OnEnter, new System.Action(OnEnterStun));

        base.InitStateMachine();

        // The boss begins in idle unless a crowd-control effect already holds it. The attack flags
        // and the order index are reset either way, so a reused instance starts again from the
        // first attack.
        if (!IsCrowdControlled())
        {
            GoIdle();
        }

        m_Jumping = false;
        m_Smashing = false;
        m_CurrentAttackIndex = -1;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        // The cooldown only runs down while idle, and the boss turns toward the target during it.
        // Once the cooldown reaches zero, the next attack waits for a living target, no power
        // activation and no jump in progress.
        if (m_Cooldown <= 0)
        {
            if (HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION) && !m_Jumping)
            {
                // Clears any untouchable state left over from a jump before the next attack
                // starts.
                SetUntouchable(false);
                SetNextState(m_CurrentAttackIndex);
            }
        }
        else
        {
            LookAtTarget();
            m_Cooldown -= Time.deltaTime;
        }
    }

    private bool HasTarget()
    {
        return m_Target != null && !(m_Target as CharacterController).IsDead();
    }

    private void SetNextState(int aNextState)
    {
        // A pending phase change takes priority over the next attack and restarts the order, so
        // the new phase begins with its first entry.
        if (m_PhaseChanging)
        {
            m_CurrentAttackIndex = -1;
            ChangeState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE);
        }
        else
        {
            // Wraps around the order: with three entries, index -1 gives 0, 1 gives 2, and 2 gives
            // 0 again. The boss phase enum value indexes m_AttackPhases, so the data needs one
            // entry per phase.
            m_CurrentAttackIndex = aNextState + 1 >= m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : aNextState + 1;
            ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex].m_AttackType);
            // The cooldown is read after the index moves, so it belongs to the attack just
            // started. It counts down once that attack returns to idle.
            m_Cooldown = GetAttackCooldown();
        }
    }

    private float GetAttackCooldown()
    {
        return m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex].m_AttackCooldown;
    }

    protected override void PhaseChange()
    {
        // Clears the flag checked by SetNextState and goes idle, so the next cooldown leads into
        // the new phase's attacks.
        m_PhaseChanging = false;
        GoIdle();
    }

    protected override void OnEnterKO()
    {
        mAnimator.SetBool("IsRunning", false);
        mAnimator.SetTrigger("KO");
        // A KO also tears down any attack in progress, including the held rock and the jump target
        // marker.
        CancelAttackForCutscene();

        base.OnEnterKO();
    }

    protected override void CancelAttackForCutscene()
    {
        // Restores knight-enemy collisions that a jump may have left disabled through
        // SetUntouchable.
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);

        if (m_HurlRock)
        {
            // Unsubscribing first keeps Kill from firing the impact handler, which would spawn a
            // minion and an impact effect at the rock's position.
            m_HurlRock.OnAddedToPool -= OnHurlRockReturnedToPool;
            m_HurlRock.GetComponent<GrimrocRockProjectile>().Kill();
            m_HurlRock = null;
        }
        if (m_FXTarget != null)
        {
            m_FXTarget.AddToPool();
            m_FXTarget = null;
        }

        // Outside arena battles, the cutscene also removes every enemy, minions included.
        if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType != EBattleType.ARENA)
        {
            MonoSingleton<CombatManager>.Instance.KillAllEnemies();
        }

        base.CancelAttackForCutscene();
    }

    private void OnFlourishStompAnimEvent()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FLOURISH_STOMP_SFX, transform.position);
    }

    //ENEMY POOL METHODS
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // Components and data are fetched on each setup because the instance can be reused from
        // the enemy pool.
        FetchComponents();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        // Stat names double as trigger constants, so thump damage is keyed by THUMPIN.
        m_SmashDamage = GetEnemyStat(SMASH);
        m_HurlRockDamage = GetEnemyStat(HURL);
        m_ThumpDamage = GetEnemyStat(THUMPIN);
        m_MeleeDamage = GetEnemyStat(DAMAGE_STAT_NAME);
    }

    //ENEMY POOL METHODS END
    protected virtual void FetchComponents()
    {
        m_VisualReference = GetComponent<GrimrocVisualReference>();
        m_Data = GetEnemyData() as GrimrocData;

        // The shield is shown in every non-arena battle. In the try-power scenes, the battle type
        // is read from the transition manager's current mission data instead of the combat
        // manager's.
        if (MonoSingleton<CombatManager>.Instance.MissionData.m_Scene == EScene.TryPower || MonoSingleton<CombatManager>.Instance.MissionData.m_Scene == EScene.TryPowerMech)
        {
            if (MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.BattleType == EBattleType.ARENA)
            {
                m_VisualReference.m_ShieldGO.SetActive(false);
            }
            else
            {
                m_VisualReference.m_ShieldGO.SetActive(true);
            }
        }
        else
        {
            if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA)
            {
                m_VisualReference.m_ShieldGO.SetActive(false);
            }
            else
            {
                m_VisualReference.m_ShieldGO.SetActive(true);
            }
        }
    }

    private void OnEnterSmash()
    {
        mAnimator.SetBool("IsRunning", false);
        // Rotation stays free while chasing so the boss can turn toward the target. It is locked
        // once the swing starts.
        FreezeRotationY(false);
    }

    private void OnUpdateSmash()
    {
        // Once the swing has started, nothing here runs until OnSmashEndAnimEvent clears the flag.
        if (m_Smashing)
        {
            return;
        }

        if (HasTarget())
        {
            mAnimator.SetBool("IsRunning", false);

            // Runs toward the target until it is inside m_SmashDistance, then locks facing and
            // triggers the swing once.
            if (!IsInRange(m_Target.transform.position, m_Data.m_SmashDistance))
            {
                MoveTowards(m_Target.transform.position, false, true);
                mAnimator.SetBool("IsRunning", true);
            }
            else
            {
                FreezeRotationY(true);
                m_Smashing = true;
                mAnimator.SetTrigger(SMASH);
            }
        }
        else if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            UpdateArenaTarget();
        }
    }

    private void OnSmashEndAnimEvent()
    {
        mAnimator.SetBool("IsRunning", false);
        m_Smashing = false;
        GoIdle();
    }

    private bool IsInRange(Vector3 aTarget, float aDistanceTreshold)
    {
        // Compares squared lengths to avoid a square root. For example, distance 3 against
        // threshold 4 gives 9 < 16, which is in range.
        float distanceSqr = Vector3.SqrMagnitude(transform.position - aTarget);
        return distanceSqr < aDistanceTreshold * aDistanceTreshold;
    }

    private void OnSmashCollisionEnableAnimEvent()
    {
        // Enabling the smash box lets OnTriggerEnter deal damage until the disable event. The
        // effect is placed 2.5 units ahead of the boss at ground height.
        m_VisualReference.m_SmashBoxCollider.enabled = true;
        PlayEnemyFX(m_Data.m_FXSmash, GetGroundedPosition() + 2.5f * transform.forward, transform.forward);
    }

    private Vector3 GetGroundedPosition()
    {
        Vector3 groundPos = transform.position;
        // Ground is taken as y = 0, not found by a raycast.
        groundPos.y = 0;
        return groundPos;
    }

    private void OnSmashCollisionDisableAnimEvent()
    {
        m_VisualReference.m_SmashBoxCollider.enabled = false;
    }

    private void OnTriggerEnter(Collider aCollider)
    {
        CharacterController knight = aCollider.GetComponent<CharacterController>();

        // Hits any character that touches a trigger on this object, except the boss itself, once
        // per entry, using the smash damage stat.
        if (knight != null && knight != GetComponent<CharacterController>())
        {
            HitData hit = new HitData(m_SmashDamage, this);
            hit.HitFX = null;
            hit.FxPoolName = "CombatSpecific";
            knight.ReceiveHit(hit);
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(SMASH_SFX, transform.position);
        }
    }

    private void OnEnterHurl()
    {
        mAnimator.SetBool("IsRunning", false);
        // The rest of the hurl runs on animation events. Pick-up spawns the rock in the hand,
        // ready turns toward the target, throw launches the rock, and done returns to idle.
        mAnimator.SetTrigger(HURL);
    }

    private void OnHurlPickUpAnimEvent()
    {
        SpawnHurlRock();
    }

    private void OnHurlReadyAnimEvent()
    {
        LookAtTarget();
    }

    private void OnHurlThrowAnimEvent()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(HURLROCK_SFX, transform.position);
        HurlRock();
    }

    private void HurlRock()
    {
        // With no living target, the rock is not thrown and the boss goes idle while still holding
        // it.
        if (HasTarget())
        {
            m_HurlRock.GetComponent<GrimrocRockProjectile>().Shoot(m_Target.GetPosOnFloor(), m_HurlRockDamage, this);
        }
        else
        {
            GoIdle();
        }
    }

    private void OnHurlDoneAnimEvent()
    {
        GoIdle();
    }

    private void SpawnHurlRock()
    {
        PlayEnemyFX(m_Data.m_FXHurlStoneGrab, m_VisualReference.m_HurlRockTransform.position, transform.forward);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GRABROCK_SFX, transform.position);
        // The rock is a pooled effect. Init parents it to the hand transform and keeps it
        // kinematic until Shoot.
        m_HurlRock = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXHurlRock, m_VisualReference.m_HurlRockTransform.position, m_VisualReference.m_HurlRockTransform.forward, 0f, "CombatSpecific");
        m_HurlRock.GetComponent<GrimrocRockProjectile>().Init(m_VisualReference.m_HurlRockTransform);
        // The rock's return to the pool marks where it broke, and the handler spawns a minion
        // there.
        m_HurlRock.OnAddedToPool += OnHurlRockReturnedToPool;
    }

    private void OnHurlRockReturnedToPool(PlayingFX aFx)
    {
        // The break point is flattened to y = 0 before the minion and the impact effect are
        // placed.
        Vector3 impactPos = aFx.transform.position;
        impactPos.y = 0;
        SpawnEnemy(impactPos);
        // The handler unsubscribes itself, so a later reuse of the same pooled effect does not
        // spawn another minion.
        aFx.OnAddedToPool -= OnHurlRockReturnedToPool;
        m_HurlRock = null;
        PlayEnemyFX(m_Data.m_FXHurlImpact, impactPos, aFx.transform.forward);
    }

    private void SpawnEnemy(Vector3 aPosition)
    {
        ManageEnemyList();
        // Only minions still alive count against the cap. With a cap of 2 and two living minions,
        // a rock spawns nothing.
        if (m_SpawnedEnemies.Count < m_Data.m_MaxSpawnedEnemies)
        {
            m_SpawnedEnemies.Add(MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(m_Data.m_HurlMonster, aPosition, null, EPowerColor.NONE, false, true));
        }
    }

    private void ManageEnemyList()
    {
        if (m_SpawnedEnemies != null)
        {
            // Loops in reverse so RemoveAt does not skip the entry after a removed one.
            for (int i = m_SpawnedEnemies.Count - 1; i >= 0; i--)
            {
                if (m_SpawnedEnemies[i].IsDead())
                {
                    m_SpawnedEnemies.RemoveAt(i);
                }
            }
        }
    }

    private void OnEnterJump()
    {
        mAnimator.SetBool("IsRunning", false);

        // The landing spot is fixed when the jump starts, so the target can move away from it
        // during the wind-up.
        m_JumpDestination = m_Target.transform.position;
        PlayTargetFx(MoveDestination);
        mAnimator.SetTrigger(JUMPIN);
        // The wind-up is shorter in phase two. The marker from PlayTargetFx uses the same length
        // plus one second.
        Invoke(JUMPOUT, (m_CurrentBossPhase == FORBIDDEN_BOSS_PHASE.PHASE_TWO) ? m_Data.m_JumpAnticipationTimeShort : m_Data.m_JumpAnticipationTime);

        LookAtTarget();
        // Blocks idle from starting another attack until OnJumpEndAnimEvent.
        m_Jumping = true;
    }

    private void JumpOut()
    {
        if (HasTarget())
        {
            // The flight takes one second. With no target, the boss stays in place but still plays
            // the jump-out clip and turns untouchable.
            StartCoroutine(JumpToDestination(m_JumpDestination, 1.0f));
        }

        // Untouchable lasts until one second after the landing squish, or until idle starts the
        // next attack.
        SetUntouchable(true);
        mAnimator.SetTrigger(JUMPOUT);
    }

    IEnumerator JumpToDestination(Vector3 aTarget, float aDuration)
    {
        PlayingFX jumpTrail = PlayEnemyFX(m_Data.m_FXJumpTrail, transform.position, transform.forward);
        // Parenting the trail to the boss's visual root makes it follow the boss.
        jumpTrail.transform.SetParent(m_VisualReference.m_VisualParent);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(JUMP_SFX, transform.position);

        Vector3 origin = transform.position;
        float timer = 0.0f;

        while (timer < aDuration)
        {
            // Percent is taken before the timer advances, so the first step stays at the origin
            // and the loop never reaches 1. The assignment after the loop snaps the boss to the
            // target. With a 0.02 s fixed step and a 1 s duration, that is about 50 steps.
            float percent = timer / aDuration;
            timer += Time.fixedDeltaTime;
            transform.position = Vector3.Lerp(origin, aTarget, percent);

            yield return new WaitForFixedUpdate();
        }
        transform.position = aTarget;
    }

    private void SetUntouchable(bool aUntouchable)
    {
        // While untouchable, the boss cannot be hit or targeted, and collisions between the knight
        // and enemy layers, and among enemies, are ignored globally. Passing false undoes all of
        // it.
        IsInvincible = aUntouchable;
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aUntouchable);
        Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, aUntouchable);
        SetTargetable(!aUntouchable);
    }

    private void PlayTargetFx(Vector3 aSpawnPoint)
    {
        // The marker lives for the wind-up plus one second. It is then moved to the target's
        // position at ground level, whatever spawn point was passed in.
        m_FXTarget = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXJumpTarget, aSpawnPoint, Quaternion.identity.eulerAngles, ((m_CurrentBossPhase == FORBIDDEN_BOSS_PHASE.PHASE_TWO) ? m_Data.m_JumpAnticipationTimeShort : m_Data.m_JumpAnticipationTime) + 1, "CombatSpecific");
        Vector3 pos = m_Target.transform.position;
        pos.y = 0;
        m_FXTarget.transform.position = pos;
        // The handler clears m_FXTarget once the marker returns to its pool, so a later cutscene
        // cancel does not return it a second time.
        m_FXTarget.OnAddedToPool += OnTargetReturnedToPool;
    }

    private void OnTargetReturnedToPool(PlayingFX aFx)
    {
        aFx.OnAddedToPool -= OnTargetReturnedToPool;
        m_FXTarget = null;
    }

    private void OnJumpSquishAnimEvent()
    {
        StartCoroutine(SquishArea());
    }

    IEnumerator SquishArea()
    {
        PlayEnemyFX(m_Data.m_FXJumpImpact, GetGroundedPosition(), transform.forward);
        // Damage is applied at landing. The one-second wait only delays restoring collisions and
        // targeting.
        JumpAreaDamage();
        yield return new WaitForSeconds(1f);
        SetUntouchable(false);
    }

    private void JumpAreaDamage()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(LAND_SFX, transform.position);
        Collider[] characters = Physics.OverlapSphere(transform.position, m_Data.m_JumpStompRadius, 98304);

        for (int i = 0; i < characters.Length; i++)
        {
            CharacterController character = characters[i].GetComponent<CharacterController>();

            // Each character inside the stomp radius, other than the boss, gets its own squish
            // coroutine.
            if (character != null && character != GetComponent<CharacterController>())
            {
                StartCoroutine(SquishThenKill(character));
            }
        }
    }

    private IEnumerator SquishThenKill(CharacterController aCharacter)
    {
        // Squish and paralysis both last m_SquishDuration, and the damage lands halfway through.
        if (aCharacter != null && !aCharacter.IsDead())
        {
            SquishedEffect squishEffect = aCharacter.AddStatusEffect<SquishedEffect>(EPowerColor.NONE);

            if (squishEffect != null)
            {
                StatusEffectData squishEffectData = new StatusEffectData();
                squishEffectData.m_StatusClass = typeof(SquishedEffect);
                squishEffectData.m_Duration = m_Data.m_SquishDuration;
                squishEffect.Init(squishEffectData);
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(CRUSH_SFX, transform.position);
            }

            ParalyzedEffect effect = aCharacter.AddStatusEffect<ParalyzedEffect>(EPowerColor.NONE);
            if (effect != null)
            {
                ParalyzedEffectData effectData = new ParalyzedEffectData();
                effectData.m_StatusClass = typeof(ParalyzedEffect);
                effectData.m_Duration = m_Data.m_SquishDuration;
                effect.Init(effectData);
            }

            yield return new WaitForSeconds(m_Data.m_SquishDuration * 0.5f);
        }

        // Rechecked after the wait because the character can die or be destroyed in the meantime.
        // A character already dead at the start is never damaged.
        if (aCharacter != null && !aCharacter.IsDead())
        {
            // Damage is a share of max HP, truncated: MaxHP 250 with a percent of 0.3 gives 75.
            // This hit carries no attacker.
            int squishDamage = (int)(aCharacter.MaxHP * m_Data.m_JumpDamagePercent);
            HitData hit = new HitData(squishDamage);
            hit.HitFX = null;
            hit.FxPoolName = "CombatSpecific";
            aCharacter.ReceiveHit(hit);
        }
    }

    private void OnJumpEndAnimEvent()
    {
        m_Jumping = false;
        GoIdle();
    }

    private void OnEnterThump()
    {
        mAnimator.SetBool("IsRunning", false);
        mAnimator.SetTrigger(THUMPIN);

        // The warning ring is sized to the last thump radius. With no radii set, no warning is
        // shown.
        PlayEnemyFX(m_Data.m_FXThump, GetGroundedPosition(), transform.forward, 4f);
        if (m_Data.m_ThumpRadius.Length > 0)
        {
            PlayingFX warningFX = PlayEnemyFX(m_Data.m_FXThumpWarning, GetGroundedPosition(), transform.forward, 4f);
            ScaleWarningFX(warningFX);
        }
    }

    private void ScaleWarningFX(PlayingFX aWarningFX)
    {
        // GetComponentsInChildren lists the effect's own Transform first, so index 2 is the third
        // Transform in hierarchy order. The effect must therefore contain at least three.
        Transform radiusRef = aWarningFX.GetComponentsInChildren<Transform>()[2];
        radiusRef.localScale = Vector3.one * m_Data.m_ThumpRadius[m_Data.m_ThumpRadius.Length - 1];
    }

    private void OnThumpAreaDamageAnimEvent()
    {
        PlayEnemyFX(m_Data.m_FXThumpImpact, GetGroundedPosition(), transform.forward);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(THUMP_SFX, transform.position);
        // Each thump event uses the next radius. Radii 3, 5 and 7 with three consecutive thumps
        // hit at 3, then 5, then 7 before the exit trigger. m_ThumpRadius must hold at least
        // m_ConsecutiveThumps entries.
        Collider[] characters = Physics.OverlapSphere(transform.position, m_Data.m_ThumpRadius[m_ThumpCurrentCount], 98304);

        for (int i = 0; i < characters.Length; i++)
        {
            CharacterController character = characters[i].GetComponent<CharacterController>();

            if (character != null && character != GetComponent<CharacterController>())
            {
                DamageThumpArea(character);
            }

        }
        m_ThumpCurrentCount++;

        // The counter resets after the last thump, so the next thump attack starts again from the
        // first radius.
        if (m_ThumpCurrentCount == m_Data.m_ConsecutiveThumps)
        {
            m_ThumpCurrentCount = 0;
            mAnimator.SetTrigger(THUMPOUT);
        }
    }

    private void DamageThumpArea(CharacterController aCharacter)
    {
        // The hit effect plays at the boss's feet, not the victim's, and it plays even for a dead
        // character.
        PlayEnemyFX(m_Data.m_FXThumpPlayerHit, GetGroundedPosition(), transform.forward);
        if (aCharacter != null && !aCharacter.IsDead())
        {
            HitData hit = new HitData(m_ThumpDamage, this);
            hit.HitFX = null;
            hit.FxPoolName = "CombatSpecific";
            aCharacter.ReceiveHit(hit);

            StunnedEffect effect = aCharacter.AddStatusEffect<StunnedEffect>(EPowerColor.NONE);
            if (effect != null)
            {
                StatusEffectData effectData = new StatusEffectData();
                effectData.m_StatusClass = typeof(StatusEffectData);
                effectData.m_Duration = m_Data.m_ThumpStunDuration;
                effect.Init(effectData);
            }

            // Knockback pushes the character straight away from the boss's position.
            aCharacter.KnockBack((aCharacter.transform.position - transform.position).normalized, m_Data.m_ThumpKnockbackStrength);
        }
    }

    private void OnThumpEndAnimEvent()
    {
        GoIdle();
    }

    private void OnEnterStun()
    {
        mAnimator.SetBool("IsRunning", false);
        SetUntouchable(false);
        mAnimator.SetTrigger(STUNIN);
        // The stun length comes from data. Unstun fires the exit trigger, and the exit clip's
        // event returns the boss to idle.
        Invoke("Unstun", m_Data.m_Phase2StunTime);
    }

    private void Unstun()
    {
        mAnimator.SetTrigger(STUNOUT);
    }

    private void StunEndAnimEvent()
    {
        GoIdle();
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < m_Data.m_ThumpRadius.Length; i++)
        {
            // The first radius draws red, the second green, the third blue, and any further ones
            // transparent black.
            Gizmos.color = new Color(i == 0 ? 1.0f : 0, i == 1 ? 1.0f : 0, i == 2 ? 1.0f : 0, 0.25f);
            Gizmos.DrawSphere(transform.position, m_Data.m_ThumpRadius[i]);
        }
    }

    private void BasicAttackDoneAnimEvent()
    {
        // The melee hit covers a fixed 3-unit radius around the boss and carries no attacker.
        Collider[] characters = Physics.OverlapSphere(transform.position, 3, 98304);
        for (int i = 0; i < characters.Length; i++)
        {
            CharacterController character = characters[i].GetComponent<CharacterController>();

            if (character != null && character != GetComponent<CharacterController>())
            {
                HitData meleeHit = new HitData(m_MeleeDamage);
                meleeHit.HitFX = null;
                meleeHit.FxPoolName = "CombatSpecific";
                character.ReceiveHit(meleeHit);
            }
        }
    }

    //ENEMY POOL METHODS
    public override void OnExitPool()
    {
        // Clears the attack flags left from a previous life so idle can start attacks again.
        m_Smashing = false;
        m_Jumping = false;
        base.OnExitPool();
    }

    //ENEMY POOL METHODS END
}
