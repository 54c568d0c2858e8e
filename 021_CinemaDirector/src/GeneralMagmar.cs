/*
 * Drives a boss whose attacks run as states of the inherited state machine: a spinning whirlwind
 * that chases the controlled knight and ends dizzy, a walk to a far arena corner followed by a fan
 * of rock blades, a walk to the arena center for a vacuum that can lead into a mighty blow, and an
 * enrage that adds move speed. InitStateMachine binds each state's enter, update and exit
 * handlers, and the update handlers move between states on StateTimer limits, distance checks or
 * angle checks. Parameterless methods such as RockRipperFloorHit, MightyBlowHit, SetIdle and
 * SetWhirlwindLoop do the hit work and state jumps that the update handlers leave out. A state's
 * effect is held in m_CurrentFX and pooled by KillCurrentFX on exit, while the enrage effect and
 * sound keep their own fields until a cutscene cancels them. Whirlwind and corner walking
 * overwrite MoveForce on the data object, and their exits and OnDestroy write back the value saved
 * at setup.
 */
using System.Collections.Generic;
using BelmeZa;
using System.Linq;
using UnityEngine;

public class GeneralMagmar : BossController
{
    /// <summary>
    /// Values start at 10, so WHIRLWINDLOOP is 11 and the sequence runs to COUNT at 21; SetState
    /// receives these alongside CHARACTER_STATE values such as IDLE.
    /// </summary>
    public enum GENERALMAGMAR_STATE
    {
        WHIRLWINDIN = 10,
        WHIRLWINDLOOP,
        DIZZY,
        DIZZYOUT,
        MIGHTYBLOW,
        ROCKRIPPERWALKTOCORNER,
        ROCKRIPPERROTATETOCENTER,
        ROCKRIPPERATTACK,
        ENRAGE,
        VACCUMWALKTOCENTER,
        VACCUM,
        COUNT
    };

    GeneralMagmarData m_Data;
    GeneralMagmarVisualReference m_VisualData;
    /// <summary>
    /// MoveForce read from the data at setup; whirlwind and corner walk overwrite the data's
    /// MoveForce, and this is the value their exits and OnDestroy put back.
    /// </summary>
    float m_InitialMoveForce;

    int m_WhirlwindDamage;
    int m_MightyBlowDamage;
    int m_MightierBlowDamage;
    int m_RockRipperDamage;
    string m_MightyBlowAttack;

    /// <summary>
    /// Four arena corners, filled once by BuildCornerList and reused by later rock ripper walks.
    /// </summary>
    List<Vector3> m_Corners = new List<Vector3>();
    CharacterController m_LastHitKnight;
    /// <summary>
    /// Seconds left before the whirlwind collider is switched back on after a knockback hit;
    /// counted down only in UpdateWhirlwindLoop.
    /// </summary>
    float m_WhirlwindNoHitTime;
    
    Vector3 m_MoveTarget;
    Vector3 m_WantedForward;
    /// <summary>
    /// Effect owned by the current state, pooled by KillCurrentFX; enrage uses m_EnrageFX instead
    /// so that state exits leave it running.
    /// </summary>
    PlayingFX m_CurrentFX;
    PlayingFX m_EnrageFX;
    GeneralMagmarVehicle_Vortex m_CurrentVortex;

    /// <summary>
    /// Vacuum loop sound, stopped in ExitVaccum if still playing.
    /// </summary>
    AudioObject m_AttackSFX;
    AudioObject m_EnrageSFX;
    const string WHIRLWIND_SFX = "GeneralMagmar_Whirlwind_SFX";
    const string MIGHTYBLOW_SFX = "GeneralMagmar_MightyBlow_SFX";
    const string MIGHTIERBLOW_SFX = "GeneralMagmar_MightierBlow_SFX";
    const string ROCKRIPPERSUMMON_SFX = "GeneralMagmar_RockRipperSummon_SFX";
    const string ROCKRIPPERATTACK_SFX = "GeneralMagmar_RockRipperAttack_SFX";
    const string VACCUM_SFX = "GeneralMagmar_Vacuum_SFX";
    const string MIGHTINESS_SFX = "GeneralMagmar_MightinessLoop_SFX";
	
    protected void OnDestroy()
    {
        // Relies on SetupEnemy having set m_Data and m_InitialMoveForce; undoes a MoveForce left
        // at whirlwind or corner speed if the object is destroyed mid-state.
        m_Data.MoveForce = m_InitialMoveForce;
    }

