/*
 * Drives a boss enemy through a cycle of spell attacks, using handlers registered on the inherited
 * state machine. In idle, a wait timer counts down and then the boss steps through the current
 * phase's configured attack order; a phase change instead resets that order and opens with the
 * electric shield. Most attacks share one casting flow: StartCasting triggers the cast animation,
 * a coroutine triggers its end after the phase's cast time, and OnSpellCastFinishedAnimEvent
 * raises m_SpellCastFinished for the state's update handler to consume. Hits are counted and force
 * a teleport once they pass a per-phase threshold, while summons, mines, the chase marker and
 * looping sounds are tracked so a cutscene or destruction can clear them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using System;

public class Ruina : ForbiddenBoss
{
    /// <summary>
    /// States registered by this class. The explicit values make WITCH_CIRCLE 13 and the members
    /// after it 14 through 20 in order, so inserting a member shifts every later value.
    /// </summary>
    public enum RUINA_STATE
    {
        RUINA_POWER_ACTIVATION = 10,
        RUINA_PHASE_CHANGE = 12,

        WITCH_CIRCLE = 13,
        LAUGHING,
        TELEPORT,

        LIGHTNING_CHASER,
        KINETIC_SHIELD,
        CHAIN_LIGHTNING,
        ELECTRIC_SHIELD,
        PROXIMITY_SHOCKERS,
    }

    private const string WITCH_CIRCLE_ANIM = "WitchCircle";
    private const string LAUGHING_ANIM = "IsLaughing";
    private const string START_CAST_ANIM = "StartCast";
    private const string STOP_CAST_ANIM = "StopCast";
    private const string TELEPORT_ANIM = "Teleport";
    private const string ELECTRIC_SHIELD_ANIM = "ElectricShield";

    private const string ATTACK_SFX = "Ruina_Attack_SFX";
    private const string DEATH_SFX = "Ruina_Death_SFX";
    private const string ELECTRIC_SHIELD_LOOP_SFX = "Ruina_ElectricShieldLoop_SFX";
    private const string ELECTRIC_SHIELD_HIT_SFX = "Ruina_ElectricShieldHit_SFX";
    private const string EVIL_LAUGH_SFX = "Ruina_EvilLaugh_SFX";
    private const string HIT_SFX = "Ruina_Hit_SFX";
    private const string KINETIC_SHIELD_SFX = "Ruina_KineticShield_SFX";
    private const string LIGHTNING_CHASER_LOOP_SFX = "Ruina_LightningChaserLoop_SFX";
    private const string LIGHTNING_EXPLOSION_SFX = "Ruina_LightningExplosion_SFX";
    private const string TELEPORT_SFX = "Ruina_Teleport_SFX";
    private const string WITCH_CIRCLE_SFX = "Ruina_WitchCircleSummon_SFX";
    private const string CHAIN_LIGHTNING_WARNING_SFX = "Ruina_ChainLightningWarning_SFX";

    /// <summary>
    /// Assigned only in SetupEnemy and read by nearly every handler below.
    /// </summary>
    protected RuinaVisualReference m_VisualReference;
    protected RuinaData m_Data;

    /// <summary>
    /// Position in the current phase's attack order. A value of -1 makes the next SetNextState
    /// start at entry 0.
    /// </summary>
    private int m_CurrentAttackIndex = -1;
    /// <summary>
    /// Seconds left before idle may pick the next attack. It is set from the chosen entry's
    /// m_WaitTime and counted down only in OnUpdateIdle.
    /// </summary>
    private float m_WaitTimeBeforeNextAttack = 0f;

    /// <summary>
    /// Hits since the last teleport. Idle compares it with GetHitReceivedThreshold, and
    /// TeleportDoneAnimEvent resets it.
    /// </summary>
    private int m_HitReceivedCounter = 0;

    /// <summary>
    /// Kept so that each loop can be stopped before it is replaced, and by StopAllLoops.
    /// </summary>
    private AudioObject m_LightningChaserLoopSound;
    private AudioObject m_ElectricShieldLoopSound;
    private AudioObject m_EvilLaughLoopSound;

    /// <summary>
    /// Raised by OnSpellCastFinishedAnimEvent, and cleared by StartCasting and by the update
    /// handlers that consume it.
    /// </summary>
    private bool m_SpellCastFinished = false;
    /// <summary>
    /// Summons currently alive, used against m_MaxNumberOfEnemies. m_EnemiesCasted counts the
    /// summons of the current witch circle and picks each one's spawn point.
    /// </summary>
    private int m_CurrentNumOfEnemies = 0;
    private int m_EnemiesCasted = 0;

    private HitData m_ChainLightningHitData;
    private DamageOverTimeData m_MassiveBoltDamageOverTimeData;
    private KineticShieldStatusEffectData m_KineticShieldEffectData;
    private HitData m_ElectricShieldHitData;
    private HitData m_ElectricShockersHitData;
    private HitData m_LightningChaserHitData;

    /// <summary>
    /// Marker that chases the target while the lightning chaser is cast. It is null once the bolt
    /// has spawned.
    /// </summary>
    private PlayingFX m_TargetFX;
    /// <summary>
    /// The most recently added kinetic shield. Idle skips the teleport while it is active.
    /// </summary>
    private KineticShieldStatusEffect m_CurrentKineticShield;

    /// <summary>
    /// Mines that have not exploded yet, so that a cutscene can kill them.
    /// </summary>
    private List<MoldronVehicleMine> m_LaunchedMines = new List<MoldronVehicleMine>();

    /// <summary>
    /// True while the electric shield is up; ReceiveHit then sends qualifying hits back.
    /// </summary>
    private bool m_ReflectingHits = false;

    /// <summary>
    /// Multiplier from chain lightning range to the start size of the warning particles.
    /// </summary>
    private const float C_LIGHNING_WARNING_FX_SIZE = 3f;

    /// <summary>
    /// Registers enter and update handlers for each attack state before the base registration, then
    /// goes idle unless crowd controlled. Witch circle, teleport and electric shield have only
    /// enter handlers; their work continues in the anim event methods below.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(RUINA_STATE.WITCH_CIRCLE, StateMachineGame.TypeActionState.OnEnter, OnEnterWitchCircle);

        mStateMachine.AddState(RUINA_STATE.LAUGHING, StateMachineGame.TypeActionState.OnEnter, OnEnterLaughing);
        mStateMachine.AddState(RUINA_STATE.LAUGHING, StateMachineGame.TypeActionState.Update, OnUpdateLaughing);

        mStateMachine.AddState(RUINA_STATE.TELEPORT, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleport);

        mStateMachine.AddState(RUINA_STATE.LIGHTNING_CHASER, StateMachineGame.TypeActionState.OnEnter, OnEnterLightningChaser);
        mStateMachine.AddState(RUINA_STATE.LIGHTNING_CHASER, StateMachineGame.TypeActionState.Update, OnUpdateLightningChaser);

        mStateMachine.AddState(RUINA_STATE.KINETIC_SHIELD, StateMachineGame.TypeActionState.OnEnter, OnEnterKineticShield);
        mStateMachine.AddState(RUINA_STATE.KINETIC_SHIELD, StateMachineGame.TypeActionState.Update, OnUpdateKineticShield);

        mStateMachine.AddState(RUINA_STATE.CHAIN_LIGHTNING, StateMachineGame.TypeActionState.OnEnter, OnEnterChainLightning);
        mStateMachine.AddState(RUINA_STATE.CHAIN_LIGHTNING, StateMachineGame.TypeActionState.Update, OnUpdateChainLightning);

        mStateMachine.AddState(RUINA_STATE.ELECTRIC_SHIELD, StateMachineGame.TypeActionState.OnEnter, OnEnterElectricShield);

        mStateMachine.AddState(RUINA_STATE.PROXIMITY_SHOCKERS, StateMachineGame.TypeActionState.OnEnter, OnEnterProximityShockers);
        mStateMachine.AddState(RUINA_STATE.PROXIMITY_SHOCKERS, StateMachineGame.TypeActionState.Update, OnUpdateProximityShockers);

        base.InitStateMachine();

        if (!IsCrowdControlled())
        {
            GoIdle();
        }
    }

    /// <summary>
    /// After base setup, caches the visual references and data. It then builds the hit data and
    /// status data once from enemy stats, so every attack reuses them.
    /// </summary>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_VisualReference = GetComponent<RuinaVisualReference>();
        m_Data = GetEnemyData() as RuinaData;

        // Turns off the inherited hurt state; hits are tracked through m_HitReceivedCounter
        // instead.
        mUseHurtState = false;

        m_CurrentNumOfEnemies = 0;

        m_KineticShieldEffectData = new KineticShieldStatusEffectData();
        m_KineticShieldEffectData.m_ExplosionDamage = GetEnemyStat("KineticShield");
        m_KineticShieldEffectData.m_Duration = m_Data.m_KineticDuration;
        m_KineticShieldEffectData.m_GaugeMaxHpPercent = m_Data.m_KineticHealthGauge;
        m_KineticShieldEffectData.m_Gauge = m_Data.m_FXKineticShieldGauge;
        m_KineticShieldEffectData.m_Explosion = m_Data.m_FXKineticShieldExplosion;

        m_ElectricShieldHitData = new HitData(GetEnemyStat("ElectricShield"), this);
        m_ElectricShieldHitData.HitFX = m_Data.m_FXZapKnight;
        m_ElectricShieldHitData.FxPoolName = "CombatSpecific";
        m_ElectricShieldHitData.HitSoundName = ELECTRIC_SHIELD_HIT_SFX;

        m_ElectricShockersHitData = new HitData(GetEnemyStat("ProximityShockers"), this);
        m_ElectricShockersHitData.HitFX = m_Data.m_FXZapKnight;
        m_ElectricShockersHitData.FxPoolName = "CombatSpecific";

        m_ChainLightningHitData = new HitData(GetEnemyStat("ChainLightning"), this);
        m_ChainLightningHitData.HitFX = m_Data.m_FXChainLightningImpact;
        m_ChainLightningHitData.FxPoolName = "CombatSpecific";

        m_LightningChaserHitData = new HitData(GetEnemyStat("LightningChaser"), this);
        m_LightningChaserHitData.HitFX = m_Data.m_FXZapKnight;
        m_LightningChaserHitData.FxPoolName = "CombatSpecific";

        m_MassiveBoltDamageOverTimeData = new DamageOverTimeData();
        // The massive bolt's damage-over-time uses the lightning chaser hit data with a 0.5 hit
        // frequency and no power color.
        m_MassiveBoltDamageOverTimeData.HitFrequency = 0.5f;
        m_MassiveBoltDamageOverTimeData.m_PowerColor = EPowerColor.NONE;
        m_MassiveBoltDamageOverTimeData.m_HitData = m_LightningChaserHitData;
        m_MassiveBoltDamageOverTimeData.m_HitData.PowerColor = EPowerColor.NONE;
        m_MassiveBoltDamageOverTimeData.m_StatusClass = typeof(DamageOverTimeEffect);

        // Attaches the weapon FX to the weapon transform with zero local offset and rotation so
        // that it follows the staff. PlayEnemyFX may return null, so the result is checked.
        PlayingFX staffFx = PlayEnemyFX(m_Data.m_FXWeapon, m_VisualReference.m_WeaponFXTransform.position);
        if (staffFx != null)
        {
            staffFx.transform.parent = m_VisualReference.m_WeaponFXTransform;
            staffFx.transform.localPosition = Vector3.zero;
            staffFx.transform.localRotation = Quaternion.identity;
        }

        // The shield renderer starts hidden. ForbiddenFlourishEntrance shows it again only for
        // in-combat entrances.
        m_VisualReference.m_ForbiddenShieldRenderer.enabled = false;
    }

    protected override void OnUpdateIdle()
    {
        // Teleport takes priority over attacking once the hit count passes the phase threshold.
        // For example, in phase two the threshold is 2, so the third hit makes the counter 3 > 2.
        // An active kinetic shield blocks the teleport while the counter keeps rising.
        if (m_HitReceivedCounter > GetHitReceivedThreshold())
        {
            if (m_CurrentKineticShield == null || !m_CurrentKineticShield.isActiveAndEnabled)
            {
                ChangeState(RUINA_STATE.TELEPORT);
                return;
            }
        }

        // Because the wait is only decremented here, time spent inside an attack state does not
        // use it up. The base idle update and the next attack run only once it reaches zero or
        // below.
        if (m_WaitTimeBeforeNextAttack > 0f)
        {
            m_WaitTimeBeforeNextAttack -= Time.deltaTime;
        }
        else
        {
            base.OnUpdateIdle();

            // An attack is picked only with a live target and outside power activation. Passing
            // the current index makes SetNextState advance one step.
            if (HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION))
            {
                SetNextState(m_CurrentAttackIndex);
            }
        }
    }

    private bool HasTarget()
    {
        // A target counts only if it exists and, read as a KnightController, is not dead.
        return m_Target != null && !(m_Target as KnightController).IsDead();
    }

    /// <summary>
    /// During a phase change, resets the index to -1 so the new phase starts at its first entry.
    /// Otherwise it advances cyclically; with three orders, -1 becomes 0 and 2 wraps to 0.
    /// </summary>
    private void SetNextState(int aNextState)
    {
        if (m_PhaseChanging)
        {
            m_CurrentAttackIndex = -1;
            ChangeState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE);
        }
        else
        {
            m_CurrentAttackIndex = aNextState + 1 >= m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : aNextState + 1;
            ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex].m_AttackType);
            // The wait is set after the state change and only counts down once the boss is back in
            // idle.
            SetWaitTime(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex].m_WaitTime);
        }
    }

    private void SetWaitTime(float aWaitTime)
    {
        m_WaitTimeBeforeNextAttack = aWaitTime;
    }

    /// <summary>
    /// Clears the phase-change flag so SetNextState resumes the normal order, and opens the new
    /// phase with the electric shield.
    /// </summary>
    protected override void PhaseChange()
    {
        m_PhaseChanging = false;
        ChangeState(RUINA_STATE.ELECTRIC_SHIELD);
    }

    // ------------------------------
    //           ENTER
    // ------------------------------

    private void OnEnterWitchCircle()
    {
        PlayEnemyFX(m_Data.m_FXInvocationCircle, transform.position, VisualReference.m_VisualParent.forward, 8f);
        mAnimator.SetTrigger(WITCH_CIRCLE_ANIM);

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(WITCH_CIRCLE_SFX, transform.position);

        // Each witch circle restarts at spawn point 0.
        m_EnemiesCasted = 0;
    }

    // Called once per spawned enemy
    private void EnemyCastAnimEvent()
    {
        // To avoid spawning too many enemies
        if (m_CurrentNumOfEnemies < m_Data.m_MaxNumberOfEnemies)
        {
            // The summon takes the horizontal position of spawn point m_EnemiesCasted and sits 0.1
            // above the player spawn height.
            Vector3 enemySpawnPos = Vector3.zero;
            enemySpawnPos.x = m_VisualReference.m_EnemySpawnPos[m_EnemiesCasted].position.x;
            enemySpawnPos.z = m_VisualReference.m_EnemySpawnPos[m_EnemiesCasted].position.z;
            enemySpawnPos.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;

            EnemyController EC = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(GetEnemyToSpawn(), enemySpawnPos);
            EC.IsElite = false;
            // DeathReached lets OnEnemyEliminated lower the live count, so the cap counts only
            // living summons. For example, with a cap of 3 and two alive, one more spawns; after
            // that, further calls do nothing until one dies.
            EC.DeathReached += OnEnemyEliminated;

            m_CurrentNumOfEnemies++;
            m_EnemiesCasted++;
        }
    }

    private void OnEnemyEliminated(CharacterController aEnemy)
    {
        // Unsubscribes so the handler does not stay attached to the dead enemy.
        aEnemy.DeathReached -= OnEnemyEliminated;
        m_CurrentNumOfEnemies--;
    }

    private void OnEnterLaughing()
    {
        mAnimator.SetBool(LAUGHING_ANIM, true);

        // Stops any earlier laugh loop first, so only one laugh sound is tracked.
        if (m_EvilLaughLoopSound != null)
        {
            m_EvilLaughLoopSound.Stop();
            m_EvilLaughLoopSound = null;
        }

        m_EvilLaughLoopSound = MonoSingleton<GameAudioManager>.Instance.Play3DSound(EVIL_LAUGH_SFX, transform.position);
    }

    private void OnUpdateLaughing()
    {
        // The laugh ends after m_LaughDuration seconds in this state, and the boss then goes idle.
        if (mStateMachine.StateTimer > m_Data.m_LaughDuration)
        {
            mAnimator.SetBool(LAUGHING_ANIM, false);

            if (m_EvilLaughLoopSound != null)
            {
                m_EvilLaughLoopSound.Stop();
                m_EvilLaughLoopSound = null;
            }

            GoIdle();
        }
    }

    private void OnEnterTeleport()
    {
        PlayEnemyFX(m_Data.m_FXTeleport, transform.position, Vector3.zero, 3f);

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(TELEPORT_SFX, transform.position);

        // Only starts the animation; the move itself happens in TeleportDoneAnimEvent.
        mAnimator.SetTrigger(TELEPORT_ANIM);
    }

    private void TeleportDoneAnimEvent()
    {
        // Picks a point 6 units past the screen center, on the side away from the boss, then tries
        // random offsets of up to 6 on x and z until one is inside the arena. For example, with
        // the boss at (0,0,0) and the center at (4,0,0), the direction is (1,0,0), newPos is
        // (10,0,0), and candidates have x in [4,16].
        Vector3 center = GetScreenCenterPos();
        Vector3 dirFromPlayer = (center - transform.position).normalized;

        Vector3 newPos = center + dirFromPlayer * 6f;

        Vector3 posToTry = Vector3.zero;
        posToTry.x = newPos.x + UnityEngine.Random.Range(-6f, 6f);
        posToTry.z = newPos.z + UnityEngine.Random.Range(-6f, 6f);
        posToTry.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;

        while (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(posToTry))
        {
            posToTry.x = newPos.x + UnityEngine.Random.Range(-6f, 6f);
            posToTry.z = newPos.z + UnityEngine.Random.Range(-6f, 6f);
        }

        transform.position = posToTry;
        PlayEnemyFX(m_Data.m_FXTeleport, transform.position, Vector3.zero, 3f);

        // Resetting here means the hit count only restarts once the boss has actually moved.
        m_HitReceivedCounter = 0;
    }

    private void OnEnterLightningChaser()
    {
        // The marker spawns at the boss's feet and chases the target until the cast ends.
        StartCasting();
        PlayTargetFx(transform.position);
    }

    private void OnUpdateLightningChaser()
    {
        // Once the cast ends, the bolt spawns at the marker and the marker is pooled. Because
        // m_TargetFX is then null, the bolt spawns only once per entry even though the flag stays
        // raised.
        if (!m_SpellCastFinished)
        {
            UpdateTargetPos();
        }
        else if (m_TargetFX != null)
        {
            SpawnMassiveLightningBolt();
            AddTargetFXToPool();
        }
    }

    private void UpdateTargetPos()
    {
        Vector3 dir = m_Target.transform.position - m_TargetFX.transform.position;
        // Limits the step to speed times frame time. For example, at speed 4 and a 0.02 s frame
        // the marker moves at most 0.08 units; when closer than that it lands exactly on the
        // target.
        if (dir.magnitude > m_Data.m_LightningChaserTargetSpeed * Time.deltaTime)
        {
            dir.Normalize();
            dir *= (m_Data.m_LightningChaserTargetSpeed * Time.deltaTime);
        }

        m_TargetFX.transform.position = m_TargetFX.transform.position + dir;
    }

    private void PlayTargetFx(Vector3 aSpawnPoint)
    {
        // Takes the marker from the CombatSpecific pool with no rotation.
        m_TargetFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXTargetFollow, aSpawnPoint, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
    }

    private void AddTargetFXToPool()
    {
        // Returns the marker to its pool and clears the field; does nothing when no marker is out.
        if (m_TargetFX != null)
        {
            m_TargetFX.AddToPool();
            m_TargetFX = null;
        }
    }

    /// <summary>
    /// Must run before AddTargetFXToPool, because it reads the marker position. The new loop sound
    /// is handed to the homing projectile and also kept for StopAllLoops.
    /// </summary>
    private void SpawnMassiveLightningBolt()
    {
        if (m_LightningChaserLoopSound != null)
        {
            m_LightningChaserLoopSound.Stop();
            m_LightningChaserLoopSound = null;
        }

        m_LightningChaserLoopSound = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LIGHTNING_CHASER_LOOP_SFX, transform.position);

        PlayingFX lightningFx = PlayEnemyFX(m_Data.m_FXMassiveLightningBolt, m_TargetFX.transform.position + Vector3.up);
        // The chase lasts longer in later phases. For example, a duration of 4 and a delta of 1.5
        // in a phase that casts to 2 give 7.
        lightningFx.GetComponent<HomingProjectile>().Init(m_Target, m_LightningChaserHitData, m_Data.m_LightningChaserSpeed, m_Data.m_LightningChaserDuration + (m_Data.m_LightningChaserDeltaDuration * (int)m_CurrentBossPhase), m_LightningChaserLoopSound);

        // Clearing first leaves the zone with only this damage-over-time status.
        lightningFx.GetComponent<EffectZone>().ClearAllStatuses();
        lightningFx.GetComponent<EffectZone>().AddStatus(m_MassiveBoltDamageOverTimeData);
    }

    private void OnEnterKineticShield()
    {
        StartCasting();
    }

    private void OnUpdateKineticShield()
    {
        // Consuming the flag means the shield is added a single time per cast.
        if (m_SpellCastFinished)
        {
            m_SpellCastFinished = false;
            AddKineticShieldStatusEffect();

            // SFX
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(KINETIC_SHIELD_SFX, transform.position);
        }
    }

    private void AddKineticShieldStatusEffect()
    {
        // AddStatusEffect may yield no effect; Init runs only when one was returned. The result is
        // kept so that idle can check whether it is active.
        m_CurrentKineticShield = AddStatusEffect<KineticShieldStatusEffect>(EPowerColor.NONE);
        if (m_CurrentKineticShield)
        {
            m_CurrentKineticShield.Init(m_KineticShieldEffectData);
        }
    }

    private void OnEnterChainLightning()
    {
        StartCasting();

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CHAIN_LIGHTNING_WARNING_SFX, transform.position);

        // The warning FX is sized to the lightning range and parented to the boss. For example, a
        // range of 4 gives a particle start size of 12.
        PlayingFX chainLightningWarningFx = PlayEnemyFX(m_Data.m_FXChainLightningWarning, transform.position, Vector3.zero, 3f);
        ParticleSystem[] particles = chainLightningWarningFx.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem.MainModule particleSystem = particles[i].main;
            particleSystem.startSize = GetLightningRange() * C_LIGHNING_WARNING_FX_SIZE;
        }
        chainLightningWarningFx.transform.SetParent(transform);
        chainLightningWarningFx.transform.localPosition = Vector3.zero;
    }

    private void OnUpdateChainLightning()
    {
        // Consumes the flag so that the chain fires once per cast.
        if (m_SpellCastFinished)
        {
            m_SpellCastFinished = false;
            StartChainLightning();
        }
    }

    private void StartChainLightning()
    {
        // Launches a chain lightning projectile with the phase's jump range.
        // BasicAttackDoneAnimEvent also fires it, without any casting.
        PlayingFX chainLightning = PlayEnemyFX(m_Data.m_FXChainLightningProjectile, transform.position);

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(ATTACK_SFX, transform.position);

        chainLightning.GetComponent<ChainLightningProjectile>().Init(m_ChainLightningHitData, m_Data.m_ChainLightningMaxJumps, GetLightningRange(), m_Data.m_ChainLightningLink, this);
    }

    private void OnEnterElectricShield()
    {
        // Only starts the animation; the shield itself begins in ElectricShieldCastedAnimEvent.
        mAnimator.SetTrigger(ELECTRIC_SHIELD_ANIM);
    }

    private void ElectricShieldCastedAnimEvent()
    {
        // The shield FX lives for the shield duration plus 2 seconds and is parented to the boss.
        // The loop sound is replaced, and reflection stays on until StopElectricShield ends it.
        PlayingFX electricShieldFx = PlayEnemyFX(m_Data.m_FXElectricShield, transform.position, Vector3.zero, m_Data.m_ElectricShieldDuration + 2f, m_Data.m_ElectricShieldDuration);
        electricShieldFx.transform.parent = transform;
        electricShieldFx.transform.localPosition = Vector3.zero;

        if (m_ElectricShieldLoopSound != null)
        {
            m_ElectricShieldLoopSound.Stop();
            m_ElectricShieldLoopSound = null;
        }

        m_ElectricShieldLoopSound = MonoSingleton<GameAudioManager>.Instance.Play3DSound(ELECTRIC_SHIELD_LOOP_SFX, transform.position);

        StartCoroutine(StopElectricShield());
        m_ReflectingHits = true;
    }

    private IEnumerator StopElectricShield()
    {
        // After the shield duration, reflection is turned off and the tracked loop stops.
        yield return new WaitForSeconds(m_Data.m_ElectricShieldDuration);
        
        m_ReflectingHits = false;
        if (m_ElectricShieldLoopSound)
        {
            m_ElectricShieldLoopSound.Stop();
            m_ElectricShieldLoopSound = null;
        }
    }

    private void OnEnterProximityShockers()
    {
        StartCasting();
    }

    private void OnUpdateProximityShockers()
    {
        if (m_SpellCastFinished)
        {
            m_SpellCastFinished = false;

            // Throws four mines: forward, back, right and left of the boss's facing.
            ThrowMines(transform.forward, transform.forward);
            ThrowMines(-transform.forward, -transform.forward);
            ThrowMines(transform.right, transform.right);
            ThrowMines(-transform.right, -transform.right);
        }
    }

    private void ThrowMines(Vector3 aStartPos, Vector3 aDir)
    {
        // The mine starts one unit along aStartPos and 6 units up, and aDir scaled by 5 is passed
        // to Init. It is subscribed and tracked so it can be cleaned up.
        MoldronVehicleMine VM = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MineFX, transform.position + aStartPos + Vector3.up * 6f, default(Vector3), 0f, "CombatSpecific").GetComponentInChildren<MoldronVehicleMine>();
        VM.Init(m_ElectricShockersHitData, null, m_Data.m_MineExplosionDelay, m_Data.m_MineDetonationDelay, m_Data.m_MineRange, m_Data.m_MineExplosionFX, aDir * 5f, false, m_Data.m_MineDetonatedFX);

        VM.MineExploded += OnMineExploded;

        m_LaunchedMines.Add(VM);
    }

    private void OnMineExploded(MoldronVehicleMine aMine)
    {
        // Removes the mine only if it is still tracked; mines already cleared by a cutscene give
        // index -1.
        int index = m_LaunchedMines.IndexOf(aMine);
        if (index != -1)
        {
            m_LaunchedMines.RemoveAt(index);
        }

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(LIGHTNING_EXPLOSION_SFX, aMine.transform.position);
    }

    private void BasicAttackDoneAnimEvent()
    {
        StartChainLightning();
    }

    private void StartCasting()
    {
        // The flag is lowered before the cast starts, so a result from an earlier cast is not
        // consumed.
        m_SpellCastFinished = false;
        mAnimator.SetTrigger(START_CAST_ANIM);

        StartCoroutine(DelayCastEnd(GetCurrentCastTime()));
    }

    private IEnumerator DelayCastEnd(float aDuration)
    {
        // Waits the phase cast time, then triggers the end of the cast animation.
        yield return new WaitForSeconds(aDuration);

        mAnimator.SetTrigger(STOP_CAST_ANIM);
    }

    private void OnSpellCastFinishedAnimEvent()
    {
        m_SpellCastFinished = true;
    }

    protected override void CancelAttackForCutscene()
    {
        // Clears the chase marker, loop sounds and live mines, and kills every enemy through
        // CombatManager before the base cancel runs.
        AddTargetFXToPool();
        StopAllLoops();

        for (int i = 0; i < m_LaunchedMines.Count; i++)
        {
            m_LaunchedMines[i].Kill();
        }
        m_LaunchedMines.Clear();

        MonoSingleton<CombatManager>.Instance.KillAllEnemies();

        base.CancelAttackForCutscene();
    }

    public override void ReceiveHit(HitData aHitData)
    {
        // Sends the electric shield hit back only while reflecting, and only to a live hitter
        // other than the boss whose hit has no power color and comes from a knight or mech. The
        // hit counter still rises for every hit.
        if (m_ReflectingHits && aHitData.Hitter != null && !aHitData.Hitter.IsDead() && aHitData.Hitter != this && aHitData.PowerColor == EPowerColor.NONE && aHitData.m_IsFromKnightOrMech)
        {
            aHitData.Hitter.ReceiveHit(m_ElectricShieldHitData);
        }

        m_HitReceivedCounter++;
        base.ReceiveHit(aHitData);
    }

    public override bool IsEnemyEntranceSpecific()
    {
        return true;
    }

    public override IEnumerator ForbiddenFlourishEntrance(Vector3 aDestination, Vector3 aFacing, bool aIsInCombat)
    {
        // Outside combat, the boss is hidden for 1.5 seconds, then shown 1.2 units to the right
        // with the TeleportFlourish animation. In combat it plays FlourishIn and shows the shield
        // renderer after a further 0.8 seconds.
        if (!aIsInCombat)
        {
            SetVisible(false);
        }

        yield return new WaitForSeconds(1.5f);

        if (!aIsInCombat)
        {
            SetVisible(true);
            m_VisualReference.m_ForbiddenShieldRenderer.enabled = false;
        }

        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(TELEPORT_SFX, transform.position);
        
        if (!aIsInCombat)
        {
            aDestination += Vector3.right * 1.2f;
        }

        transform.position = aDestination;

        PlayFlourishAnimation(aIsInCombat ? 2f : 0f, aIsInCombat ? "FlourishIn" : "TeleportFlourish");
        VisualTransform.LookAt(transform.position + aFacing);

        yield return new WaitForSeconds(0.8f);

        if (aIsInCombat)
        {
            m_VisualReference.m_ForbiddenShieldRenderer.enabled = true;
        }
    }

    // ---------------------- GET --------------------------

    public Transform Staff
    {
        // Transform at the tip of the staff, taken from the visual references.
        get { return m_VisualReference.m_StaffExtremityTransform; }
    }

    private float GetLightningRange()
    {
        // Chain lightning jump range per phase; later phases use the third distance.
        switch (m_CurrentBossPhase)
        {
            case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
                return m_Data.m_ChainLightningDistance1;
            case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
                return m_Data.m_ChainLightningDistance2;
            default:
                return m_Data.m_ChainLightningDistance3;
        }
    }

    private EEnemy GetEnemyToSpawn()
    {
        // Summon type per phase. Phases three and four share a type, and any other phase gives
        // NONE.
        switch (m_CurrentBossPhase)
        {
            case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
                return m_Data.m_WitchCircleSummonType1;
            case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
                return m_Data.m_WitchCircleSummonType2;
            case FORBIDDEN_BOSS_PHASE.PHASE_THREE:
            case FORBIDDEN_BOSS_PHASE.PHASE_FOUR:
                return m_Data.m_WitchCircleSummonType3;
            default:
                return EEnemy.NONE;
        }
    }

    private float GetCurrentCastTime()
    {
        // Cast duration that StartCasting passes to DelayCastEnd; phases other than one and two
        // use m_CastTime3.
        switch (m_CurrentBossPhase)
        {
            case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
                return m_Data.m_CastTime1;
            case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
                return m_Data.m_CastTime1;
            default:
                return m_Data.m_CastTime3;
        }
    }

    private int GetHitReceivedThreshold()
    {
        // Later phases teleport sooner: on the 4th hit in phase one, the 3rd in phase two and the
        // 2nd otherwise.
        switch (m_CurrentBossPhase)
        {
            case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
                return 3;
            case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
                return 2;
            default:
                return 1;
        }
    }

    protected void OnDestroy()
    {
        // Stops the tracked loop sounds before the base cleanup.
        StopAllLoops();
        base.OnDestroy();
    }

    private void StopAllLoops()
    {
        // Stops each tracked loop and clears its reference; loops that are not set are skipped.
        if (m_LightningChaserLoopSound != null)
        {
            m_LightningChaserLoopSound.Stop();
            m_LightningChaserLoopSound = null;
        }

        if (m_EvilLaughLoopSound != null)
        {
            m_EvilLaughLoopSound.Stop();
            m_EvilLaughLoopSound = null;
        }

        if (m_ElectricShieldLoopSound != null)
        {
            m_ElectricShieldLoopSound.Stop();
            m_ElectricShieldLoopSound = null;
        }
    }
}
