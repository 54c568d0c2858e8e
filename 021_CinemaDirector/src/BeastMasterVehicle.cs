/*
 * Drives a multi-phase boss vehicle through a state machine of attacks. Each idle frame,
 * UpdateCoolDowns checks whether health has dropped below the next phase's threshold; if not, it
 * advances per-attack timers from the current phase data and switches into the first attack whose
 * timer is due. Fire beam and fire breath run in two steps. A charge state waits for the attack
 * components to call OnFireAttackChargeDone, and OnFireAttackFinished then ends the firing state.
 * A finished beam continues through overdrive and knockback before returning to idle. Cutscene
 * cancellation and KO tear down the running attacks, spawned enemies, pooled FX and sounds that
 * the fields keep handles to.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BelmeZa;

/// <summary>
/// Boss controller whose attack states are layered onto the base CHARACTER_STATE machine, with
/// BeastMasterVehicleData supplying timings and effects per phase.
/// </summary>
public class BeastMasterVehicle : BossController
{
    //---------------------------------------Inspector Values--------------------

    [Tooltip("The place from which the beastmaster will spawn/apparate when coming back into combat")]
    public Transform m_OffsetFromCenterToSpawnFrom;

    /// <summary>
    /// Claw samplers serve twice: UpdateCoolDowns uses them to check whether a knight is in reach,
    /// and MeleeHit uses them when the claw animation event lands.
    /// </summary>
    public CollisionSampler m_LeftClaw;
    public CollisionSampler m_RightClaw;

    /// <summary>
    /// Both beams are charged, started and stopped together, and their hits are routed to
    /// OnFireBeamHitKnight in OnEnable.
    /// </summary>
    public FireBeamAttack m_LeftFireBeam;
    public FireBeamAttack m_RightFireBeam;

    /// <summary>
    /// Breath pair handled like the beams; hits go to OnFireBreathHitKnight.
    /// </summary>
    public FireBreathAttack m_LeftFireBreath;
    public FireBreathAttack m_RightFireBreath;

    /// <summary>
    /// Initialized with this boss in SetupEnemy, fired by the X bombs state and cancelled before
    /// cutscenes.
    /// </summary>
    public FireLinesAttack m_FireLineAttack;



    //----------------------------------------Private vars-------------------------


    #region Vars

    private const float CATAPULT_CHECK_DELAY = 2f;

    /// <summary>
    /// Set with "as", so SetupEnemy needs enemy data of this type; otherwise every phase lookup
    /// dereferences null.
    /// </summary>
    private BeastMasterVehicleData m_BMVData;
    private BeastMasterVehicleVisualReference m_VisualReference;

    /// <summary>
    /// Gates the per-frame rotation in Update; cleared during beam charge, overdrive and KO so the
    /// boss holds its facing.
    /// </summary>
    bool m_IsLookingPlayer = true;

    /// <summary>
    /// Delay fields count up in UpdateCoolDowns and reset to 0 when their attack starts; the
    /// CurrentDuration fields count down while an attack fires.
    /// </summary>
    float m_ClapperDelay = 0;
    float m_FireBeamDelay = 0;
    float m_FireBeamCurrentDuration = 0;
    float m_CatapultDelay = 0;
    float m_FireBreathDelay = 0;
    float m_FireBreathCurrentDuration = 0;
    float m_XBombDelay = 0;
    /// <summary>
    /// Filled from enemy stats in InitEnemyStats.
    /// </summary>
    int m_ClapperDamage = 0;
    int m_FireBeamDamage = 0;
    int m_FireBreathDamage = 0;
    int m_SummonGoblinDamage = 0;
    int m_XBombDamage = 0;

    /// <summary>
    /// Counts down from the phase's overdrive duration; reaching 0 triggers knockback.
    /// </summary>
    float m_OverdriveTimer;

    /// <summary>
    /// Ensures the death burn coroutine starts only once per KO.
    /// </summary>
    bool m_DeathBurnStarted = false;

    /// <summary>
    /// Flips after each catapult shot so the targets alternate sides, starting on the right because
    /// it begins false.
    /// </summary>
    bool m_NextCatapultIsLeft = false;

    /// <summary>
    /// Numbered from 10 upward; ChangeState is called with both these values and CHARACTER_STATE
    /// values on the same machine.
    /// </summary>
    public enum BEASTMASTER_VEHICLE_STATE
    {
        BVS_CLAPPER_CLAW = 10, //10
        BVS_FIRE_BEAM_CHARGE, //11
        BVS_FIRE_BEAM, //12
        BVS_KNOCKBACK, //13
        BVS_OVERDRIVE, //14
        BVS_CATAPULT_ATTACK, //15
        BVS_FIRE_BREATH_CHARGE, //16
        BVS_FIRE_BREATH, //17
        BVS_X_BOMBS, //18
        BVS_PHASE_CHANGE //19
    }

    /// <summary>
    /// Handles kept so CancelAttackForCutscene and KillAllEnemies can return still-live FX to the
    /// pool.
    /// </summary>
    PlayingFX m_ClawImpactFX;
    PlayingFX m_CatapultProjectile;
    ReceivedDamageModifierEffect m_OverdriveEffect;
    PlayingFX m_KnockbackFX;

    /// <summary>
    /// Sound handles kept so cutscene cancellation can stop whatever is still playing.
    /// </summary>
    AudioObject m_IdleSFX;
    AudioObject m_FireBeamSFX;
    AudioObject m_OverdriveSFX;
    AudioObject m_KnockbackSFX;
    AudioObject m_FireBreathSFX;
    AudioObject m_CatapultSFX;
    AudioObject m_BombSFX;

    /// <summary>
    /// Reset when each charge starts; only odd-numbered hits deal damage.
    /// </summary>
    int m_FireBeamHitCount = 0;
    int m_FireBreathHitCount = 0;

    #endregion


    /// <summary>
    /// Clapper, catapult and X bombs have no Update handler; they leave through OnAnimEnd. Beam
    /// charge and breath charge leave through OnFireAttackChargeDone, and the firing states leave
    /// through OnFireAttackFinished.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW, StateMachineGame.TypeActionState.OnEnter, OnEnterClapperClaw);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW, StateMachineGame.TypeActionState.OnExit, OnExitClapperClaw);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBeamCharge);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBeam);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateFireBeam);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM, StateMachineGame.TypeActionState.OnExit, OnExitFireBeam);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBreathCharge);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH, StateMachineGame.TypeActionState.OnEnter, OnEnterFireBreath);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH, StateMachineGame.TypeActionState.Update, OnUpdateFireBreath);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK, StateMachineGame.TypeActionState.OnEnter, OnEnterKnockback);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK, StateMachineGame.TypeActionState.Update, OnUpdateKnockback);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterOverdrive);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.Update, OnUpdateOverdrive);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE, StateMachineGame.TypeActionState.OnExit, OnExitOverdrive);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_CATAPULT_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterCatapultAttack);


        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_X_BOMBS, StateMachineGame.TypeActionState.OnEnter, OnEnterXBombs);

        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE, StateMachineGame.TypeActionState.OnEnter, OnPhaseChangeEnter);
        mStateMachine.AddState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE, StateMachineGame.TypeActionState.Update, OnUpdatePhaseChange);
        // The base registration runs after these entries.
        base.InitStateMachine();
    }

    private void OnEnable()
    {
        // Looping idle sound; stopped in OnDisable and in cutscene cancellation, or faded out when
        // the outro starts.
        m_IdleSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("BeastMasterVehicle_Idle");
        // Every enable restarts at phase 0, with the first catapult aimed right.
        m_CurrentPhase = 0;
        m_NextCatapultIsLeft = false;
        m_LeftFireBeam.SetHitCallback(OnFireBeamHitKnight);
        m_RightFireBeam.SetHitCallback(OnFireBeamHitKnight);
        m_LeftFireBreath.SetHitCallback(OnFireBreathHitKnight);
        m_RightFireBreath.SetHitCallback(OnFireBreathHitKnight);
        // Turns off physics contacts between the vehicle and every collider under the arena wall
        // so the boss is not blocked by it.
        Collider vehicleCollider = GetComponent<Collider>();
        Collider[] wallColliders = MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();
        for(int i = 0; i <wallColliders.Length; ++i)
        {
            Physics.IgnoreCollision(vehicleCollider, wallColliders[i], true);
        }
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_BMVData = GetEnemyData() as BeastMasterVehicleData;
        m_VisualReference = VisualReference as BeastMasterVehicleVisualReference;
        mEliteFX.transform.localScale = new Vector3(6, 6, 6);
        m_FireLineAttack.Init(this);
        // Starts at 1 of the 2-second check interval, so the first catapult check comes after 1
        // second of idle instead of 2.
        m_CatapultDelay = 1f;
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // These string keys must match the stat names in the enemy data exactly.
        m_ClapperDamage = GetEnemyStat("Clapper_Claw");
        m_FireBeamDamage = GetEnemyStat("Fire_Beam");
        m_FireBreathDamage = GetEnemyStat("Fire_Breath");
        m_SummonGoblinDamage = GetEnemyStat("Summon_Globlin");
        m_XBombDamage = GetEnemyStat("X_Bombs");

        // Hooked here so the idle sound fades when the outro cutscene begins.
        m_OnBossOutroCutsceneStart = OnOutroCutsceneStart;
    }

    protected override void OnDisable()
    {
        if (m_IdleSFX != null && m_IdleSFX.IsPlaying())
        {
            m_IdleSFX.Stop();
        }

        base.OnDisable();        
    }

    public override void StartCombat()
    {
        base.StartCombat();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected override void CancelAttackForCutscene()
    {
        // Stops bombs, breath and beams first, then knocks out summoned enemies, and finally
        // releases the pooled FX and stops the sounds.
        m_FireLineAttack.CancelBomb();
        StopFireBreath();
        StopFireBeam();
        // Also returns an active catapult projectile to the pool.
        KillAllEnemies();

        if (m_ClawImpactFX != null)
        {
            m_ClawImpactFX.AddToPool();
            m_ClawImpactFX = null;
        }

        if(m_OverdriveEffect != null)
        {
            m_OverdriveEffect.EndEffect();
            m_OverdriveEffect = null;
        }

        if (m_KnockbackFX != null)
        {
            m_KnockbackFX.AddToPool();
            m_KnockbackFX = null;
        }

        if (m_IdleSFX != null && m_IdleSFX.IsPlaying())
        {
            m_IdleSFX.Stop();
        }

        if (m_FireBeamSFX != null && m_FireBeamSFX.IsPlaying())
        {
            m_FireBeamSFX.Stop();
        }

        if (m_OverdriveSFX != null && m_OverdriveSFX.IsPlaying())
        {
            m_OverdriveSFX.Stop();
        }

        if (m_KnockbackSFX != null && m_KnockbackSFX.IsPlaying())
        {
            m_KnockbackSFX.Stop();
        }

        if (m_FireBreathSFX != null && m_FireBreathSFX.IsPlaying())
        {
            m_FireBreathSFX.Stop();
        }

        if (m_CatapultSFX != null && m_CatapultSFX.IsPlaying())
        {
            m_CatapultSFX.Stop();
        }

        if (m_BombSFX != null && m_BombSFX.IsPlaying())
        {
            m_BombSFX.Stop();
        }
    }


    protected override void AddRedCircleVFX()
    {
        mEliteFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ELITE_FX, 0f, "CombatGeneric", -1f, false, false);
        mEliteFX.transform.SetParent(this.transform, false);
        mEliteFX.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        // A non-positive bonus counts as 1; for example, 0 gives scale 2.5 and 1.2 gives 3.
        float circleScale = 2.5f * ((EliteSizeBonusPercent <= 0f) ? 1f : EliteSizeBonusPercent);
        MonoSingleton<FXManager>.Instance.ScaleParticlesFX(mEliteFX.gameObject, circleScale);
    }

    protected override void Update()
    {
        base.Update();

        if (m_IsLookingPlayer && m_Target != null && !IsPaused)
        {
            // Runs only while a target exists and the game is not paused.
            RotateTowardsTarget();
        }

    }
	
    private void RotateTowardsTarget()
    {
        if(m_Target != null)
        {
            Quaternion target = Quaternion.LookRotation(m_Target.transform.position - transform.position);

            // Turns at most 45 degrees per second, so a 90-degree turn takes 2 seconds.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target, 45f * Time.deltaTime);
            // Drops the vertical component so the boss stays level and only yaws.
            transform.forward = new Vector3(transform.forward.x, 0, transform.forward.z); 
        }

    }

    void OnOutroCutsceneStart()
    {
        if (m_IdleSFX != null && m_IdleSFX.IsPlaying())
        {
            m_IdleSFX.FadeOut(2f);
        }
    }

    void SwitchPhase(int aPhaseNumber)
    {
        // Plays the boss line and a knight reply as the phase changes.
        MonoSingleton<GameAudioManager>.Instance.PlayVO("BeastMasterRandomQuote", VOType.SecondaryQueued);
        MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
        m_CurrentPhase = aPhaseNumber;
        // Resets the clapper timer only; the fire beam and catapult timers carry over into the new
        // phase.
        m_ClapperDelay = 0f;
        // Enters the 2-second PHASE_CHANGE state before loading the new phase's delays.
        ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE);
        // Sets these timers to their full thresholds, so X bombs and fire breath fall due on the
        // first idle frame after the phase change unless an earlier attack in the check order
        // fires first.
        m_XBombDelay = m_BMVData.m_Phases[m_CurrentPhase].m_XBombsDelay;
        m_FireBreathDelay = m_BMVData.m_Phases[m_CurrentPhase].m_FireBreathDelay;
        // The parameterless base overload runs after the new phase number is stored.
        SwitchPhase();
    }


    void KillAllEnemies()
    {
        if (MonoSingleton<CombatManager>.Instance != null)
        {
            // Knocks out every enemy in the combat list except the boss itself.
            foreach (CharacterController currEnemy in MonoSingleton<CombatManager>.Instance.GetEnemyList())
            {
                if (currEnemy != this)
                {
                    currEnemy.GoKO();
                } 
            }
        }

        if (m_CatapultProjectile != null && m_CatapultProjectile.gameObject.activeSelf)
        {
            m_CatapultProjectile.AddToPool();
            m_CatapultProjectile = null;
        }
    }

    #region States

    #region IDLE

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        UpdateCoolDowns();
    }

    void UpdateCoolDowns()
    {
        // Casts to float so integer HP gives a fraction; for example, 450 of 1000 is 0.45.
        float healthPercent = mHP/(float)MaxHP;

        // Each phase's m_MaxHP is a health fraction. At 0.45 with phase 1's m_MaxHP at 0.5, phase
        // 0 switches to 1. Only one step happens per check, and the next check follows the
        // 2-second phase change.
        if (m_CurrentPhase < m_BMVData.m_Phases.Length-1 && healthPercent < m_BMVData.m_Phases[m_CurrentPhase + 1].m_MaxHP)
        {
            SwitchPhase(m_CurrentPhase + 1);
        }
        else
        {
            BeastMasterVehicleData.BeastMasterVehiclePhase currPhase = m_BMVData.m_Phases[m_CurrentPhase];

            if (currPhase.m_EnableClapperAttack)
            {
                // The clapper timer keeps growing past its delay until a knight touches either
                // claw sampler, so the attack fires as soon as one does.
                m_ClapperDelay += Time.deltaTime;
                if (m_ClapperDelay >= currPhase.m_ClapperDelay)
                {
                    if (m_RightClaw.GetCollisions(LayerMaskConstants.KNIGHT).Count > 0 || m_LeftClaw.GetCollisions(LayerMaskConstants.KNIGHT).Count > 0)
                    {
                        m_ClapperDelay = 0;
                        ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_CLAPPER_CLAW);
                        return;
                    }
                }
            }

            // Checks run in order: clapper, beam, catapult, breath, bombs. Each return starts at
            // most one attack per frame and skips the timer increments for the checks after it.
            if (currPhase.m_EnableFireBeam)
            {
                m_FireBeamDelay += Time.deltaTime;
                if (m_FireBeamDelay >= currPhase.m_FireBeamDelay)
                {
                    m_FireBeamDelay = 0;
                    ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE);
                    return;
                }
            }

            if (currPhase.m_EnableCatapultAttack)
            {
                m_CatapultDelay += Time.deltaTime;
                if(m_CatapultDelay>= CATAPULT_CHECK_DELAY)
                {
                    m_CatapultDelay = 0;
                    // Fires only while fewer enemies are on the field than the phase allows.
                    // Because the return is unconditional, a skipped shot still costs breath and
                    // bombs their increment that frame.
                    if (MonoSingleton<CombatManager>.Instance.GetEnemyList().Count < currPhase.m_MaxNbEnemiesOnField)
                    {
                        ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_CATAPULT_ATTACK);
                    }
                    return;
                }
            }

            if (currPhase.m_EnableFireBreath)
            {
                m_FireBreathDelay += Time.deltaTime;
                if (m_FireBreathDelay >= currPhase.m_FireBreathDelay)
                {
                    m_FireBreathDelay = 0;
                    ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE);
                    return;
                }
            }

            if (currPhase.m_EnableXBombs)
            {
                m_XBombDelay += Time.deltaTime;
                if(m_XBombDelay >= currPhase.m_XBombsDelay)
                {
                    m_XBombDelay = 0;
                    ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_X_BOMBS);
                    return;
                }
            }
        }
    }

    void OnPhaseChangeEnter()
    {
        // Cuts off any beam or breath still running when the phase changes.
        mAnimator.SetTrigger("PhaseChange");
        StopFireBeam();
        StopFireBreath();
    }

    void OnUpdatePhaseChange()
    {
        // This state always lasts 2 seconds of state time, because OnAnimEnd ignores it.
        if(mStateMachine.StateTimer >= 2f)
        {
            GoIdle();
        }
    }

    #endregion



    #region Clapper Claw

    void OnEnterClapperClaw()
    {
        
        // Picks the left or right clapper animation with equal odds.
        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            mAnimator.SetTrigger("ClapperAttackLeft");
        }
        else
        {
            mAnimator.SetTrigger("ClapperAttackRight");
        }
        // The speed multiplier applies to the whole animator until OnExitClapperClaw restores 1.
        mAnimator.speed = m_BMVData.m_ClapperAttackSpeedMult;
    }

    void OnRightClawAttack(AnimationEvent evnt)
    {
        // Acts only when this clip carries more than 0.9 of the blend weight, so events from a
        // clip that is fading during a transition do no damage.
        if(evnt.animatorClipInfo.weight > 0.9)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack_SFX", transform.position);
            m_ClawImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BMVData.m_ClawImpact, m_RightClaw.transform.position, m_RightClaw.transform.forward, 4f, "CombatSpecific");
            MeleeHit(m_RightClaw, m_ClapperDamage);
        }
    }

    void OnLeftClawAttack(AnimationEvent evnt)
    {
        if (evnt.animatorClipInfo.weight > 0.9)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack_SFX", transform.position);
            m_ClawImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BMVData.m_ClawImpact, m_LeftClaw.transform.position, m_LeftClaw.transform.forward, 4f, "CombatSpecific");
            MeleeHit(m_LeftClaw, m_ClapperDamage);
        }
    }

    void OnExitClapperClaw()
    {
        mAnimator.speed = 1f;
    }

    #endregion


    #region DaBeam

    
    void OnEnterFireBeamCharge()
    {
        // Rotation stops for the beam; OnExitFireBeam turns it back on.
        m_IsLookingPlayer = false;
        mAnimator.SetBool("FireBreathing", true);
        // Both beams charge from the same vehicle bone; the switch to firing arrives through
        // OnFireAttackChargeDone.
        m_RightFireBeam.StartCharge(m_BMVData.m_FireBeamCharge, m_VisualReference.m_VehicleBone);
        m_LeftFireBeam.StartCharge(m_BMVData.m_FireBeamCharge, m_VisualReference.m_VehicleBone);
        // The firing time for the beam is loaded from the current phase when the charge starts.
        m_FireBeamCurrentDuration = m_BMVData.m_Phases[m_CurrentPhase].m_FireBeamDuration;
        m_FireBeamHitCount = 0;
    }

    void OnEnterFireBeam()
    {
        m_FireBeamSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack03_SFX", transform.position);
    }

    void OnUpdateFireBeam()
    {
        // When the countdown expires, StopFireBeam ends the effects and clears the animator flag;
        // the state change itself is left to OnFireAttackFinished.
        m_FireBeamCurrentDuration -= Time.deltaTime;
        if(m_FireBeamCurrentDuration <= 0)
        {
            StopFireBeam();
        }
    }

    void OnExitFireBeam()
    {
        m_IsLookingPlayer = true;
    }




    void StopFireBeam()
    {
        m_RightFireBeam.StopAttack();
        m_LeftFireBeam.StopAttack();
        mAnimator.SetBool("FireBreathing", false);
    }

    public void OnFireBeamHitKnight(CharacterController aCharacController)
    {
        m_FireBeamHitCount++;
        // With the counter reset at charge, hits 1, 3 and 5 deal damage while hits 2 and 4 do
        // nothing.
        if (m_FireBeamHitCount % 2 == 1)
        {
            HitData hitData = new HitData(m_FireBeamDamage, this);
            aCharacController.ReceiveHit(hitData);
        }
    }

    #endregion


    #region Knockback

    void OnEnterOverdrive()
    {
        // Rotation stops for overdrive; OnExitOverdrive turns it back on.
        m_IsLookingPlayer = false;
        m_OverdriveSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack06_SFX", transform.position);
        BeastMasterVehicleData.BeastMasterVehiclePhase currPhase = m_BMVData.m_Phases[m_CurrentPhase];
        m_OverdriveTimer = currPhase.m_OverdriveDuration;

        // If no effect is returned, no damage modifier applies, but the overdrive timer still runs
        // to knockback.
        m_OverdriveEffect = AddStatusEffect<ReceivedDamageModifierEffect>(EPowerColor.NONE, false);
        if (m_OverdriveEffect != null)
        {
            ReceivedDamageModifierEffectData overdriveData = new ReceivedDamageModifierEffectData();

            // Damage reduction and duration come from the current phase, so the effect lasts as
            // long as the overdrive state.
            overdriveData.DamageReduction = currPhase.m_OverdriveDmgMultiplier;
            overdriveData.m_Duration = currPhase.m_OverdriveDuration;
            overdriveData.m_Caster = this;
            overdriveData.m_Color = new Color(1, 0.47f, 0);
            overdriveData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            m_OverdriveEffect.Init(overdriveData);
        }
    }

    void OnUpdateOverdrive()
    {
        // Expiry sends the boss straight into knockback.
        m_OverdriveTimer -= Time.deltaTime;
        if (m_OverdriveTimer <= 0)
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_KNOCKBACK);
        }
    }

    void OnExitOverdrive()
    {
        m_IsLookingPlayer = true;
    }

    void OnEnterKnockback()
    {
        m_KnockbackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BMVData.m_KnockbackFX, transform.position, Vector3.zero, 3f, "CombatSpecific");
        m_KnockbackSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack06_V2_SFX", transform.position);

        // Collects characters within radius 30 of the boss, excluding the boss itself.
        List<CharacterController> detectedKnightController = CombatEnemyUtil.GetCharactersInRange(transform.position,
                                                                                                  30,
                                                                                                  98304,
                                                                                                  new List<CharacterController> { this });

        Vector3 delta;
        for (int i = 0; i < detectedKnightController.Count; i++)
        {
            // The push direction runs from the boss to each character, with z shifted by 30; a
            // character at the boss's x and z is pushed along (0, dy, 30).
            delta.x = detectedKnightController[i].transform.position.x - transform.position.x;
            delta.y = detectedKnightController[i].transform.position.y - transform.position.y;
            delta.z = detectedKnightController[i].transform.position.z - transform.position.z + 30;
            detectedKnightController[i].KnockBack(delta, 60f);
            // Each character caught is knocked back with force 60 and stunned for 2 seconds.
            detectedKnightController[i].GoStun(2f);
        }
    }

    void OnUpdateKnockback()
    {
        // Knockback ends on the first frame rotation no longer changes the facing. Unity's Vector3
        // == compares approximately, and with no target the facing never changes, so the boss goes
        // idle at once.
        Vector3 originalForward = transform.forward;
        RotateTowardsTarget();
        if(originalForward == transform.forward)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }
    #endregion


    #region RainOfFire
    void OnEnterFireBreathCharge()
    {
        mAnimator.SetBool("FireBreathing", true);
        m_LeftFireBreath.StartCharge(m_BMVData.m_FireBreathCharge, m_VisualReference.m_VehicleBone);
        m_RightFireBreath.StartCharge(m_BMVData.m_FireBreathCharge, m_VisualReference.m_VehicleBone);
        // The breath duration is loaded from the current phase when the charge starts.
        m_FireBreathCurrentDuration = m_BMVData.m_Phases[m_CurrentPhase].m_FireBreathDuration;
        m_FireBreathHitCount = 0;
    }

    void OnEnterFireBreath()
    {
        // Fire breath plays the same sound as the fire beam.
        m_FireBreathSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack03_SFX", transform.position);
    }

    void OnUpdateFireBreath()
    {
        m_FireBreathCurrentDuration -= Time.deltaTime;
        // The countdown stops the effects; leaving FIRE_BREATH is left to OnFireAttackFinished.
        if(m_FireBreathCurrentDuration <= 0)
        {
            StopFireBreath();
        }
    }

    void StopFireBreath()
    {
        mAnimator.SetBool("FireBreathing", false);
        m_RightFireBreath.StopAttack();
        m_LeftFireBreath.StopAttack();
    }

    public void OnFireBreathHitKnight(CharacterController aCharacterController)
    {
        m_FireBreathHitCount++;
        // Same odd-hit rule as the beam; the counter is reset at breath charge.
        if (m_FireBreathHitCount % 2 == 1)
        {
            HitData hitData = new HitData(m_FireBreathDamage, this);
            aCharacterController.ReceiveHit(hitData);
        }
    }

    /// <summary>
    /// The current state decides which pair starts firing; in any other state the call does
    /// nothing. The beam branch reads m_Target, so a target must exist.
    /// </summary>
    public void OnFireAttackChargeDone(CharacterController aCharacterController)
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH_CHARGE))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH);
            m_LeftFireBreath.StartAttack(m_BMVData.m_FireBreathFire, m_BMVData.m_FireBreathHitFrequency, m_VisualReference.m_VehicleBone);
            m_RightFireBreath.StartAttack(m_BMVData.m_FireBreathFire, m_BMVData.m_FireBreathHitFrequency, m_VisualReference.m_VehicleBone);
        }
        else if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM_CHARGE))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM);
            m_RightFireBeam.StartAttack(m_Target.gameObject, m_BMVData.m_FireBeamBeam, m_BMVData.m_FireBeamHitFrequency, m_VisualReference.m_VehicleBone);
            m_LeftFireBeam.StartAttack(m_Target.gameObject, m_BMVData.m_FireBeamBeam, m_BMVData.m_FireBeamHitFrequency, m_VisualReference.m_VehicleBone);
        }
    }

    /// <summary>
    /// A finished beam continues to overdrive and knockback, a finished breath returns to idle, and
    /// any other state ignores the call.
    /// </summary>
    void OnFireAttackFinished()
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BEAM))
        {
            ChangeState(BEASTMASTER_VEHICLE_STATE.BVS_OVERDRIVE);
        }
        else if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_FIRE_BREATH))
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    #endregion


    #region Catapult

    void OnEnterCatapultAttack()
    {
        mAnimator.SetTrigger("Catapult");
        m_CatapultSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMasterVehicle_Attack02_SFX", transform.position);
        Transform initialPos = m_VisualReference.m_ProjectileInitialPos;
        m_CatapultProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_BMVData.m_CatapultProjectile, initialPos.position, Vector3.zero, 0, "CombatSpecific");
        // Gives the pooled projectile the enemy spawn setup of the current phase.
        m_CatapultProjectile.GetComponent<RandomEnemySpawner>().m_SpawnSetup = m_BMVData.m_Phases[m_CurrentPhase].m_CatapultSpawnSetup;
        // With m_CatapultDeltaX at 5, a left shot lands at screen centre plus (-5, 0, 0) and a
        // right shot at plus (5, 0, 0).
        if (m_NextCatapultIsLeft)
        {
            m_CatapultProjectile.GetComponent<CatapultProjectile>().Init(GetScreenCenterPos() + Vector3.left * m_BMVData.m_CatapultDeltaX, m_SummonGoblinDamage, this);
        }else
        {
            m_CatapultProjectile.GetComponent<CatapultProjectile>().Init(GetScreenCenterPos() - Vector3.left * m_BMVData.m_CatapultDeltaX, m_SummonGoblinDamage, this);
        }
        m_NextCatapultIsLeft = !m_NextCatapultIsLeft;
    }
    #endregion

    #region XBombs

    void OnEnterXBombs()
    {
        m_BombSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("Falling_SFX", transform.position);
        // Both bombs are centred on the screen, using the phase's range and the X_Bombs stat
        // damage.
        m_FireLineAttack.LaunchTwoBombsOnLine(GetScreenCenterPos(), m_BMVData.m_Phases[m_CurrentPhase].m_XBombsRange, m_XBombDamage);
        // Reuses the catapult animation; OnAnimEnd then returns the boss to idle.
        mAnimator.SetTrigger("Catapult");
    }

    #endregion 

    #region KO

    protected override void OnEnterKO()
    {
        StopFireBeam();
        StopFireBreath();
        KillAllEnemies();
        m_IsLookingPlayer = false;
        // Cleared on each KO so OnUpdateKO can start the burn once more.
        m_DeathBurnStarted = false;

        mAnimator.SetTrigger("KO");

        // The death sound name is the enemy data name with "_Death_SFX" appended.
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Death_SFX", transform.position);

        // Runs before the burn coroutine exists, so only coroutines started earlier are stopped.
        StopAllCoroutines();

        SpawnBlueprint();
    }

    protected override void OnUpdateKO()
    {
        // After 7 seconds in KO, the burn starts, and the flag keeps it from starting again.
        if (!m_DeathBurnStarted && mStateMachine.StateTimer >= 7f)
        {
            m_DeathBurnStarted = true;
            StartCoroutine(PlayDeathBurnFX());
        }
    }
     #endregion

    /// <summary>
    /// Any end of an attack animation returns to idle, except during PHASE_CHANGE, which relies on
    /// its 2-second timer.
    /// </summary>
    void OnAnimEnd()
    {
        if (mStateMachine.CompareState(BEASTMASTER_VEHICLE_STATE.BVS_PHASE_CHANGE))
        {
            return;
        }

        ChangeState(CHARACTER_STATE.IDLE);
    }
    #endregion



}
