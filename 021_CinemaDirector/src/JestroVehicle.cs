/*
 * Runs a boss vehicle fight as a state machine in which Update lowers per-attack cooldowns every
 * frame and picks the best ready attack for the current phase. When an idle period ends, the
 * picked attack is mapped to a state, its cooldown is restarted and the state machine switches to
 * it. Each attack state either finishes by itself through SetIdle or waits for public callbacks
 * such as OnSparkkChargeEnd or OnJestroFatigueEnd. Hits lower health and move the phase index
 * forward, which changes the attack pool and idle lengths. Effects and spawned objects come from
 * the FX pool and are returned to it through the stored handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;
using BelmeZa;

public class JestroVehicle : BossController, MaelstromOfDarknessAndFireCaster, JestroSurpriseEnemyRegistrator<EnemyController>
{
    /// <summary>
    /// State keys registered in InitStateMachine. COUNT and NONE get no handlers, and NONE marks
    /// that no attack state is waiting in m_NextStateInPriority.
    /// </summary>
    public enum JESTRO_VEHICLE_STATE
    {
        SPARKKATTACK = 10,
        MIGHTINESS,
        SPARKKCHARGE,
        JESTROSURPRISE,
        MAELSTROM,
        COUNT,
        NONE
    }
    
    private JESTRO_VEHICLE_STATE m_NextStateInPriority = JESTRO_VEHICLE_STATE.NONE;
    /// <summary>
    /// Set when a phase threshold is crossed, so that only the next idle uses the phase's long idle
    /// before being cleared.
    /// </summary>
    private bool m_PhaseChange; // change idle time on the first one
    private float m_IdleDuration;
    private JestroVehicleVisualReference m_VisualReference;
    private JestroVehicleData m_Data;
    /// <summary>
    /// Recomputed every frame by ChooseNextAttack; ResetCooldownForAttack sets it back to None once
    /// it has been consumed.
    /// </summary>
    private JestroVehicleAttack m_NextAttack;
    private Sparkk m_Sparkk;
    private HitData m_SparkkAttackHitData;
    private HitData m_SparkkChargeHitData;
    private HitData m_SparkkChargeSeaDragonWaveHitData;
    private HitData m_MaelstromOfDarknessAndFireHitData;
    private HitData m_CatapultProjectileHitData;
    private SparkkCharge m_SparkkCharge;
    private PlayingFX m_JestroSurpriseFX;
    private PlayingFX m_ProtectiveDoneFX;
    private MaelstromOfDarknessAndFire m_MaelstromOfDarknessAndFire;
    private PlayingFX m_StunnedVFX;
    private List<EnemyController> m_JestroSurpriseEnemies = new List<EnemyController>();
    private Coroutine m_MightinessCoroutine;
    private float m_LeftCatapultTimer;
    private float m_RightCatapultTimer;
    private bool m_JestroFatigued;
    private bool m_HasChangedPhaseOnce;
    private Transform m_SpawnLocation;   
    private Transform m_PlatformLocation;
    private Transform m_JestroSurpriseSpawnLocation;
    private Transform m_JestroSecretShaftSpawnLocation;
    private JestroVehicleSecretShaft m_JestroVehicleSecretShaft;
    /// <summary>
    /// Remaining cooldown per attack, indexed by (int)JestroVehicleAttack. It has a fixed length of
    /// 5, and ResetCooldown fills it from the first five entries of the sorted attack list.
    /// </summary>
    private float[] m_Cooldown = new float[5];

    private const string SPAWN_TAG = "JestroVehicleSpawn";
    private const string PLATFORM_TAG = "JestroVehiclePlatform";
    private const string JESTRO_SURPRISE_SPAWN_TAG = "JestroVehicleJackInTheBoxSpawn";
    private const string JESTRO_SECRET_SHAFT_SPAWN_TAG = "JestroSecretShaftSpawn";

    private const string JESTRO_SPELL_CAST_ANIMFLAG = "JestroSpellCast";
    private const string JESTRO_EXHAUSTED_ANIMFLAG = "JestroExhausted";
    private const string LEFT_CATAPULT_ANIMFLAG = "ShootLeftCatapult";
    private const string RIGHT_CATAPULT_ANIMFLAG = "ShootRightCatapult";

    private const string JESTRO_VEHICLE_IDLE_SFX = "JestroVehicle_Idle_SFX";
    private const string SPARKK_ATTACK_WEAPON_SWING_SFX = "JestroVehicle_SparkksAttack_SFX";
    private const string SPARKK_ATTACK_PROJECTILE_SFX = "JestroVehicle_SparkksProjectile_SFX";
    private const string CATAPULT_FIRED_SFX = "JestroVehicle_CatapultFire_SFX";
    private const string HIT_SFX = "JestroVehicle_Hit_SFX";
    private const string TELEPORT_SFX = "JestroVehicle_Teleport_SFX";
    private const string DOME_SFX = "JestroVehicle_BubbleLoop_SFX";
    private const string MIGHTINESS_SFX = "JestroVehicle_DarkEnergyAppear_SFX";

    /// <summary>
    /// Each attack state gets OnEnter, Update and OnExit handlers, except JESTROSURPRISE, which
    /// only needs OnEnter because it returns to idle straight away.
    /// </summary>
    protected override void InitStateMachine()
    {
        base.InitStateMachine();
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterSparkkAttack);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKATTACK, StateMachineGame.TypeActionState.Update, OnUpdateSparkkAttack);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKATTACK, StateMachineGame.TypeActionState.OnExit, OnExitSparkkAttack);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MIGHTINESS, StateMachineGame.TypeActionState.OnEnter, OnEnterMightiness);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MIGHTINESS, StateMachineGame.TypeActionState.Update, OnUpdateMightiness);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MIGHTINESS, StateMachineGame.TypeActionState.OnExit, OnExitMightiness);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKCHARGE, StateMachineGame.TypeActionState.OnEnter, OnEnterSparkkCharge);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKCHARGE, StateMachineGame.TypeActionState.Update, OnUpdateSparkkCharge);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.SPARKKCHARGE, StateMachineGame.TypeActionState.OnExit, OnExitSparkkCharge);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.JESTROSURPRISE, StateMachineGame.TypeActionState.OnEnter, OnEnterJestroSurprise);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MAELSTROM, StateMachineGame.TypeActionState.OnEnter, OnEnterMaelstrom);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MAELSTROM, StateMachineGame.TypeActionState.Update, OnUpdateMaelstrom);
        mStateMachine.AddState(JESTRO_VEHICLE_STATE.MAELSTROM, StateMachineGame.TypeActionState.OnExit, OnExitMaelstrom);
    }

    /// <summary>
    /// The order matters here. SetupComponents must run first because the collision ignore,
    /// SetupSparkk, the maelstrom, the teleport and the secret shaft all use the references and
    /// tagged transforms it finds. SortAttackList must run before ResetCooldown because the
    /// cooldowns are copied by list index.
    /// </summary>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        SetupComponents();

        // The controlled knight becomes the target that LookAtTarget follows.
        SetTarget(MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetComponent<HitableObject>());

        // ignore sparkk collider on on the boss collider 
        Physics.IgnoreCollision(GetComponent<Collider>(), m_SparkkCharge.m_SparkkCollider);

        SetupSparkk();
        SetupMaelstromOfDarknessAndFire(); 
        TeleportVehicleToSpawn();
        SetupJestroVehicleSecretShaft();

        SortAttackList();
        ResetCooldown();

        m_CurrentPhase = 0;
        
        mStateMachine.SetState(ENEMY_STATE.SPAWNING);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(JESTRO_VEHICLE_IDLE_SFX, transform.position, 0f, 500f);
    }

    /// <summary>
    /// Orders the data's attack list by ascending m_Attack. After sorting, every lookup of the form
    /// m_JestroVehicleAttack[(int)attack] lands on that attack's own entry when each attack appears
    /// once with values starting at zero.
    /// </summary>
    private void SortAttackList()
    {
        m_Data.m_JestroVehicleAttack.Sort(delegate(JestroVehicleAttackData aAttackData, JestroVehicleAttackData aAnotherAttackData) 
          {
              if (aAttackData.m_Attack < aAnotherAttackData.m_Attack)
              {
                  return -1;
              }

              return 1;
          }
        );
    }

    /// <summary>
    /// Starts every attack on its full configured cooldown, so no attack is ready the moment the
    /// fight begins.
    /// </summary>
    private void ResetCooldown()
    {
        for (int i = 0; i < m_Cooldown.Length; ++i)
        {
            m_Cooldown[i] = m_Data.m_JestroVehicleAttack[i].m_Cooldown;
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // The enemy data is cast to the vehicle-specific type, and every later setup step reads it
        // through m_Data.
        m_Data = (JestroVehicleData)GetEnemyData();
        SetStatsAndAttackHitData();  
    }

    /// <summary>
    /// Builds one HitData per damaging source, taking its damage from a named enemy stat and its
    /// hit effect from m_Data. SetupMaelstromOfDarknessAndFire later passes
    /// m_MaelstromOfDarknessAndFireHitData on, so this has to run before that call.
    /// </summary>
    private void SetStatsAndAttackHitData()
    {
        // sparkk attack
        m_SparkkAttackHitData = new HitData(GetEnemyStat("Triple_Swing_Damage"),
                                            this);

        m_SparkkAttackHitData.HitFX = m_Data.m_SparkkAttackHitFXRData;
        m_SparkkAttackHitData.FxPoolName = "CombatSpecific";

        // charge
        m_SparkkChargeHitData = new HitData(GetEnemyStat("Charge_Impact_Damage"),
                                            this);

        m_SparkkChargeHitData.HitFX = m_Data.m_SparkkChargeData.m_ChargeHitFXRData;
        m_SparkkChargeHitData.FxPoolName = "CombatSpecific";

         // charge seadragon wave
        m_SparkkChargeSeaDragonWaveHitData = new HitData(GetEnemyStat("Charge_Wave_Damage"),
                                                         this);

        m_SparkkChargeSeaDragonWaveHitData.HitFX = m_Data.m_SparkkChargeData.m_SeaDragonData.m_SeaDragonWaveData.m_WaveHitFXRData;
        m_SparkkChargeSeaDragonWaveHitData.FxPoolName = "CombatSpecific";
        
        // maelstrom
        m_MaelstromOfDarknessAndFireHitData = new HitData(GetEnemyStat("Dark_Circle _DamageSec"),
                                                          this);

        m_MaelstromOfDarknessAndFireHitData.HitFX = m_Data.m_MaelstromOfDarknessAndFireData.m_NovaHitVFXRData;
        m_MaelstromOfDarknessAndFireHitData.FxPoolName = "CombatSpecific";

        // catapult
        m_CatapultProjectileHitData = new HitData(GetEnemyStat("Meteor_Damage"),
                                                  this);

        m_CatapultProjectileHitData.HitFX = null; // object already has it's own VFX
        m_CatapultProjectileHitData.FxPoolName = "CombatSpecific";
    }

    /// <summary>
    /// FindGameObjectWithTag needs exactly these tagged objects in the scene. If one is absent,
    /// .transform is read on null and setup stops with an exception.
    /// </summary>
    private void SetupComponents()
    {
        mAnimator = GetComponentInChildren<Animator>();
        m_VisualReference = GetComponent<JestroVehicleVisualReference>();
        m_SparkkCharge = GetComponentInChildren<SparkkCharge>();

        m_SpawnLocation = GameObject.FindGameObjectWithTag(SPAWN_TAG).transform;
        m_PlatformLocation = GameObject.FindGameObjectWithTag(PLATFORM_TAG).transform;
        m_JestroSurpriseSpawnLocation = GameObject.FindGameObjectWithTag(JESTRO_SURPRISE_SPAWN_TAG).transform;
        m_JestroSecretShaftSpawnLocation = GameObject.FindGameObjectWithTag(JESTRO_SECRET_SHAFT_SPAWN_TAG).transform;
    }

    private void SetupSparkk()
    {
        m_Sparkk = GetComponentInChildren<Sparkk>();
        m_Sparkk.Init(this);
        m_SparkkCharge.Init();
    }

    private void SetupJestroVehicleSecretShaft()
    {
        // The secret shaft is spawned from the pool at its tagged spot and given both that spot
        // and the vehicle spawn point. ResetShaft puts it in its starting position.
        PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroVehicleSecretShaft, m_JestroSecretShaftSpawnLocation.position, Vector3.zero, 0f, "CombatSpecific", -1, false, false);
        GameObject lJestroVehicleSecretShaftGO = lPlayingFX.gameObject;
        m_JestroVehicleSecretShaft = lJestroVehicleSecretShaftGO.GetComponent<JestroVehicleSecretShaft>();
        m_JestroVehicleSecretShaft.Init(m_JestroSecretShaftSpawnLocation, m_SpawnLocation);
        m_JestroVehicleSecretShaft.ResetShaft();
    }

    private void SetupMaelstromOfDarknessAndFire()
    {
        // The maelstrom object is spawned once at setup, at Jestro's root bone. It is reused on
        // every cast, and OnEnterMaelstrom only restarts it and moves it.
        PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MealstromOfDarknessAndFireRData, m_VisualReference.m_JestroRootBone.position, Vector3.zero, 0f, "CombatSpecific", -1, false, false);
        GameObject lMaelstromOfDarknessAndFireGO = lPlayingFX.gameObject;
        
        m_MaelstromOfDarknessAndFire = lMaelstromOfDarknessAndFireGO.GetComponent<MaelstromOfDarknessAndFire>();
        m_MaelstromOfDarknessAndFire.Init(this, m_Data.m_MaelstromOfDarknessAndFireData, m_MaelstromOfDarknessAndFireHitData, m_VisualReference.m_VehicleJestroRenderers);
    }

    public override void StartCombat()
    {
        base.StartCombat();
        // Assumes the main camera's parent carries a CombatCamera, and turns its combat collisions
        // off for this fight.
        CombatCamera lCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
        lCamera.SetCombatCollisionsActive(false, 0.0f);
    }

    protected override void Update()
    {
        base.Update();
        
        // A dead boss stops turning and stops counting down cooldowns, but base.Update has already
        // run.
        if(IsDead())
        {
            return;
        }
        
        // The boss only turns toward the target while Sparkk is hooked and Jestro is aboard.
        // IsSparkkHooked has the same hooked check.
        if (m_SparkkCharge.m_SparkkHooked && m_MaelstromOfDarknessAndFire.m_JestroAboard)
        {
            LookAtTarget();
        }

        // Cooldowns are not clamped and keep going below zero. Any value of zero or less counts as
        // ready.
        for (int i = 0; i < m_Cooldown.Length; ++i)
        {
            m_Cooldown[i] -= Time.deltaTime;
        }

        ChooseNextAttack();
    }

    // called by Update  
    private void ChooseNextAttack()
    {
        // Scans only the current phase's attacks and keeps the highest priority among those whose
        // cooldown has run out. Because the skip test is a strict <, an equal priority replaces
        // the earlier choice, so ties go to the later attack. Example: A (priority 2, ready), B
        // (priority 5, 1.2 s left), C (priority 2, ready) gives C. If nothing is ready, the result
        // is None. A priority of 0 can still be chosen, since 0 < 0 is false.
        JestroVehicleAttack lComputedAttack = JestroVehicleAttack.None;
        float lChosenAttackPriority = 0f;

        foreach (var lAttack in CurrentPhase.m_Attack)
        {
            if (m_Cooldown[(int)lAttack] > 0)
            {
                continue;
            }

            float lAttackPriority = m_Data.m_JestroVehicleAttack[(int)lAttack].m_Priority;
            
            if (lAttackPriority < lChosenAttackPriority)
            {
                continue;
            }

            lChosenAttackPriority = lAttackPriority;
            lComputedAttack = lAttack;
        }

        m_NextAttack = lComputedAttack;
    }

    /// <summary>
    /// Called from idle once the idle time has run out. It turns the latest chosen attack into a
    /// pending state and then tries to enter that state.
    /// </summary>
    private void ChooseAndSwitchState()
    {
        ChooseNextState();
        ChangeStateWithPriority();
    }

    /// <summary>
    /// An attack of None, or one not listed here, leaves m_NextStateInPriority unchanged.
    /// ResetCooldownForAttack still runs and simply returns for None.
    /// </summary>
    private void ChooseNextState()
    {
        switch (m_NextAttack)
        {
           case JestroVehicleAttack.SparkkAttack:
           {
               m_NextStateInPriority = JESTRO_VEHICLE_STATE.SPARKKATTACK;
               break;
           }
           case JestroVehicleAttack.Mightiness:
           {
               m_NextStateInPriority = JESTRO_VEHICLE_STATE.MIGHTINESS;
               break;
           }
           case JestroVehicleAttack.SparkkCharge:
           {
               m_NextStateInPriority = JESTRO_VEHICLE_STATE.SPARKKCHARGE;
               break;
           }
           case JestroVehicleAttack.JestroSurprise:
           {
               m_NextStateInPriority = JESTRO_VEHICLE_STATE.JESTROSURPRISE;
               break;
           }
           case JestroVehicleAttack.MaelstromOfDarknessAndFire:
           {
               m_NextStateInPriority = JESTRO_VEHICLE_STATE.MAELSTROM;
               break;
           }
        }

        ResetCooldownForAttack();
    }

    private void ChangeStateWithPriority()
    {
        // The switch is skipped when nothing is pending or the machine is already in that state.
        // From idle with no ready attack, this keeps the boss idle, and it tries again every frame
        // because StateTimer stays above the idle duration.
        if (mStateMachine.CompareState(m_NextStateInPriority) || m_NextStateInPriority == JESTRO_VEHICLE_STATE.NONE)
        {
            return;
        }
        
        mStateMachine.SetState(m_NextStateInPriority);

        m_NextStateInPriority = JESTRO_VEHICLE_STATE.NONE;
    }
    
    /// <summary>
    /// Restarts only the chosen attack's cooldown. Clearing m_NextAttack stops the same pick from
    /// being used twice before the next Update recomputes it.
    /// </summary>
    private void ResetCooldownForAttack()
    {
        if (m_NextAttack == JestroVehicleAttack.None)
        {
            return;
        }
        
        m_Cooldown[(int)m_NextAttack] = m_Data.m_JestroVehicleAttack[(int)m_NextAttack].m_Cooldown;
        m_NextAttack = JestroVehicleAttack.None;
    }

    /// <summary>
    /// The long idle is used exactly once after each phase change; every other return to idle uses
    /// the phase's short idle.
    /// </summary>
    protected override void OnEnterIdle()
    {
        if (m_PhaseChange)
        {
            m_IdleDuration = CurrentPhase.m_LongIdle;
            m_PhaseChange = false;
        }
        else
        {
            m_IdleDuration = CurrentPhase.m_ShortIdle;
        }
    }

    /// <summary>
    /// The idle length is compared against the state machine's time in this state, so the timer
    /// restarts each time idle is entered.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (mStateMachine.StateTimer > m_IdleDuration)
        {
            ChooseAndSwitchState();
        }
    }

    protected override void OnExitIdle()
    {
    }

    /// <summary>
    /// The animator flag drives the swing animation. Its events call SpawnSparkkAttack with an
    /// index into m_SparkkAttackData.
    /// </summary>
    private void OnEnterSparkkAttack()
    {
         mAnimator.SetBool("SparkkAttack", true);
    }
    
    private void OnUpdateSparkkAttack()
    {
    }
    
    private void OnExitSparkkAttack()
    {
        mAnimator.SetBool("SparkkAttack", false);
    }

    // called by the animation
    private void SpawnSparkkAttack(int aAttackIndex)
    {
        if (aAttackIndex < 0 || aAttackIndex > m_Data.m_SparkkAttackData.Length - 1)
        {
            return;
        }

        PlayingFX lPlayingFX;
        if (m_Data.m_SparkkAttackData[aAttackIndex].m_Big)
        {
            lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SparkkAttackHorizontal, m_VisualReference.m_SparkkAttackSpawn.position, m_VisualReference.m_VisualParent.transform.rotation.eulerAngles, 0f, "CombatSpecific", -1, false, false);
        }
        else
        {
            lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SparkkAttackHorizontalSmall, m_VisualReference.m_SparkkAttackSpawn.position, m_VisualReference.m_VisualParent.transform.rotation.eulerAngles, 0f, "CombatSpecific", -1, false, false);
        }
        
        GameObject lSparkkAttackGO = lPlayingFX.gameObject;
        SparkkAttack lSparkkAttack = lSparkkAttackGO.GetComponent<SparkkAttack>();
        // The projectile is given its per-swing data, the shared swing HitData and the vehicle's
        // current rotation.
        lSparkkAttack.Init(m_Data.m_SparkkAttackData[aAttackIndex], m_SparkkAttackHitData, transform.rotation);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(SPARKK_ATTACK_WEAPON_SWING_SFX, 1f, 0f);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(SPARKK_ATTACK_PROJECTILE_SFX, 1f, 0f);
    }

    /// <summary>
    /// Entering the state is enough to apply the damage buff. The animation flag is purely visual
    /// and is cleared on exit.
    /// </summary>
    private void OnEnterMightiness()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(MIGHTINESS_SFX, 1f, 0f);

        mAnimator.SetBool("Mightiness", true);
        ApplyMightinessBuff();
    }
    
    private void OnUpdateMightiness()
    {
    }
    
    private void OnExitMightiness()
    {
        mAnimator.SetBool("Mightiness", false);
    }

    /// <summary>
    /// Three effects are spawned with the buff duration and parented to the vehicle, Jestro and
    /// Sparkk so that they follow them. The multiplier is added first. If a timer was already
    /// running, that timer is stopped and one buff amount is taken back off, so recasting refreshes
    /// the duration instead of stacking. Example: a 20 percent buff recast mid-way adds +20 and
    /// then −20, for a net of one +20 with a fresh timer.
    /// </summary>
    private void ApplyMightinessBuff()
    {
        PlayingFX lVehicleMightinessVFXPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MightinessVehicleVFXRData, transform.position, Vector3.zero, m_Data.m_MightinessData.m_Duration, "CombatSpecific");
        lVehicleMightinessVFXPlayingFX.transform.SetParent(transform);

        PlayingFX lJestroMightinessVFXPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MightinessJestroVFXRData, m_VisualReference.m_JestroRootBone.position, Vector3.zero, m_Data.m_MightinessData.m_Duration, "CombatSpecific");
        lJestroMightinessVFXPlayingFX.transform.SetParent(m_VisualReference.m_JestroRootBone);
        
        PlayingFX lSparkkMightinessVFXPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MightinessSparkkVFXRData, m_VisualReference.m_SparkkRootBone.position, Vector3.zero, m_Data.m_MightinessData.m_Duration, "CombatSpecific");
        lSparkkMightinessVFXPlayingFX.transform.SetParent(m_VisualReference.m_SparkkRootBone);
        
        AddDealtDamageMultiplier(m_Data.m_MightinessData.m_DamageBuffPercent);

        if (m_MightinessCoroutine != null)
        {
            StopCoroutine(m_MightinessCoroutine);
            AddDealtDamageMultiplier(-m_Data.m_MightinessData.m_DamageBuffPercent);
        }

        m_MightinessCoroutine = StartCoroutine(MightinessTimer());
    }

    /// <summary>
    /// Removes exactly one buff amount and stops the mightiness sound. It must only be called when
    /// a buff is active, which both the timer and CancelAttackForCutscene check through
    /// m_MightinessCoroutine.
    /// </summary>
    private void RemoveMightinessBuff()
    {
        AddDealtDamageMultiplier(-m_Data.m_MightinessData.m_DamageBuffPercent);
        MonoSingleton<GameAudioManager>.Instance.StopSound(MIGHTINESS_SFX);
    }

    /// <summary>
    /// Counts scaled frame time up to the buff duration. The handle is cleared before removal so a
    /// later ApplyMightinessBuff does not subtract again.
    /// </summary>
    private IEnumerator MightinessTimer()
    {
        float lCooldownTimer = 0f;

        while (lCooldownTimer < m_Data.m_MightinessData.m_Duration)
        {
            lCooldownTimer += Time.deltaTime;

            yield return null;
        }

        m_MightinessCoroutine = null;
        RemoveMightinessBuff();
    }

    private void OnEnterSparkkCharge()
    {
        // The charge object handles the whole attack and signals back through OnInEnd, OnOutEnd,
        // OnJestroWalkbackCommandEnd and OnSparkkChargeEnd.
        m_SparkkCharge.StartSparkkCharge(m_Data.m_SparkkChargeData, m_SparkkChargeHitData, m_SparkkChargeSeaDragonWaveHitData);
    }
    
    private void OnUpdateSparkkCharge()
    {
    }
    
    /// <summary>
    /// The protective dome fades back to the pool over one second and its looping sound is stopped,
    /// whatever way the charge state is left.
    /// </summary>
    private void OnExitSparkkCharge()
    {
        if(m_ProtectiveDoneFX != null)
        {
            m_ProtectiveDoneFX.FadeAndAddToPool(1f);
        }
        
        MonoSingleton<GameAudioManager>.Instance.StopSound(DOME_SFX);
    }
    
    /// <summary>
    /// Moves the dissolve value across the range from −1 to 1 at aSpeed units per second. When
    /// disappearing, it goes from 1 down to −1; when appearing, it goes from −1 up to 1. Example: a
    /// speed of 2 covers the range of 2 in about one second. If no material has the dissolve
    /// property, the loop still takes the same time but changes nothing.
    /// </summary>
    private IEnumerator DissolveMaterial(bool aDisappear, float aSpeed)
    {
        float lDissolve = aDisappear ? 1.0f : -1.0f;
        int lDirection = Math.Sign(lDissolve) * -1;

        while (aDisappear ? lDissolve > -1.0f : lDissolve < 1.0f)
        {
            lDissolve += aSpeed * Time.deltaTime * lDirection;

            if (m_PropertyMaterial.ContainsKey(DISSOLVE_MATERIAL_PROPERTY_NAME))
            {
                for (int i = 0; i < m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME].Count; i++)
                {
                    m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME][i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, lDissolve);
                }
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Only one dome exists at a time, because any previous one goes back to the pool first. The
    /// new dome is parented to the SparkkCharge so it moves with it.
    /// </summary>
    public void AddProtectiveDomeOnSparkk()
    {
        if (m_ProtectiveDoneFX != null)
        {
            m_ProtectiveDoneFX.AddToPool();
        }

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(DOME_SFX, 1f, 0f);
        
        m_ProtectiveDoneFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SparkkChargeData.m_ProtectiveDomeFXRData, m_SparkkCharge.transform.position, Vector3.zero, 0f, "CombatSpecific");
        m_ProtectiveDoneFX.transform.SetParent(m_SparkkCharge.transform);
    }

    /// <summary>
    /// These public entry points forward to the SparkkCharge.
    /// </summary>
    public void OnInEnd()
    {
        m_SparkkCharge.OnInEnd();
    }   

    public void OnOutEnd()
    {
        m_SparkkCharge.OnOutEnd();
    }

    public void OnJestroWalkbackCommandEnd()
    {
        m_SparkkCharge.OnJestroWalkbackCommandEnd();
    }

    /// <summary>
    /// The charge attack only ends when this is called; the charge state's own update never leaves
    /// the state.
    /// </summary>
    public void OnSparkkChargeEnd()
    {
        SetIdle();
    }

    /// <summary>
    /// After casting, the surprise runs on its own spawned object and the boss goes straight back
    /// to idle. The surprise reports back through RegisterJestroSurpriseEnemy and
    /// m_OnJestroSurpriseEnd.
    /// </summary>
    private void OnEnterJestroSurprise()
    {
        mAnimator.SetTrigger(JESTRO_SPELL_CAST_ANIMFLAG);

        PlayingFX lChantingVfx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroSurpriseActivateFXRData, m_VisualReference.m_JestroRootBone.position, Vector3.zero, 2f, "CombatSpecific");
        lChantingVfx.transform.SetParent(m_VisualReference.m_JestroRootBone);

        m_JestroSurpriseFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroSurpriseRData, m_JestroSurpriseSpawnLocation.position, Vector3.zero, 0f, "CombatSpecific");
        m_JestroSurpriseFX.GetComponent<JestroSurprise>().Init(m_Data.m_JestroSurpriseData, this, m_OnJestroSurpriseEnd);

        SetIdle();
    }

    /// <summary>
    /// Passed to the surprise as its end callback, and returns the surprise effect to the pool.
    /// </summary>
    private void m_OnJestroSurpriseEnd()
    {
        if (m_JestroSurpriseFX != null)
        {
            m_JestroSurpriseFX.AddToPool();
        }
    }

    /// <summary>
    /// Each registered enemy unregisters itself through its DeathReached event. Registering the
    /// same enemy twice adds it twice and subscribes twice.
    /// </summary>
    public void RegisterJestroSurpriseEnemy(EnemyController aJestroSurpriseEnemy)
    {
        m_JestroSurpriseEnemies.Add(aJestroSurpriseEnemy);
        aJestroSurpriseEnemy.DeathReached += UnRegisterJestroSurpriseEnemy;
    }

    /// <summary>
    /// The argument is cast to EnemyController for the lookup. An enemy not in the list is ignored,
    /// but the handler is still unsubscribed.
    /// </summary>
    public void UnRegisterJestroSurpriseEnemy(CharacterController aJestroSurpriseEnemy)
    {
        int ltJestroSurpriseEnemyIndex = m_JestroSurpriseEnemies.IndexOf((EnemyController)aJestroSurpriseEnemy);

        if (ltJestroSurpriseEnemyIndex != -1)
        {
            m_JestroSurpriseEnemies.RemoveAt(ltJestroSurpriseEnemyIndex);
        }

        aJestroSurpriseEnemy.DeathReached -= UnRegisterJestroSurpriseEnemy;
    }

    public int GetRegisteredJestroSurpriseEnemiesCount()
    {
        return m_JestroSurpriseEnemies.Count;
    }

    /// <summary>
    /// Kills the oldest registered enemy with an int.MaxValue hit and hides the damage number. The
    /// enemy leaves the list through its DeathReached handler, not here.
    /// </summary>
    public void KillFirstJestroSurpriseEnemy()
    {
        if (m_JestroSurpriseEnemies == null || m_JestroSurpriseEnemies.Count == 0)
        {
            return;
        }

        HitData ltHitData = new HitData(int.MaxValue, this);
        ltHitData.m_ShowDamageText = false;
        m_JestroSurpriseEnemies[0].ReceiveHit(ltHitData);
    }

    /// <summary>
    /// The wrapper is a read-only view, so callers see later registrations and removals but cannot
    /// change the list.
    /// </summary>
    public ReadOnlyCollection<EnemyController> GetJestroSurpriseEnemies()
    {
        return m_JestroSurpriseEnemies.AsReadOnly();
    }

    /// <summary>
    /// The right timer starts half a delay ahead, which makes the two catapults alternate. With a
    /// delay of 4, and counting from when shooting starts, the right catapult fires at about 2, 6
    /// and 10 seconds and the left at about 4, 8 and 12.
    /// </summary>
    private void OnEnterMaelstrom()
    {
        m_JestroFatigued = false;
        m_LeftCatapultTimer = 0f;
        m_RightCatapultTimer = m_Data.m_CatapultDelayBetweenShots / 2f;

        // The maelstrom is restarted and then moved to Jestro's current root bone position,
        // because the vehicle may have teleported since setup.
        m_MaelstromOfDarknessAndFire.StartMaelstromOfDarknessAndFire();
        
        m_MaelstromOfDarknessAndFire.transform.position = m_VisualReference.m_JestroRootBone.position;
        
        mAnimator.SetTrigger(JESTRO_SPELL_CAST_ANIMFLAG);

        PlayingFX lChantingVfx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroSurpriseActivateFXRData, m_VisualReference.m_JestroRootBone.position, Vector3.zero, 2f, "CombatSpecific");
        lChantingVfx.transform.SetParent(m_VisualReference.m_JestroRootBone);
    }

    /// <summary>
    /// Catapults fire only after the initial delay and only while Jestro is not fatigued. The
    /// maelstrom state ends through OnJestroFatigueEnd.
    /// </summary>
    private void OnUpdateMaelstrom()
    {
        if (m_JestroFatigued)
        {
            return;
        }

        if (mStateMachine.StateTimer > m_Data.m_CatapultInitialDelay)
        {
            ShootCatapults();
        }
    }

    private void OnExitMaelstrom()
    {
        m_JestroFatigued = false;
    }
      
    /// <summary>
    /// Stops the catapults and shows a stun effect two units above Jestro's root bone, parented
    /// there so it follows him.
    /// </summary>
    public void OnJestroFatigueStart()
    {
        m_JestroFatigued = true;
        m_StunnedVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MaelstromOfDarknessAndFireData.m_StunnedVFXRData, m_VisualReference.m_JestroRootBone.position + Vector3.up * 2f, Vector3.zero, 0f, "CombatSpecific");
        m_StunnedVFX.transform.SetParent(m_VisualReference.m_JestroRootBone);
        mAnimator.SetBool(JESTRO_EXHAUSTED_ANIMFLAG, true);
    }

    /// <summary>
    /// The exhausted animation ends at once, while the stun effect stays for m_RemoveStunFXAfter
    /// seconds before going back to the pool.
    /// </summary>
    public void OnJestroFatigueEnd()
    {
        StartCoroutine(RemoveStunFXWithDelay());
        mAnimator.SetBool(JESTRO_EXHAUSTED_ANIMFLAG, false);
        SetIdle();
    }

    private IEnumerator RemoveStunFXWithDelay()
    {
        yield return new WaitForSeconds(m_Data.m_RemoveStunFXAfter);
        RemoveStunFX();
    }
    
    private void RemoveStunFX()
    {
        if (m_StunnedVFX != null)
        {
            m_StunnedVFX.AddToPool();
        }
    }

    /// <summary>
    /// Both timers only advance while shooting is active. Each fires once it passes the delay and
    /// then restarts from zero, which keeps the half-delay offset between them.
    /// </summary>
    private void ShootCatapults()
    {
        m_LeftCatapultTimer += Time.deltaTime;
        m_RightCatapultTimer += Time.deltaTime;

        if (m_LeftCatapultTimer > m_Data.m_CatapultDelayBetweenShots)
        {
            ShootLeftCatapult();
            m_LeftCatapultTimer = 0f;
        }

        if (m_RightCatapultTimer > m_Data.m_CatapultDelayBetweenShots)
        {
            ShootRightCatapult();
            m_RightCatapultTimer = 0f;
        }
    }

    /// <summary>
    /// Each shot spawns a pooled projectile at the left origin point. That origin transform is also
    /// handed to the projectile's Init.
    /// </summary>
    private void ShootLeftCatapult()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CATAPULT_FIRED_SFX, 1f, 0f);
        mAnimator.SetTrigger(LEFT_CATAPULT_ANIMFLAG);
        
        PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CalapultProjectileRData, m_VisualReference.m_LeftCatapultProjectilePointOfOrigin.position, Vector3.zero, 0f, "CombatSpecific");
        GameObject lProjectileGO = lPlayingFX.gameObject;
        
        JestroVehicleCatapultProjectile lProjectile = lProjectileGO.GetComponent<JestroVehicleCatapultProjectile>();
        lProjectile.Init(m_Data.m_JestroVehicleCatapultProjectileData, m_CatapultProjectileHitData, m_VisualReference.m_LeftCatapultProjectilePointOfOrigin);
    }

    /// <summary>
    /// Same as ShootLeftCatapult, using the right origin point and animation trigger.
    /// </summary>
    private void ShootRightCatapult()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CATAPULT_FIRED_SFX, 1f, 0f);
        mAnimator.SetTrigger(RIGHT_CATAPULT_ANIMFLAG);

        PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CalapultProjectileRData, m_VisualReference.m_RightCatapultProjectilePointOfOrigin.position, Vector3.zero, 0f, "CombatSpecific");
        GameObject lProjectileGO = lPlayingFX.gameObject;
        
        JestroVehicleCatapultProjectile lProjectile = lProjectileGO.GetComponent<JestroVehicleCatapultProjectile>();
        lProjectile.Init(m_Data.m_JestroVehicleCatapultProjectileData, m_CatapultProjectileHitData, m_VisualReference.m_RightCatapultProjectilePointOfOrigin);
    }

    private void SetIdle()
    {
        GoIdle();
    }

    public void TeleportVehicleToPlatform()
    {
        TeleportVehicle(m_PlatformLocation);
    }

    public void TeleportVehicleToSpawn()
    {
        TeleportVehicle(m_SpawnLocation);
    }

    /// <summary>
    /// Only the position changes; rotation stays as it is.
    /// </summary>
    public void TeleportVehicle(Transform aTransform)
    {
        transform.position = aTransform.position;
    }

    private void ShowTeleportVFX()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TeleportSmokeVFXRData, transform.position, Vector3.zero, 5f, "CombatSpecific");
    }

    public void DissolveAndCallback(Action aCallback, bool aUseSecretShaft, bool aIsTargetable)
    {
        StartCoroutine(DissolveAndCallbackCoroutine(aCallback, aUseSecretShaft, aIsTargetable));
    }

    /// <summary>
    /// Runs as a fixed sequence. It optionally moves the shaft out, shows smoke and plays the
    /// sound, then dissolves out. Next it runs the callback, which may be null, and shows smoke
    /// again. Because ShowTeleportVFX reads transform.position at this point, the second smoke
    /// appears wherever the callback left the vehicle. Finally it dissolves back in, resets the
    /// shaft and sets whether the boss can be targeted.
    /// </summary>
    private IEnumerator DissolveAndCallbackCoroutine(Action aCallback, bool aUseSecretShaft, bool aIsTargetable)
    {
        if (aUseSecretShaft)
        {
            m_JestroVehicleSecretShaft.MoveToMaxDistance();
        }

        ShowTeleportVFX();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(TELEPORT_SFX, 1f, 0f);
        yield return StartCoroutine(DissolveMaterial(true, m_Data.m_TeleportDissolveSpeed));

        if (aCallback != null)
        {
            aCallback();
        }

        ShowTeleportVFX();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(TELEPORT_SFX, 1f, 0f);
        yield return StartCoroutine(DissolveMaterial(false, m_Data.m_TeleportDissolveSpeed));

        m_JestroVehicleSecretShaft.ResetShaft();
        SetTargetable(aIsTargetable);
    }

    /// <summary>
    /// Each hit is compared against the current phase's health threshold. Crossing it plays a quote
    /// and the phase visual, moves to the next phase and makes the next idle a long one. The clamp
    /// keeps the index inside m_JestroVehiclePhase; with 3 phases, the index stays at 2.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(HIT_SFX, 1f, 0f);

        if (HPPercentage <= CurrentPhase.m_HealthPercPhaseEnd)
        {
            MonoSingleton<GameAudioManager>.Instance.PlayVO("JestroRandomQuote", VOType.SecondaryQueued);
            VisualPhaseChange();
            m_PhaseChange = true;
            m_CurrentPhase++;
            m_CurrentPhase = Mathf.Clamp(m_CurrentPhase, 0, m_Data.m_JestroVehiclePhase.Length - 1);
            SwitchPhase();
        }
    }

    /// <summary>
    /// Required by IShake Interface
    /// </summary>
    /// <param name="aDuration">Duration.</param>
    /// <param name="aDamping">Damping.</param>
    /// <param name="aIntensity">Intensity.</param>
    public override void Shake(float aDuration, float aDamping, float aIntensity)
    {
        // The override does nothing, so shakes sent to this boss have no effect.
        return;
    }

    /// <summary>
    /// The first phase change uses its own effect, and every later one uses the second effect.
    /// </summary>
    private void VisualPhaseChange()
    {
        mAnimator.SetTrigger(JESTRO_SPELL_CAST_ANIMFLAG);

        if (m_HasChangedPhaseOnce)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SecondPhaseChangeVFXRData, transform.position, Vector3.zero, 5f, "CombatSpecific");
        }
        else
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FirstPhaseChangeVFXRData, transform.position, Vector3.zero, 5f, "CombatSpecific");
            m_HasChangedPhaseOnce = true;
        }
    }

    /// <summary>
    /// Sets the HP of every registered enemy to zero. The loop runs from the end, so that any enemy
    /// removing itself from the list during the loop does not shift entries still to be visited.
    /// </summary>
    private void ClearJestroSurpriseEnemies()
    {
        for (int i = m_JestroSurpriseEnemies.Count - 1; i >= 0; i--)
        {
            m_JestroSurpriseEnemies[i].HP = 0;
        }
    }

    /// <summary>
    /// Stops and removes an active mightiness buff and kills any Sparkk charge. Reset then clears
    /// surprise enemies, the dome and the looping sounds.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        if (m_MightinessCoroutine != null)
        {
            StopCoroutine(m_MightinessCoroutine);
            m_MightinessCoroutine = null;
            RemoveMightinessBuff();
        }

        if (m_SparkkCharge != null)
        {
            m_SparkkCharge.KillSparkkCharge();
        }
        
        Reset();
    }

    private Vector3 CombatZoneCenter()
    {
        return MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
    }

    private void Reset()
    {
        ClearJestroSurpriseEnemies();

        if (m_ProtectiveDoneFX != null)
        {
            m_ProtectiveDoneFX.AddToPool();
        }

        MonoSingleton<GameAudioManager>.Instance.StopSound(MIGHTINESS_SFX);
        MonoSingleton<GameAudioManager>.Instance.StopSound(DOME_SFX);
    }

    /// <summary>
    /// Indexes phase data by m_CurrentPhase, which starts at 0 in SetupEnemy and is clamped in
    /// ReceiveHit.
    /// </summary>
    JestroVehiclePhase CurrentPhase
    {
        get
        {
            return m_Data.m_JestroVehiclePhase[m_CurrentPhase];
        }
    }

    /// <summary>
    /// If no SparkkCharge was found, the method reports Sparkk as hooked.
    /// </summary>
    public bool IsSparkkHooked()
    {
        if(m_SparkkCharge == null)
        {
            return true;
        }

        return m_SparkkCharge.m_SparkkHooked;
    }
}
