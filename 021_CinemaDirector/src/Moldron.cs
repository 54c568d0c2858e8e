/*
 * Runs a multi-phase boss enemy on a state machine whose idle update checks the health threshold
 * for a phase change and otherwise picks the next attack from per-phase cooldowns. The attacks are
 * a burrowing charge that ends in an uppercut, a thrown boulder, stone spikes, a ground slam and a
 * detonation of every placed rock. The `...Event` methods have no callers in this class; they
 * advance the attacks when invoked from outside. Boulders and spikes share one capped list,
 * `m_RockList`, which the charge, stone burst and detonation all read, and which broken rocks
 * leave through `RockKilled`. `SetupEnemy` must run before any state, because every handler reads
 * `m_Data` and `m_VisualReference`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using BelmeZa.Extension.Unity;
using UnityEngine;

public class Moldron : BossController {
    /// <summary>
    /// Values run from 10 (`BURROWING`) to 20 (`COUNT`). `COUNT` is never registered as a state;
    /// `UpdateStateCooldowns` uses it as "no attack chosen". `OnRockHit` compares
    /// `mStateMachine.CurrentState` against `(int)CHARGING`, which is 12.
    /// </summary>
    public enum MOLDRON_STATE {
        BURROWING = 10,
        AIMING,
        CHARGING,
        UPPERCUT,
        STUNNED,
        ROCK_THROW,
        STONE_BURST,
        SEISMIC_SLAM,
        MOLTEN_DETONATION,
        PHASE_CHANGE,
        COUNT,
    }

    /// <summary>
    /// Each string is passed to `mAnimator.SetTrigger`, so it must match a trigger name in the
    /// animator controller.
    /// </summary>
    const string BURROW_ANIMATION = "Burrowing";
    const string UPPERCUT_ANIMATION = "Uppercut";
    const string CHANGE_PHASE_ANIMATION = "PhaseChange";
    const string ROCK_THOW_ANIMATION = "RockThrow";
    const string STONE_BURST_ANIMATION = "StoneBurst";
    const string SEISMIC_SLAM_ANIMATION = "SeismicSlam";
    /// <summary>
    /// Added to `m_SeismicSlamData.m_DamageDuration` to form the last argument of the slam's
    /// `PlayFX` call.
    /// </summary>
    const float SEISMIC_SLAM_ACTIVATION_TIME = 1.37f;

    protected MoldronVisualReference m_VisualReference;
    protected MoldronData            m_Data;

    /// <summary>
    /// Set to `COUNT` at the start of every cooldown pass. Each ready attack then overwrites it, so
    /// the condition method called last in `UpdateStateCooldowns` wins when several attacks are
    /// ready together.
    /// </summary>
    MOLDRON_STATE m_NextState;
    /// <summary>
    /// Each cooldown is counted down only by its `...Conditions` method, which means only while
    /// idle and only in phases that check that attack. Entering the attack's state refills it.
    /// </summary>
    float m_ChargeCooldown;
    float m_AimingTimer;
    float m_StunTimer;
    float m_RockThrowCooldown;
    float m_StoneBurstCooldown;
    float m_SeismicSlamCooldown;
    float m_MoltenDetonationCooldown;
    float m_MoltenDetonationTimer;

    /// <summary>
    /// Holds boulders and stone-burst spikes together. `AddRock` keeps its length at
    /// `m_Data.m_MaximumRockCount`, and `RockKilled` removes entries when they break.
    /// </summary>
    List<GameObject> m_RockList = new List<GameObject>();

    /// <summary>
    /// Pooled effect handles. They are returned with `AddToPool` and set to null when an attack or
    /// `CancelAttackForCutscene` cleans up.
    /// </summary>
    PlayingFX m_TargetFX;
    PlayingFX m_DeptTrailFX;
    PlayingFX m_DeptHoleFX;
    PlayingFX m_SeismicSlamFX;
    PlayingFX m_MoltenDetonationAuraFX;
    PlayingFX m_FatigueOverHead;
    PlayingFX m_UpperCutAttackFX;
    PlayingFX m_CrackFX;
    PlayingFX m_PhaseChangeFX;
    PlayingFX m_ShieldAbsorptionFX;
    PlayingFX m_ImpactAttackFX;

    /// <summary>
    /// Filled from enemy stats in `InitEnemyStats`. Any of these still at 0 when `SetupEnemy`
    /// builds the trail and the slam hit data is baked in as 0.
    /// </summary>
    int m_ChargeDamage;
    int m_UppercutDamage;
    int m_SeismicSlamDamage;
    int m_StoneBurstDamage;
    int m_MoltenDetonationDamage;
    int m_RockThrowDamage;

    /// <summary>
    /// Built once in `SetupEnemy` with the slam damage of that moment and reused by every slam.
    /// </summary>
    HitData m_SeismicSlamHitData;

    /// <summary>
    /// Binds enter, update and exit handlers per state before `base.InitStateMachine()`. Only
    /// afterwards does it enter idle, unless the boss is crowd controlled.
    /// </summary>
    protected override void InitStateMachine() {
        mStateMachine.AddState(MOLDRON_STATE.BURROWING, StateMachineGame.TypeActionState.OnEnter, OnEnterBurrowing);
        mStateMachine.AddState(MOLDRON_STATE.AIMING,    StateMachineGame.TypeActionState.OnEnter, OnEnterAiming);
        mStateMachine.AddState(MOLDRON_STATE.AIMING,    StateMachineGame.TypeActionState.Update,  OnUpdateAiming);
        mStateMachine.AddState(MOLDRON_STATE.CHARGING,  StateMachineGame.TypeActionState.OnEnter, OnEnterCharging);
        mStateMachine.AddState(MOLDRON_STATE.CHARGING,  StateMachineGame.TypeActionState.Update,  OnUpdateCharging);
        mStateMachine.AddState(MOLDRON_STATE.CHARGING,  StateMachineGame.TypeActionState.OnExit,  OnExitCharging);

        mStateMachine.AddState(MOLDRON_STATE.UPPERCUT,  StateMachineGame.TypeActionState.OnEnter, OnEnterUppercut);

        mStateMachine.AddState(MOLDRON_STATE.STUNNED,   StateMachineGame.TypeActionState.OnEnter, OnEnterStunned);
        mStateMachine.AddState(MOLDRON_STATE.STUNNED,   StateMachineGame.TypeActionState.Update, OnUpdateStunned);
        mStateMachine.AddState(MOLDRON_STATE.STUNNED,   StateMachineGame.TypeActionState.OnExit, OnExitStunned);

        mStateMachine.AddState(MOLDRON_STATE.ROCK_THROW,StateMachineGame.TypeActionState.OnEnter, OnEnterRockThrow);
        mStateMachine.AddState(MOLDRON_STATE.ROCK_THROW,StateMachineGame.TypeActionState.OnExit, OnExitRockThrow);

        mStateMachine.AddState(MOLDRON_STATE.STONE_BURST,StateMachineGame.TypeActionState.OnEnter, OnEnterStoneBurst);

        mStateMachine.AddState(MOLDRON_STATE.SEISMIC_SLAM,  StateMachineGame.TypeActionState.OnEnter, OnEnterSeismicSlam);
        mStateMachine.AddState(MOLDRON_STATE.SEISMIC_SLAM,  StateMachineGame.TypeActionState.Update,  OnUpdateSeismicSlam);

        mStateMachine.AddState(MOLDRON_STATE.MOLTEN_DETONATION, StateMachineGame.TypeActionState.OnEnter, OnEnterMoltenDetonation);
        mStateMachine.AddState(MOLDRON_STATE.MOLTEN_DETONATION, StateMachineGame.TypeActionState.Update, OnUpdateMoltenDetonation);
        mStateMachine.AddState(MOLDRON_STATE.MOLTEN_DETONATION, StateMachineGame.TypeActionState.OnExit, OnExitMoltenDetonation);

        mStateMachine.AddState(MOLDRON_STATE.PHASE_CHANGE,      StateMachineGame.TypeActionState.OnEnter, OnEnterPhaseChange);

        base.InitStateMachine();

        if (!IsCrowdControlled()) {
            GoIdle();
        }
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning) {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_VisualReference = GetComponent<MoldronVisualReference>();
        m_Data            = GetEnemyData() as MoldronData;

        mUseHurtState = false;

        m_SeismicSlamHitData = new HitData(m_SeismicSlamDamage, this, null);
        m_VisualReference.m_Boulder.SetActive(false);

        // The damage trail is spawned once, parented to the boss at its origin and left inactive.
        // `StartDiggingEvent` and `OnExitCharging` then only toggle it on and off for each charge.
        m_DeptTrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ChargeData.m_DeptTrailRData, transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
        m_DeptTrailFX.transform.parent = transform;
        m_DeptTrailFX.transform.localPosition = Vector3.zero;
        m_DeptTrailFX.GetComponent<DamageTrail>().Init(
            m_Data.m_ChargeData.m_TrailHitFrequency,
            -1.8f,
            m_ChargeDamage,
            1f, 
            "Moldron_DeptTrail_Hit_SFX",
            gameObject);
        m_DeptTrailFX.gameObject.SetActive(false);

        // All cooldowns start at 0, meaning ready. For example, if the phase is 0 on the first
        // idle tick, both charge and rock throw are ready, and rock throw wins because its
        // condition runs last.
        ResetAllCooldowns();
        SwitchPhase();
    }

    protected override void InitEnemyStats() {
        base.InitEnemyStats();
        m_ChargeDamage      = GetEnemyStat("DeptChargeDmg");
        m_UppercutDamage    = GetEnemyStat("UppercutDmg");
        m_SeismicSlamDamage = GetEnemyStat("SeismicSlamDmg");
        m_StoneBurstDamage  = GetEnemyStat("StoneBurstDmg");
        m_MoltenDetonationDamage = GetEnemyStat("MoltenDetonationDmg");
        m_RockThrowDamage = GetEnemyStat("RockThrowDmg");
    }

    /// <summary>
    /// Undoes anything an attack may leave behind. It restores the global knight/enemy collision
    /// that aiming disables. It also breaks every rock without explosions, because `KillAllRocks`'
    /// defaults of 0 damage and 0 knockback skip `CreateExplosion`.
    /// </summary>
    protected override void CancelAttackForCutscene() {
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
        KillAllRocks();

        if (m_DeptTrailFX != null) {
            m_DeptTrailFX.AddToPool();
            m_DeptTrailFX = null;
        }

        if (m_TargetFX != null) {
            m_TargetFX.AddToPool();
            m_TargetFX = null;
        }

        // The next four handles are pooled only while their object is still active. When the
        // object is already inactive, the field keeps its reference.
        if (m_DeptHoleFX != null && m_DeptHoleFX.gameObject.activeSelf) {
            m_DeptHoleFX.AddToPool();
            m_DeptHoleFX = null;
        }

        if (m_SeismicSlamFX != null && m_SeismicSlamFX.gameObject.activeSelf) {
            m_SeismicSlamFX.AddToPool();
            m_SeismicSlamFX = null;
        }

        if (m_MoltenDetonationAuraFX != null && m_MoltenDetonationAuraFX.gameObject.activeSelf) {
            m_MoltenDetonationAuraFX.AddToPool();
            m_MoltenDetonationAuraFX = null;
        }

        if (m_FatigueOverHead != null && m_FatigueOverHead.gameObject.activeSelf) {
            m_FatigueOverHead.AddToPool();
            m_FatigueOverHead = null;
        }

        if (m_UpperCutAttackFX != null) {
            m_UpperCutAttackFX.AddToPool();
            m_UpperCutAttackFX = null;
        }

        if (m_CrackFX != null) {
            m_CrackFX.AddToPool();
            m_CrackFX = null;
        }

        if (m_PhaseChangeFX != null) {
            m_PhaseChangeFX.AddToPool();
            m_PhaseChangeFX = null;
        }

        if (m_ShieldAbsorptionFX != null) {
            m_ShieldAbsorptionFX.AddToPool();
            m_ShieldAbsorptionFX = null;
        }

        if (m_ImpactAttackFX != null) {
            m_ImpactAttackFX.AddToPool();
            m_ImpactAttackFX = null;
        }
    }

    /// <summary>
    /// Without a target nothing is chosen. When `CheckPhase` starts a phase change, the cooldowns
    /// are not ticked that frame.
    /// </summary>
    protected override void OnUpdateIdle() {
        base.OnUpdateIdle();
        if (m_Target == null) {
            return;
        }

        LookAtTarget();
        if (!CheckPhase()) {
            UpdateStateCooldowns();
        }
    }

    #region STUN

    /// <summary>
    /// The stun length comes from the charge data, because a stun only follows a charge that hit a
    /// rock. The rigidbody turns kinematic so the stunned boss cannot be pushed.
    /// </summary>
    void OnEnterStunned() {
        m_StunTimer = m_Data.m_ChargeData.m_StunnedDuration;
        m_FatigueOverHead = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles, m_StunTimer, "CombatGeneric");
        m_FatigueOverHead.transform.SetParent(m_VisualReference.OverheadTransform);

        mAnimator.SetBool("IsStunned", true);
        SetVulnerable();
        GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// Leaving the state is not handled here. Once the timer drops below 0, this only clears the
    /// animator flag, the vulnerability and the overhead handle, and every later update returns
    /// early at the flag check.
    /// </summary>
    void OnUpdateStunned() {
        if (!mAnimator.GetBool("IsStunned")) {
            return;
        }

        m_StunTimer -= Time.deltaTime;
        if (m_StunTimer < 0f) {
            RemoveVulnerable();
            mAnimator.SetBool("IsStunned", false);
            m_FatigueOverHead = null;
        }
    }

    /// <summary>
    /// Undoes the kinematic switch from `OnEnterStunned` whenever the stun state is left.
    /// </summary>
    void OnExitStunned() {
        GetComponent<Rigidbody>().isKinematic = false;
    }

    #endregion

    #region CHARGE
    // Charge sequence: Burrow -> Aiming (target marker follows the player)
    // -> Charging (moves underground towards the marker) -> Uppercut

    void OnEnterBurrowing() {
        // The charge cooldown is refilled at the start of the sequence, so the next charge is
        // counted from the burrow, not from the uppercut.
        mAnimator.SetTrigger(BURROW_ANIMATION);
        ResetChargeCooldown();
    }

    /// <summary>
    /// Enables the pooled damage trail and deals basic impact damage at the boss's own position. It
    /// also opens a hole effect, passing 12 and 8 as arguments to `PlayFX`.
    /// </summary>
    void StartDiggingEvent() {
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_Burrow_SFX", transform);
        m_DeptTrailFX.gameObject.SetActive(true);
        PlayImpactFX(transform.position);
        m_DeptHoleFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ChargeData.m_DeptHoleRData, transform.position, Quaternion.identity.eulerAngles, 12f, "CombatSpecific", 8f);
    }

    void BurrowCompleteEvent() {
        ChangeState(MOLDRON_STATE.AIMING);
    }

    /// <summary>
    /// While underground, the boss cannot be targeted, damaged or given status effects.
    /// `Physics.IgnoreLayerCollision` is global, so knights pass through every enemy on the enemy
    /// layer until `OnExitCharging`, `CancelAttackForCutscene` or `OnDisable` turns it back on.
    /// </summary>
    void OnEnterAiming() {
        SetTargetable(false);
        IsInvincible = true;
        IsImmuneToStatusEffect = true;

        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, true);
        m_TargetFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TargetRData, m_Target.transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
        m_AimingTimer = m_Data.m_ChargeData.m_AimingDuration;
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_Dig_SFX", transform);
    }

    /// <summary>
    /// During aiming, the marker snaps to the target every frame. For example, with an aiming
    /// duration of 1.5 at 60 frames per second, the switch to `CHARGING` comes after about 90
    /// frames, once the timer goes below 0.
    /// </summary>
    void OnUpdateAiming() {
        m_TargetFX.transform.position = m_Target.transform.position;
        m_AimingTimer -= Time.deltaTime;
        if (m_AimingTimer < 0f) {
            ChangeState(MOLDRON_STATE.CHARGING);
        }
    }

    /// <summary>
    /// Rocks in `m_RockList` start sampling collisions 0.5 seconds into the charge. The list is
    /// read when the wait ends, so only rocks present at that moment are activated.
    /// </summary>
    void OnEnterCharging() {
        StartCoroutine(DelayRockCollisions());
    }

    IEnumerator DelayRockCollisions() {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < m_RockList.Count; ++i) {
            m_RockList[i].GetComponent<IBreakableRock>().ActivateCollisionSampler();
        } 
    }
    
    /// <summary>
    /// The marker chases the target at most `m_AimingTargetSpeed * deltaTime` per frame, and the
    /// boss moves toward the marker. For example, with a speed of 10 and a frame of 0.02 s, the
    /// marker steps 0.2 units. A target only 0.1 units away is reached exactly.
    /// </summary>
    void OnUpdateCharging() {
        Vector3 moveVector = m_Target.transform.position - m_TargetFX.transform.position;
        if (moveVector.magnitude > (m_Data.m_ChargeData.m_AimingTargetSpeed * Time.deltaTime)) {
            moveVector.Normalize();
            moveVector *= (m_Data.m_ChargeData.m_AimingTargetSpeed * Time.deltaTime);
        }
        m_TargetFX.transform.position = m_TargetFX.transform.position + moveVector;

        MoveTowards(m_TargetFX.transform.position, false, true);
        // The charge ends in an uppercut when the boss gets within 1 unit of the marker, or after
        // 4 seconds in the state even if it never arrives.
        if (Vector3.Distance(m_TargetFX.transform.position, transform.position) < 1f || mStateMachine.StateTimer > 4f) {
            mAnimator.SetTrigger(UPPERCUT_ANIMATION);
            ChangeState(MOLDRON_STATE.UPPERCUT);
        }
    }

    /// <summary>
    /// This is the handler registered for leaving `CHARGING`, whether the exit goes to the uppercut
    /// or to the stun from `OnRockHit`. It restores targetability, damage, status effects and
    /// knight/enemy collision, and stops the dig sound.
    /// </summary>
    void OnExitCharging() {
        m_DeptTrailFX.gameObject.SetActive(false);
        if (m_TargetFX != null) {
            m_TargetFX.AddToPool();
            m_TargetFX = null;
        }

        MonoSingleton<AudioManager>.Instance.StopSound("Moldron_Dig_SFX");
        SetTargetable(true);
        IsInvincible = false;
        IsImmuneToStatusEffect = false;
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
    }

    /// <summary>
    /// Hits outside `CHARGING` are ignored. The state changes to stunned before the rock is broken,
    /// so breaking it cannot interrupt the stun.
    /// </summary>
    public void OnRockHit(GameObject aRock) {
        if (mStateMachine.CurrentState == (int) MOLDRON_STATE.CHARGING) {
            MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_Burrow_SFX", transform);
            ChangeState(MOLDRON_STATE.STUNNED);
            aRock.GetComponent<IBreakableRock>().BreakRock();
        }
    }

    /// <summary>
    /// Damage and knockback use the uppercut values from the charge data, centred on the boss where
    /// the charge ended.
    /// </summary>
    void OnEnterUppercut() {
        m_UpperCutAttackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AttackRData, transform.position, Quaternion.identity.eulerAngles, 2f, "CombatSpecific");
        CreateExplosion(transform.position, m_UppercutDamage, m_Data.m_ChargeData.m_UppercutRange, m_Data.m_ChargeData.m_UppercutKnockback);
        SmallCamShake();
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_Uppercut_SFX", transform);
    }

    /// <summary>
    /// The countdown runs only while the cooldown is above 0. For example, with 0.01 left and a
    /// 0.016 s frame it reaches -0.006, and the burrow is requested on the next idle tick. The same
    /// pattern applies to the other `...Conditions` methods.
    /// </summary>
    void ChargeConditions() {
        if (m_ChargeCooldown > 0f) {
            m_ChargeCooldown -= Time.deltaTime;
        }
        else {
            m_NextState = MOLDRON_STATE.BURROWING;
        }
    }

    #endregion

    #region ROCK_THROW

    /// <summary>
    /// Refilled on entry, so the cooldown counts from the start of the throw.
    /// </summary>
    void OnEnterRockThrow() {
        mAnimator.SetTrigger(ROCK_THOW_ANIMATION);
        ResetRockThrowCooldown();
        LookAtTarget();
    }

    /// <summary>
    /// The dead check appears at the top of each throw event, so a boss killed mid-animation
    /// returns to idle instead of spawning effects.
    /// </summary>
    void RockDiggedEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }

        //gets boulder from ground
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_RockThrow_SFX", transform);
        m_VisualReference.m_Boulder.SetActive(true); //dirty
        // The crack appears 3 units ahead of the boss's visual facing, where the boulder is pulled
        // up.
        m_CrackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CrackRData, transform.position + VisualTransform.transform.forward * 3f, Quaternion.identity.eulerAngles, 5f, "CombatSpecific");
    }

    void OnRockOutEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }

        //rock is up
        PlayImpactFX(transform.position + VisualTransform.transform.forward);
    }

    /// <summary>
    /// The boulder is spawned 20 units above the landing point and handed the marker object,
    /// together with the impact effect and the rock-throw damage. `m_TargetFX` is overwritten with
    /// the new marker, and the boulder joins `m_RockList`, which may break the oldest rock.
    /// </summary>
    void RockThrowDoneEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }

        //throws
        Vector3 targetPosition = GetRockSpawnPos();
        m_TargetFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TargetRData, targetPosition, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");

        MoldronBoulder moldronBoulder = MonoSingleton<FXManager>.Instance.PlayFX(
            m_Data.m_RockThrowData.m_BoulderRData,
            targetPosition + Vector3.up * 20f,
            Quaternion.identity.eulerAngles, 0f, "CombatSpecific").gameObject.GetComponent<MoldronBoulder>();

        moldronBoulder.Init(this, m_Data.m_RockShatter);
        moldronBoulder.SetData(m_Data.m_RockThrowData.m_ImpactRData, m_RockThrowDamage, m_TargetFX.gameObject);
        AddRock(moldronBoulder.gameObject);
        GoIdle();
    }

    /// <summary>
    /// Aims at the target only while it is targetable, and otherwise at a random point around the
    /// boss. Either way, the point is then moved to the closest position inside the arena, passing
    /// 4 as a clearance value.
    /// </summary>
    Vector3 GetRockSpawnPos() {
        Vector3 tempPosition = Vector3.zero;
        if (m_Target.IsTargetable()) {
            tempPosition = m_Target.transform.position;
        }
        else {
            tempPosition = CombatEnemyUtil.GetRandomPositionAround(transform, 20f, 5f, 0.7f);
        }

        tempPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, tempPosition, 4f);

        return tempPosition;
    }

    /// <summary>
    /// Hides the boulder held in the boss's hand however the throw ends, including the early
    /// `GoIdle` on death.
    /// </summary>
    void OnExitRockThrow() {
        m_VisualReference.m_Boulder.SetActive(false); //dirty
    }

    void RockThrowConditions() {
        if (m_RockThrowCooldown > 0f) {
            m_RockThrowCooldown -= Time.deltaTime;
        }
        else {
            m_NextState = MOLDRON_STATE.ROCK_THROW;
        }
    }

    /// <summary>
    /// When the list is full, the oldest rock is broken first. For example, with a maximum of 3 and
    /// three rocks held, the first is broken and the new one is added, leaving three, provided
    /// `BreakRock` reaches `RockKilled` and removes the old entry.
    /// </summary>
    void AddRock(GameObject aRock) {
        if (m_RockList.Count >= m_Data.m_MaximumRockCount) {
            m_RockList[0].GetComponent<IBreakableRock>().BreakRock();
        }
        m_RockList.Add(aRock);
    }

    /// <summary>
    /// Unknown rocks are ignored, and only the first matching entry is removed.
    /// </summary>
    public void RockKilled(GameObject aKilledRock) {
        int index = m_RockList.IndexOf(aKilledRock);
        if (index != -1) {
            m_RockList.RemoveAt(index);
        }
    }

    #endregion

    #region STONE_BURST

    void OnEnterStoneBurst() {
        ResetStoneBurstCooldown();
        mAnimator.SetTrigger(STONE_BURST_ANIMATION);
    }

    /// <summary>
    /// The three spike spawns use the `localPosition` of the spawn transforms as plain offsets from
    /// the target's world position, so they do not turn with the boss. Each spike passes through
    /// `AddRock` and can evict older rocks.
    /// </summary>
    void OnStonesBurstFirstHitEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }
        
        PlayImpactFX(transform.position + VisualTransform.transform.forward);
        
        // Spawns three spikes around target position
        CreateSpikes(m_Target.transform.position + m_VisualReference.m_RockSpawn1.localPosition);
        CreateSpikes(m_Target.transform.position + m_VisualReference.m_RockSpawn2.localPosition);
        CreateSpikes(m_Target.transform.position + m_VisualReference.m_RockSpawn3.localPosition);
    }

    /// <summary>
    /// The loop always inspects index 0, so it ends only if `BreakRock` removes that rock from
    /// `m_RockList` during the call, through `RockKilled`. An explosion at a rock happens only when
    /// damage or knockback is positive.
    /// </summary>
    void KillAllRocks(int aDamage = 0, float aRadius = 0f, float aKnockback = 0f) {
        while(m_RockList.Count > 0) {
            if (aDamage > 0 || aKnockback > 0f) {
                CreateExplosion(m_RockList[0].transform.position, aDamage, aRadius, aKnockback);
            }
            m_RockList[0].GetComponent<IBreakableRock>().BreakRock();
        }
    }

    void CreateSpikes(Vector3 aPosition) {
        GameObject spikeTemp = MonoSingleton<FXManager>.Instance.PlayFX(
            m_Data.m_StoneBurstData.m_SpikesRData,
            aPosition,
            Quaternion.identity.eulerAngles, 0f, "CombatSpecific").gameObject;

        spikeTemp.GetComponent<StoneBurstSpike>().Init(this, m_Data.m_RockShatter);

        AddRock(spikeTemp);
    }

    /// <summary>
    /// Only entries with a `StoneBurstSpike` component erupt, so thrown boulders in the same list
    /// are skipped. Every spike still held erupts, including any left over from earlier bursts.
    /// </summary>
    void OnStonesBurstSecondHitEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_StoneBurst_SFX", transform);

        PlayImpactFX(transform.position + VisualTransform.transform.forward);
        
        // Knocks rocks up in place
        for(int i = 0; i < m_RockList.Count; ++i) {
            StoneBurstSpike stone = m_RockList[i].GetComponent<StoneBurstSpike>();
            if (stone != null) {
                stone.Spawn_Spikes(m_StoneBurstDamage, m_Data.m_StoneBurstData.m_StoneAppearRadius);
            }
        }

        SmallCamShake();
    }

    void StoneBurstConditions() {
        if (m_StoneBurstCooldown > 0f) {
            m_StoneBurstCooldown -= Time.deltaTime;
        }
        else {
            m_NextState = MOLDRON_STATE.STONE_BURST;
        }
    }

    #endregion STONE_BURST

    #region SEISMIC_SLAM

    void OnEnterSeismicSlam() {
        ResetSeismicSlamCooldown();
        mAnimator.SetTrigger(SEISMIC_SLAM_ANIMATION);
    }

    /// <summary>
    /// Keeps turning toward the target for the whole slam, so the slam follows the facing at the
    /// moment `SeismicSlamLaunchedEvent` fires.
    /// </summary>
    void OnUpdateSeismicSlam() {
        LookAtTarget();
    }

    void SeismicSlamLaunchedEvent() {
        if (IsDead()) {
            GoIdle();
            return;
        }

        PlayImpactFX(transform.position + VisualTransform.transform.forward);
        // The slam effect is aimed along the visual facing.
        m_SeismicSlamFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SeismicSlamData.m_ImpactRData, transform.position, VisualTransform.transform.forward, 10f, "CombatSpecific", SEISMIC_SLAM_ACTIVATION_TIME + m_Data.m_SeismicSlamData.m_DamageDuration);
        StartCoroutine(WaitSeismicSlamActivation(m_SeismicSlamFX.gameObject));
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_SeismicSlam_SFX", transform);
    }

    /// <summary>
    /// Damage begins only after `m_DamageDelay` and stops after `m_DamageDuration`. The coroutine
    /// runs on this component regardless of the current state, so a slam keeps its timing even
    /// after the boss has moved on.
    /// </summary>
    IEnumerator WaitSeismicSlamActivation(GameObject aSeismicSlam) {
        yield return new WaitForSeconds(m_Data.m_SeismicSlamData.m_DamageDelay);
        MoldronVehicleFirewall firewall = aSeismicSlam.GetComponent<MoldronVehicleFirewall>();
        firewall.Init(m_SeismicSlamHitData, this);

        yield return new WaitForSeconds(m_Data.m_SeismicSlamData.m_DamageDuration);
        firewall.StopAttack();
        m_SeismicSlamFX = null;
    }

    void SeismicSlamConditions() {
        if (m_SeismicSlamCooldown > 0f) {
            m_SeismicSlamCooldown -= Time.deltaTime;
        }
        else {
            m_NextState = MOLDRON_STATE.SEISMIC_SLAM;
        }
    }

    #endregion SEISMIC_SLAM

    #region MOLTEN_DETONATION

    /// <summary>
    /// The explosion delay drives both the aura's last `PlayFX` argument and the countdown in
    /// `OnUpdateMoltenDetonation`.
    /// </summary>
    void OnEnterMoltenDetonation() {
        mAnimator.SetBool("IsChargingDetonation", true);
        ResetMoltenDetonationCooldown();
        m_MoltenDetonationAuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MoltenDetonationData.m_MoldronAura, 0f, "CombatSpecific", m_Data.m_MoltenDetonationData.m_ExpolosionDelay);
        m_MoltenDetonationAuraFX.transform.parent = transform;
        m_MoltenDetonationAuraFX.transform.localPosition = Vector3.zero;
        m_MoltenDetonationTimer = m_Data.m_MoltenDetonationData.m_ExpolosionDelay;
    }

    /// <summary>
    /// Every held rock glows, and the boss gets a red status-effect glow lasting the explosion
    /// delay, so both signal the coming detonation together.
    /// </summary>
    void OnAnimInDoneEvent() {
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_Detonation_SFX", transform);
        for (int i = 0; i < m_RockList.Count; ++i) {
            m_RockList[i].GetComponent<IBreakableRock>().Glow();
        }
        AddGlow(m_Data.m_MoltenDetonationData.m_ExpolosionDelay, Color.red);
    }

    /// <summary>
    /// Once the delay runs out, this only clears the animator flag and leaves the state unchanged.
    /// Later updates return early.
    /// </summary>
    void OnUpdateMoltenDetonation() {
        if (!mAnimator.GetBool("IsChargingDetonation")) {
            return;
        }

        m_MoltenDetonationTimer -= Time.deltaTime;
        if (m_MoltenDetonationTimer < 0f) {
            mAnimator.SetBool("IsChargingDetonation", false);
        }
    }

    /// <summary>
    /// Each held rock explodes with detonation damage within `m_RockExplosionRadius` and knockback
    /// 20, then breaks, so the damage scales with how many rocks are on the field.
    /// </summary>
    void OnDetonateEvent() {
        KillAllRocks(m_MoltenDetonationDamage, m_Data.m_MoltenDetonationData.m_RockExplosionRadius, 20f);
        PlayImpactFX(transform.position);
        BigCamShake();
    }

    void OnExitMoltenDetonation() {
        if (m_MoltenDetonationAuraFX != null && m_MoltenDetonationAuraFX.gameObject.activeSelf) {
            m_MoltenDetonationAuraFX.AddToPool();
            m_MoltenDetonationAuraFX = null;
        }
    }

    /// <summary>
    /// The detonation is requested when the cooldown has run out, or as soon as more than
    /// `aRockAmount` rocks are held, whatever the cooldown. For example, with a maximum of 5, the
    /// call passes 4, and a full list of 5 triggers it immediately.
    /// </summary>
    void MoltenDetonationConditions(int aRockAmount) { 
        if (m_MoltenDetonationCooldown > 0f && m_RockList.Count <= aRockAmount) {
            m_MoltenDetonationCooldown -= Time.deltaTime;
        }
        else {
            m_NextState = MOLDRON_STATE.MOLTEN_DETONATION;
        }
    }

    #endregion


    /// <summary>
    /// The `MaxHP` guard avoids dividing by zero. For example, with `mHP` at 300 and `MaxHP` at
    /// 1000 the ratio is 0.3, and if the threshold for the current phase is 0.5 the phase changes.
    /// `m_MinimumPhaseHpPercentage` needs an entry for every phase that reaches this check.
    /// </summary>
    bool CheckPhase() {
        if (MaxHP != 0) {
            float currentHpPercentage = mHP / (float) MaxHP;
            if (currentHpPercentage < m_Data.m_MinimumPhaseHpPercentage[m_CurrentPhase]) {
                MonoSingleton<GameAudioManager>.Instance.PlayVO("MoldronRandomQuote", VOType.SecondaryQueued);
                MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
                ChangeState(MOLDRON_STATE.PHASE_CHANGE);
                return true;
            }
        }
        return false;
    }

    void OnEnterPhaseChange() {
        LookAtTarget();
        ++m_CurrentPhase;
        SwitchPhase();

        // After the increment, phase 2 selects `m_PhaseChange2FX`, and any other value, including
        // 1, selects `m_PhaseChange3FX`.
        RData fxToPlay = m_CurrentPhase == 2? m_Data.m_PhaseChange2FX : m_Data.m_PhaseChange3FX;
        m_PhaseChangeFX = MonoSingleton<FXManager>.Instance.PlayFX(fxToPlay, transform.position, Vector3.zero, 3f, "CombatSpecific");
        m_PhaseChangeFX.transform.parent = transform;
        m_PhaseChangeFX.transform.localRotation = Quaternion.identity;

        mAnimator.SetTrigger(CHANGE_PHASE_ANIMATION);
    }

    /// <summary>
    /// A value of 0 means ready, so after this call every attack the phase allows is available on
    /// the next cooldown pass.
    /// </summary>
    protected virtual void ResetAllCooldowns() {
        m_ChargeCooldown         = 0f;
        m_RockThrowCooldown      = 0f;
        m_StoneBurstCooldown     = 0f;
        m_SeismicSlamCooldown    = 0f;
        m_MoltenDetonationCooldown = 0f;
    }

    void ResetChargeCooldown() {
        m_ChargeCooldown = m_Data.m_ChargeData.m_Cooldown;
    }

    void ResetRockThrowCooldown() {
        m_RockThrowCooldown = m_Data.m_RockThrowData.m_Cooldown;
    }

    void ResetStoneBurstCooldown() {
        m_StoneBurstCooldown = m_Data.m_StoneBurstData.m_Cooldown;
    }

    void ResetSeismicSlamCooldown() {
        m_SeismicSlamCooldown = m_Data.m_SeismicSlamData.m_Cooldown;
    }

    void ResetMoltenDetonationCooldown() {
        m_MoltenDetonationCooldown = m_Data.m_MoltenDetonationData.m_Cooldown;
    }

    /// <summary>
    /// `m_Target` must be a `KnightController`, because the cast's result is dereferenced directly.
    /// Phases above 2 choose nothing.
    /// </summary>
    void UpdateStateCooldowns() {
        m_NextState = MOLDRON_STATE.COUNT;
        if ((m_Target as KnightController).IsDead()) { // If target is dead, no more cooldown updates
            return;
        }

        // Each phase adds attacks in a fixed order, and later calls override earlier ones. In
        // phase 2, a ready detonation always beats charge, throw, slam and burst.
        switch (m_CurrentPhase) {
            case 0:
                ChargeConditions();
                RockThrowConditions();
                break;
            case 1:
                ChargeConditions();
                RockThrowConditions();
                SeismicSlamConditions();
                StoneBurstConditions();
                break;
            case 2:
                ChargeConditions();
                RockThrowConditions();
                SeismicSlamConditions();
                StoneBurstConditions();
                MoltenDetonationConditions(m_Data.m_MaximumRockCount - 1);
                break;
            default:
                break;
        }
        if (m_NextState != MOLDRON_STATE.COUNT) {
            ChangeState(m_NextState);
        }
    }

    /// <summary>
    /// Deals the base `Damage` with the basic radius and knockback. `m_ImpactAttackFX` keeps only
    /// the latest effect.
    /// </summary>
    void PlayImpactFX(Vector3 aPosition) {
        CreateExplosion(aPosition, Damage, m_Data.m_BasicDamageRadius, m_Data.m_BasicDamageKnockback);
        m_ImpactAttackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AttackRData, aPosition, Quaternion.identity.eulerAngles, 2f, "CombatSpecific");
    }

    void CreateExplosion(Vector3 aPosition, int aDamage, float aRadius, float aKnockback) {
        // Only colliders on the knight layer are tested, and of those only KnightController hits
        // deal damage.
        Collider[] cols = Physics.OverlapSphere(aPosition, aRadius, (int)LayerMaskConstants.KNIGHT);
        for (int i = 0; i < cols.Length; ++i) {
            KnightController knight = cols[i].GetComponent<KnightController>();
            if (knight != null) {
                knight.ReceiveHit(new HitData(aDamage, this, null));

                Vector3 dir = knight.transform.position - transform.position;
                // Knockback points away from the boss's position, not from `aPosition`. A rock
                // exploding during detonation therefore pushes knights away from the boss rather
                // than from the rock.
                knight.KnockBack(dir.normalized, aKnockback);
            }
        }
    }

    /// <summary>
    /// Swaps the layer of this object and its children between crowd-controlled and enemy, passing
    /// `true` to `SetLayerOnChildren`.
    /// </summary>
    void SetInvulnerable(bool aInvulnerable) {
        if (aInvulnerable) {
            gameObject.SetLayerOnChildren(LayerConstants.CROWD_CONTROLLED_CHARACTER, true);
        }
        else {
            gameObject.SetLayerOnChildren(LayerConstants.ENEMY, true);
        }
    }

    /// <summary>
    /// If `AddStatusEffect` returns null, no glow is applied.
    /// </summary>
    void AddGlow(float aDuration, Color aColor) {
        var statusEffect = AddStatusEffect<StatusEffect>(EPowerColor.NONE);
        if (statusEffect != null) {
            StatusEffectData data = new StatusEffectData();
            data.m_Caster   = this;
            data.m_Color    = aColor;
            data.m_Duration = aDuration;
            statusEffect.Init(data);
        }
    }

    /// <summary>
    /// The shield effect starts at the shield bone's current position and is activated through its
    /// `EnemyPowerCastFX` component.
    /// </summary>
    void PowerActivationEvent() {
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_MagicBeam_SFX", transform);
        m_ShieldAbsorptionFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ShieldAbsorption, m_VisualReference.m_ShieldBone.position, Vector3.zero, 4f, "CombatSpecific");
        m_ShieldAbsorptionFX.GetComponent<EnemyPowerCastFX>().Activate();
    }

    /// <summary>
    /// Both shakes go through `CombatManager`. `BigCamShake` uses larger first and second values
    /// with the same third.
    /// </summary>
    public void SmallCamShake() {
        MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(0.3f, 50f, 0.97f));
    }

    public void BigCamShake() {
        MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(0.4f, 90f, 0.97f));
    }

    /// <summary>
    /// Restores global knight/enemy collision, so disabling the boss while underground cannot leave
    /// knights passing through every enemy.
    /// </summary>
    protected override void OnDisable() {
        base.OnDisable();
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
    }
}