	protected override void InitStateMachine()
	{
        // Handlers are registered before base.InitStateMachine runs. DIZZYOUT is added with no
        // handlers, so nothing here moves the machine out of it, and ROCKRIPPERROTATETOCENTER has
        // only an Update handler.
        mStateMachine.AddState(GENERALMAGMAR_STATE.WHIRLWINDIN, StateMachineGame.TypeActionState.OnEnter, EnterWhirlwindIn);
        mStateMachine.AddState(GENERALMAGMAR_STATE.WHIRLWINDLOOP, StateMachineGame.TypeActionState.OnEnter, EnterWhirlwindLoop);
        mStateMachine.AddState(GENERALMAGMAR_STATE.WHIRLWINDLOOP, StateMachineGame.TypeActionState.Update, UpdateWhirlwindLoop);
        mStateMachine.AddState(GENERALMAGMAR_STATE.WHIRLWINDLOOP, StateMachineGame.TypeActionState.OnExit, ExitWhirlwindLoop);
        mStateMachine.AddState(GENERALMAGMAR_STATE.DIZZY, StateMachineGame.TypeActionState.OnEnter, EnterDizzy);
        mStateMachine.AddState(GENERALMAGMAR_STATE.DIZZY, StateMachineGame.TypeActionState.Update, UpdateDizzy);
        mStateMachine.AddState(GENERALMAGMAR_STATE.DIZZY, StateMachineGame.TypeActionState.OnExit, ExitDizzy);
        mStateMachine.AddState(GENERALMAGMAR_STATE.DIZZYOUT);
        mStateMachine.AddState(GENERALMAGMAR_STATE.MIGHTYBLOW, StateMachineGame.TypeActionState.OnEnter, EnterMightyBlow);
        mStateMachine.AddState(GENERALMAGMAR_STATE.MIGHTYBLOW, StateMachineGame.TypeActionState.Update, UpdateMightyBlow);
        mStateMachine.AddState(GENERALMAGMAR_STATE.MIGHTYBLOW, StateMachineGame.TypeActionState.OnExit, ExitMightyBlow);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERWALKTOCORNER, StateMachineGame.TypeActionState.OnEnter, EnterRockRipperWalkToCorner);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERWALKTOCORNER, StateMachineGame.TypeActionState.Update, UpdateRockRipperWalkToCorner);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERWALKTOCORNER, StateMachineGame.TypeActionState.OnExit, ExitRockRipperWalkToCorner);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERROTATETOCENTER, StateMachineGame.TypeActionState.Update, UpdateRockRipperRotateToCenter);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERATTACK, StateMachineGame.TypeActionState.OnEnter, EnterRockRipperAttack);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERATTACK, StateMachineGame.TypeActionState.Update, UpdateRockRipperAttack);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ROCKRIPPERATTACK, StateMachineGame.TypeActionState.OnExit, ExitRockRipperAttack);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ENRAGE, StateMachineGame.TypeActionState.OnEnter, EnterEnrage);
        mStateMachine.AddState(GENERALMAGMAR_STATE.ENRAGE, StateMachineGame.TypeActionState.OnExit, ExitEnrage);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUMWALKTOCENTER, StateMachineGame.TypeActionState.OnEnter, EnterVaccumWalkToCenter);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUMWALKTOCENTER, StateMachineGame.TypeActionState.Update, UpdateVaccumWalkToCenter);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUMWALKTOCENTER, StateMachineGame.TypeActionState.OnExit, ExitVaccumWalkToCenter);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUM, StateMachineGame.TypeActionState.OnEnter, EnterVaccum);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUM, StateMachineGame.TypeActionState.Update, UpdateVaccum);
        mStateMachine.AddState(GENERALMAGMAR_STATE.VACCUM, StateMachineGame.TypeActionState.OnExit, ExitVaccum);
        base.InitStateMachine();
    }
	
	protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // Each damage figure is looked up by name once and cached; MightyBlowHit picks between the
        // two blow values and RockRipperFloorHit hands the ripper value to each blade.
        m_WhirlwindDamage = GetEnemyStat("WhirlwindDamage");
        m_MightyBlowDamage = GetEnemyStat("MightyBlowDamage");
        m_MightierBlowDamage = GetEnemyStat("MightierBlowDamage");
        m_RockRipperDamage = GetEnemyStat("RockRipperDamage");
    }
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		m_Data = (GeneralMagmarData)GetEnemyData();
		m_VisualData = (GeneralMagmarVisualReference)VisualReference;
        // The whirlwind collider's reach follows m_WhirlwindRange (2 by default).
        m_VisualData.m_WhirlwindCol.radius = m_Data.m_WhirlwindRange;
        m_InitialMoveForce = m_Data.MoveForce;
	}

    void BuildCornerList()
    {
        // The early return keeps the list at four entries across repeated rock ripper attacks; the
        // corners stay at the positions computed from the zone center at the first call.
        if (m_Corners.Count > 0)
        {
            return;
        }

        // Trace with the center at the origin: the z = +1 row uses an x offset of 6.5, giving
        // (6.5, 6) then (-6.5, 6); the z = -1 row widens to 12, giving (12, -6) then (-12, -6).
        // xSign flips twice per row, so each row starts at +x.
        float zSign = 1;
        float xSign = 1;
        for (int z = 0; z < 2; z++)
        {
            for (int x = 0; x < 2; x ++)
            {
                Vector3 pos = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
                float xDist = 6.5f;
                if (zSign < 0)
                {
                    xDist = 12;
                }
                pos.x += xSign * xDist;
                pos.z += zSign * 6.0f;

                m_Corners.Add(pos);
                xSign *= -1;
            }

            zSign *= -1;
        }
    }

    void EnterWhirlwindIn()
    {
        m_LastHitKnight = null;
        mAnimator.SetBool("Whirlwind", true);
        // Whirlwind speed replaces MoveForce here and ExitWhirlwindLoop restores it; WHIRLWINDIN
        // itself has no exit handler.
        m_Data.MoveForce = m_Data.m_WhirlwindSpeed;
        m_CurrentFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXWhirlwindIn, m_VisualData.m_VisualParent.position,
            Vector3.zero, 2.0f, "CombatSpecific", -1f, false, false);
        m_CurrentFX.transform.parent = m_VisualData.m_VisualParent;
        m_CurrentFX.transform.localPosition = Vector3.zero;
        m_CurrentFX.transform.localRotation = Quaternion.identity;
        m_CurrentFX.transform.localScale = Vector3.one;
        // m_CurrentFX is reassigned from the intro effect to the loop effect, so only the loop
        // effect is pooled later by KillCurrentFX.
        m_CurrentFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXWhirlwind, Vector3.zero,
            Vector3.zero, 0.0f, "CombatSpecific", -1f, false, false);
        m_CurrentFX.transform.parent = m_VisualData.m_VisualParent;
        m_CurrentFX.transform.localPosition = new Vector3(0.0f, 0.6f, 0.0f);
        m_CurrentFX.transform.localRotation = Quaternion.identity;
        m_CurrentFX.transform.localScale = Vector3.one;
    }

    void EnterWhirlwindLoop()
    {
        // The collider turns on only once the spin loop starts, so the wind-up deals no damage.
        m_VisualData.m_WhirlwindCol.enabled = true;
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(WHIRLWIND_SFX);
    }

    void UpdateWhirlwindLoop()
    {
        // The visual turns toward m_Target at up to 360 degrees per second (6 degrees in a 60 fps
        // frame), while the body chases the controlled knight.
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, 
            Quaternion.LookRotation(m_Target.transform.position - transform.position), 360.0f * Time.deltaTime);

        MoveTowards(MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position, false, true);

        // After m_WhirlwindDuration (7 s by default) the boss goes dizzy; the no-hit countdown
        // below still runs in this frame.
        if (mStateMachine.StateTimer > m_Data.m_WhirlwindDuration)
        {
            mStateMachine.SetState(GENERALMAGMAR_STATE.DIZZY);
        }

        // After a hit, KnockbackHit sets this to 0.5 + 1.0 = 1.5 s by default; the collider comes
        // back only once the value drops below zero.
        if (m_WhirlwindNoHitTime > 0)
        {
            m_WhirlwindNoHitTime -= Time.deltaTime;
            if (m_WhirlwindNoHitTime < 0)
            {
                m_VisualData.m_WhirlwindCol.enabled = true;
            }
        }
    }

    void ExitWhirlwindLoop()
    {
        m_VisualData.m_WhirlwindCol.enabled = false;
        mAnimator.SetBool("Whirlwind", false);
        // Puts back the move force saved at setup, undoing the whirlwind speed set in
        // EnterWhirlwindIn.
        m_Data.MoveForce = m_InitialMoveForce;
        KillCurrentFX();
    }

    void EnterDizzy()
    {
        mAnimator.SetBool("Dizzy", true);
        // The stun effect is placed at the overhead point but not parented, so it stays where it
        // spawned until ExitDizzy pools it.
        m_CurrentFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualData.OverheadTransform.position,
                m_VisualData.OverheadTransform.position + Vector3.forward, 0.0f, "CombatGeneric", -1f, false, false);
    }

    void UpdateDizzy()
    {
        // Dizzy lasts m_WhirlwindDizzyDuration (3 s by default), then moves to DIZZYOUT.
        if (mStateMachine.StateTimer > m_Data.m_WhirlwindDizzyDuration)
        {
            mStateMachine.SetState(GENERALMAGMAR_STATE.DIZZYOUT);
        }
    }
    
    void ExitDizzy()
    {
        KillCurrentFX();
        mAnimator.SetBool("Dizzy", false);
    }

    void EnterMightyBlow()
    {
        m_CurrentFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXMightyBlowWeaponTrail, m_VisualData.m_WeaponBone.position,
            Vector3.zero, 0.0f, "CombatSpecific", -1f, false, false);
        // The trail follows the weapon bone for the swing; ExitMightyBlow pools it.
        m_CurrentFX.transform.SetParent(m_VisualData.m_WeaponBone);
        m_LastHitKnight = null;

        // Phases below 2 use the normal blow, and phase 2 and up use the mightier one. The chosen
        // name is kept so that ExitMightyBlow clears the same animator bool and MightyBlowHit
        // picks the matching range and damage.
        if (m_CurrentPhase < 2)
        {
            m_MightyBlowAttack = "MightyBlow";
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(MIGHTYBLOW_SFX);
        }
        else
        {
            m_MightyBlowAttack = "MightierBlow";
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(MIGHTIERBLOW_SFX);
        }
        mAnimator.SetBool(m_MightyBlowAttack, true);
    }

    void UpdateMightyBlow()
    {
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, 
            Quaternion.LookRotation(m_Target.transform.position - transform.position), 360.0f * Time.deltaTime);
    }

    void ExitMightyBlow()
    {
        mAnimator.SetBool(m_MightyBlowAttack, false);
        KillCurrentFX();
    }

    void EnterRockRipperWalkToCorner()
    {
        // Corner speed (400 by default) overrides MoveForce until ExitRockRipperWalkToCorner
        // restores it.
        m_Data.MoveForce = m_Data.m_RockRipperGoToCornerSpeed;
        BuildCornerList();
        // The Y rotation freeze is lifted for the walk and set again on exit.
        FreezeRotationY(false);
        mAnimator.SetBool("IsRunning", true);

        Vector3 knightPos = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
        // Move to the corner furthest away from the knight
        float maxSqrDist = 0;
        // maxSqrDist starts at 0 and the test is strict, so on equal distances the earlier corner
        // wins: with the knight on the center point, (12, -6) and (-12, -6) tie at 144 + 36 = 180
        // and index 2 is kept.
        int cornerIndex = 0;
        for (int cornerIt = 0; cornerIt < m_Corners.Count; cornerIt++)
        {
            float sqrDist = (knightPos - m_Corners[cornerIt]).sqrMagnitude;
            if (sqrDist > maxSqrDist)
            {
                maxSqrDist = sqrDist;
                cornerIndex = cornerIt;
            }
        }
        m_MoveTarget = m_Corners[cornerIndex];
    }

    void UpdateRockRipperWalkToCorner()
    {
        LookAtMoveTarget();
        MoveTowards(m_MoveTarget, false, false);
        // The walk ends within about 1.41 units (squared distance under 2) or after 10 s,
        // whichever comes first.
        if (Vector3.SqrMagnitude(transform.position - m_MoveTarget) < 2.0f || mStateMachine.StateTimer > 10.0f)
        {
            mStateMachine.SetState(GENERALMAGMAR_STATE.ROCKRIPPERROTATETOCENTER);
        }
    }

    void ExitRockRipperWalkToCorner()
    {
        m_Data.MoveForce = m_InitialMoveForce;
        FreezeRotationY(true);
        mAnimator.SetBool("IsRunning", false);
    }

    void UpdateRockRipperRotateToCenter()
    {
        // Despite the state name, the target direction is the controlled knight, recomputed each
        // frame; the turn runs at 540 degrees per second.
        m_WantedForward = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position - transform.position;
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation,
            Quaternion.LookRotation(m_WantedForward), 540.0f * Time.deltaTime);
        // Switches to the attack once the visual is within 2 degrees of that direction.
        if (Vector3.Angle(m_VisualData.m_VisualParent.forward, m_WantedForward) < 2)
        {
            mStateMachine.SetState(GENERALMAGMAR_STATE.ROCKRIPPERATTACK);
        }
    }

    void EnterRockRipperAttack()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(ROCKRIPPERSUMMON_SFX);
        mAnimator.SetBool("RockRipper", true);
    }

    void UpdateRockRipperAttack()
    {
        // finish the rotation
        if (mStateMachine.StateTimer < m_Data.m_RockRipperWaitTime)
        {
            // Keeps tracking the knight at a slower 180 degrees per second while the wait lasts.
            m_WantedForward = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position - transform.position;
            m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, 
                Quaternion.LookRotation(m_WantedForward), 180.0f * Time.deltaTime);
        }

        // The wait ends after m_RockRipperWaitTime (3 s by default) and returns to IDLE; the
        // blades themselves are spawned by RockRipperFloorHit.
        if (mStateMachine.StateTimer > m_Data.m_RockRipperWaitTime)
        {
            mStateMachine.SetState(CHARACTER_STATE.IDLE);
        }
    }

    void ExitRockRipperAttack()
    {
        mAnimator.SetBool("RockRipper", false);
    }

    void RockRipperFloorHit()
    {
        // The ground effect spawns 2.5 units in front of the visual, which is also where each
        // blade starts.
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXRockRipper, m_VisualData.m_VisualParent.position + m_VisualData.m_VisualParent.forward * 2.5f,
            m_VisualData.m_VisualParent.forward, 5f, "CombatSpecific", -1f, false, false);

        // Each pass rotates fwd by a further -45 degrees about Y, so the three blades point at
        // -45, -90 and -135 degrees from the facing.
        Vector3 fwd = Quaternion.Euler(new Vector3(0, -45.0f, 0)) * m_VisualData.m_VisualParent.forward;
        for (int i = 0; i < 3; i ++)
        {
            PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXRockRipperBlade, m_VisualData.m_VisualParent.position + m_VisualData.m_VisualParent.forward * 2.5f,
                m_VisualData.m_VisualParent.forward, 0f, "CombatSpecific", -1f, false, false);

            GeneralMagmarRockRipperBlade fxScript = fx.GetComponent<GeneralMagmarRockRipperBlade>();
            fxScript.transform.rotation = Quaternion.LookRotation(fwd);
            // Each blade gets this boss as its source, plus the ripper damage and the blade speed
            // (5) and distance (10) from the data.
            fxScript.Launch(this, m_RockRipperDamage, m_Data.m_RockRipperBladeSpeed, m_Data.m_RockRipperBladeDist);
            fwd = Quaternion.Euler(new Vector3(0, -45.0f, 0)) * fwd;
        }

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(ROCKRIPPERATTACK_SFX);

    }

    void EnterEnrage()
    {
        mAnimator.SetBool("Enrage", true);
        // The enrage effect gets its own field, so KillCurrentFX in other states does not end it;
        // only CancelAttackForCutscene pools it.
        m_EnrageFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXMightiness,
            m_VisualData.m_VisualParent.position, Vector3.zero, 0.0f, 
            "CombatSpecific", -1, false, false);
        m_EnrageFX.transform.parent = m_VisualData.m_VisualParent;
        m_EnrageFX.transform.localPosition = Vector3.zero;
        m_EnrageFX.transform.localRotation = Quaternion.identity;
        m_EnrageFX.transform.localScale = Vector3.one;
        // Adds m_MightinessMoveSpeedAdd (2 by default); ExitEnrage only resets the animator flag
        // and does not take this back.
        ChangeMoveSpeed(m_Data.m_MightinessMoveSpeedAdd, true);
        // The loop sound handle is kept so that CancelAttackForCutscene can stop it.
        m_EnrageSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(MIGHTINESS_SFX);
        MonoSingleton<GameAudioManager>.Instance.PlayVO("MagmarRandomQuote", VOType.SecondaryQueued);
    }

    void ExitEnrage()
    {
        mAnimator.SetBool("Enrage", false);
    }

    void EnterVaccumWalkToCenter()
    {
        FreezeRotationY(false);
        mAnimator.SetBool("IsRunning", true);
        // The target is the zone center, read once on entry.
        m_MoveTarget = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
    }

    void UpdateVaccumWalkToCenter()
    {
        LookAtMoveTarget();
        MoveTowards(m_MoveTarget, false, false);
        // Same arrival rule as the corner walk: squared distance under 2, or 10 s elapsed.
        if (Vector3.SqrMagnitude(transform.position - m_MoveTarget) < 2.0f || mStateMachine.StateTimer > 10.0f)
        {
            mStateMachine.SetState(GENERALMAGMAR_STATE.VACCUM);
        }
    }

    void ExitVaccumWalkToCenter()
    {
        // Velocity is zeroed so the body stops instead of drifting while the vacuum plays.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        FreezeRotationY(true);
        mAnimator.SetBool("IsRunning", false);
    }

    void EnterVaccum()
    {
        m_CurrentFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXVaccum,
            m_VisualData.m_VisualParent.position, Vector3.zero, 0.0f, "CombatSpecific", -1f, false, false);
        m_CurrentFX.transform.parent = m_VisualData.m_VisualParent;
        // The offset and 180 degree yaw place the vortex effect relative to the visual, and the
        // vortex component on it reports whether the knight is caught.
        m_CurrentFX.transform.localPosition = new Vector3(0.5f, 1.0f, 2.15f);
        m_CurrentFX.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        m_CurrentFX.transform.localScale = Vector3.one;

        m_CurrentVortex = m_CurrentFX.GetComponent<GeneralMagmarVehicle_Vortex>();
        m_CurrentVortex.Init(this, 300, 5f);

        mAnimator.SetBool("Vaccum", true);

        m_AttackSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(VACCUM_SFX);
    }

    void UpdateVaccum()
    {
        // Faces the target's floor position at m_VaccumRotSpeed (90 degrees per second by
        // default).
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation,
            Quaternion.LookRotation(m_Target.GetPosOnFloor() - m_VisualData.m_VisualParent.position), m_Data.m_VaccumRotSpeed * Time.deltaTime);


        // While the knight is caught the timeout is skipped, which leaves OnCollisionEnter to move
        // the boss to MIGHTYBLOW.
        if (m_CurrentVortex.IsKnightCaught())
        {
            return;
        }

        // With no catch, the vacuum ends after 5 s.
        if (mStateMachine.StateTimer > 5.0f)
        {
            mStateMachine.SetState(CHARACTER_STATE.IDLE);
        }
    }

    void ExitVaccum()
    {
        
        // The sound is stopped only if it is still playing; a finished sound keeps its reference
        // until the next EnterVaccum overwrites it.
        if (m_AttackSFX != null && m_AttackSFX.IsPlaying())
        {
            m_AttackSFX.Stop();
            m_AttackSFX = null;
        }
        
        KillCurrentFX();
        // Clearing the vortex makes SetIdle and OnCollisionEnter skip the catch check outside the
        // vacuum.
        m_CurrentVortex = null;
        mAnimator.SetBool("Vaccum", false);
    }

    protected virtual void LookAtMoveTarget()
    {
        // Y is zeroed so the visual turns only around the vertical axis.
        Vector3 direction = m_MoveTarget - this.transform.position;
        direction.y = 0;
        VisualTransform.forward = direction;
    }

    public override void GoKO()
    {
        base.GoKO();
    }

    protected override void OnEnemyDeath()
    {
        base.OnEnemyDeath();
    }

    /// <summary>
    /// Tears down the long-lived enrage effect and sound as well as any state effect.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        if (m_EnrageFX != null)
        {
            m_EnrageFX.AddToPool();
            m_EnrageFX = null;
        }

        KillCurrentFX();
        if (m_EnrageSFX != null && m_EnrageSFX.IsPlaying())
        {
            m_EnrageSFX.Stop();
            m_EnrageSFX = null;
        }
    }

    /// <summary>
    /// Pools the state effect and nulls the field, so a second call does nothing.
    /// </summary>
    void KillCurrentFX()
    {
        if (m_CurrentFX != null)
        {
            m_CurrentFX.AddToPool();
            m_CurrentFX = null;
        }
    }

    void SetIdle()
    {
        // With the knight caught in the vortex, the collision path drives the next state, so going
        // idle here is skipped.
        if (m_CurrentVortex != null && m_CurrentVortex.IsKnightCaught())
        {
            return;
        }

        mStateMachine.SetState(CHARACTER_STATE.IDLE);
    }

    void SetWhirlwindLoop()
    {
        mStateMachine.SetState(GENERALMAGMAR_STATE.WHIRLWINDLOOP);
    }

    void OnCollisionEnter(Collision aOther)
    {
        KnightController knightController = aOther.gameObject.GetComponent<KnightController>();
        // m_CurrentVortex is cleared on leaving VACCUM, so only a knight caught during the vacuum
        // sets off the blow.
        if (knightController != null && m_CurrentVortex != null)
        {
            if (m_CurrentVortex.IsKnightCaught())
            {
                mStateMachine.SetState(GENERALMAGMAR_STATE.MIGHTYBLOW);
            }
        }
    }

    void OnTriggerEnter(Collider aOther)
    {
        KnightController knight = aOther.GetComponent<KnightController>();
        // knight is null for colliders without a KnightController, and KnockbackHit's own checks
        // reject that.
        KnockbackHit(knight, m_WhirlwindDamage, m_Data.m_WhirlwindKnockbackForce);
    }

    void OnTriggerStay(Collider aOther)
    {
        KnightController knight = aOther.GetComponent<KnightController>();
        if (knight != null && !knight.IsInvincible)
        {
            KnockbackHit(knight, m_WhirlwindDamage, m_Data.m_WhirlwindKnockbackForce);
        }
    }
    
    void KnockbackHit(KnightController aKnight, int aDamage, float aKnockbackForce)
    {
        // Returns early for a null, invincible or last-hit knight, and for any knight during
        // VACCUM, so the vacuum state deals no knockback through this path.
        if (aKnight == null || aKnight.IsInvincible || aKnight == m_LastHitKnight || mStateMachine.CompareState(GENERALMAGMAR_STATE.VACCUM))
        {
            return;
        }

        // Any magnet effect on the knight is ended before the hit and knockback.
        MagnetEffect magnetEffect = aKnight.GetComponent<MagnetEffect>();
        if (magnetEffect != null)
        {
            magnetEffect.EndEffect();
        }

        aKnight.ReceiveHit(new HitData(aDamage, this));
        Vector3 dir = aKnight.transform.position - transform.position;
        aKnight.KnockBack(dir.normalized, aKnockbackForce);
        aKnight.GoStun(m_Data.m_KnockbackStunDuration);

        // With the defaults, 0.5 + 1.0 = 1.5 s pass with the collider off, which is 0.5 s beyond
        // the stun; UpdateWhirlwindLoop re-enables it.
        m_WhirlwindNoHitTime = m_Data.m_WhirlwindKnightInvicibleDuration + m_Data.m_KnockbackStunDuration;
        m_VisualData.m_WhirlwindCol.enabled = false;

        // The impact effect sits 2 units from the boss toward the knight and 1 unit up, pointing
        // down.
        Vector3 hitPos = transform.position + (aKnight.transform.position - transform.position).normalized * 2.0f + Vector3.up;
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXMightyBlowImpact, hitPos, m_VisualData.m_VisualParent.up * -1.0f, 3f, "CombatSpecific", -1f, false, false);
    }

    void MightyBlowHit()
    {
        KnightController knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        bool isMightyBlow = m_MightyBlowAttack == "MightyBlow";
        // For example, with range 3 a knight 4 units away gives 16 > 9 and no hit, while at 2
        // units 4 <= 9 and the blow lands.
        float range = isMightyBlow ? m_Data.m_MightyBlowRange : m_Data.m_MightierBlowRange;

        if (Vector3.SqrMagnitude(knight.transform.position - transform.position) > range * range)
        {
            return;
        }

        int damage = isMightyBlow ? m_MightyBlowDamage : m_MightierBlowDamage;
        // Both blows use m_WhirlwindKnockbackForce for the knockback.
        KnockbackHit(knight, damage, m_Data.m_WhirlwindKnockbackForce);
    }
}
