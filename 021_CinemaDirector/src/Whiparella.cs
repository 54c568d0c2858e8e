/*
 * Drives the Whiparella boss: a state machine picks attacks from per-phase cooldown timers, and
 * animation events and coroutines carry each attack through to its finish. Each frame, Update
 * counts down the cooldowns that belong to the current phase and checks HP. Any ready attack, or a
 * phase change, is written into m_PriorityState. The idle and moving states then read that field
 * and enter the chosen state. Each attack's Done handler or OnExit resets its cooldown and
 * releases its FX, and CancelAttackForCutscene tears down whatever FX is still alive.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class Whiparella : BossController
{
    /// <summary>
    /// Values start at 10. GoChase casts CHARACTER_STATE.MOVE into this enum, so m_PriorityState
    /// and ChangeState carry values from both enums.
    /// </summary>
    public enum WHIPARELLA_STATE
    {
        TAIL_SLASH          = 10,
        ORB_Of_FEAR,
        WALL_OF_FEAR,
        FEAR_STORM,
        FATIGUED,
        PHASECHANGE,
        COUNT,
    }

    #region References
    protected WhiparellaVisualReference     m_VisualReference;

    protected WhiparellaData                m_Data;

    protected int                           m_ToxicPerfumeDamage    ;
    private int                             m_TailSlashDamage       ;
    protected int                           m_OrbsOfFearDamage      ;
    protected int                           m_WallsOfFear_OrbDamage ;
    protected int                           m_WallOfFearDamage      ;
    protected int                           m_FearStormArrowDamage  ;
    protected int                           m_FearStormEnergyBallDamage;
    #endregion

    #region Stats
    private float                           m_TailSlashCooldown     ;
    private float                           m_OrbOfFearCooldown     ;
    private float                           m_WallOfFearCooldown    ;
    private float                           m_FearStormCooldown     ;
    private float                           m_FatiguedCooldown      ;
    #endregion

    #region FXs
    private PlayingFX                       m_AttackGlowFX          ;

    private PlayingFX                       m_TailSlashFX           ;
    private PlayingFX                       m_TailImpactFX          ;
    private PlayingFX                       m_ToxicPerfumeFX        ;

    /// <summary>
    /// Holds only the most recent Orbs of Fear volley, because each release replaces the whole
    /// array.
    /// </summary>
    private PlayingFX[]                     m_OrbsOfFearFX          ;
    private PlayingFX                       m_WallOfFearFX          ;
    private FearStorm                       m_FearStormFX           ;

    private PlayingFX                       m_FatigueOverHeadFX     ;
    private PlayingFX                       m_DeathFX               ;
    #endregion

    /// <summary>
    /// Handle kept so OnExitFearStorm can stop the storm sequence when the state is left.
    /// </summary>
    protected Coroutine                     m_FearStormCoroutine    ;

    #region Animation Trigger Events
    private const string                    TAIL_SLASH              = "IsTailSlash"         ;
    private const string                    ORB_OF_FEAR             = "IsOrbOfFear"         ;
    private const string                    WALL_OF_FEAR            = "IsWallsOfFear"       ;
    private const string                    FEAR_STORM              = "IsFearStorm"         ;
    private const string                    DARK_ARROW              = "IsDarkArrow"         ;
    private const string                    DARK_WAVE               = "IsDarkWave"          ;
    private const string                    FATIGUED                = "IsFatigued"          ;
    private const string                    FATIGUED_OVER           = "IsFatiguedOver"      ;
    private const string                    CHANGE_PHASE            = "IsChangingPhase"     ;
    #endregion

    #region Audio Trigger Events
    private const string                    WALKING_SFX             = "Whiparella_Walking_SFX"          ;
    private const string                    PHASE_CHANGE_SFX        = "Whiparella_PhaseChange_SFX"      ;
    private const string                    TAIL_SLASH_SFX          = "Whiparella_TailSlash_SFX"        ;
    private const string                    ORB_OF_FEAR_CAST_SFX    = "Whiparella_OrbOfFear_Cast_SFX"   ;
    private const string                    FEAR_STORM_ARROW_CAST_SFX= "Whiparella_FearStorm_Arrow_Cast_SFX" ;
    private const string                    FEAR_STORM_WAVE_CAST_SFX= "Whiparella_FearStorm_Wave_Cast_SFX"  ;
    private const string                    FEAR_STORM_CHARGE_SFX   = "Whiparella_FearStorm_Charge_SFX" ;
    private const string                    WHIPARELLA_HIT_SFX      = "Whiparella_Hit_SFX"              ;
    private const string                    TOXIC_PERFUME_SFX       = "Whiparella_Toxic_Perfume_SFX"    ;
    #endregion

    /// <summary>
    /// The state the boss should enter next. GoChase resets it to MOVE every frame, and it keeps an
    /// attack or PHASECHANGE only when a check sets it during that frame's Update.
    /// </summary>
    protected WHIPARELLA_STATE              m_PriorityState                                     ;
    
    protected bool                          m_ShowDeathFX           = true                      ;
    #region Init          
    /// <summary>
    /// Fatigue is the only state here with a per-frame Update handler. Its countdown is what ends
    /// it, while the attack states end through animation events or the storm coroutine.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState( WHIPARELLA_STATE.TAIL_SLASH   , StateMachineGame.TypeActionState.OnEnter  , OnEnterTailSlash );

        mStateMachine.AddState( WHIPARELLA_STATE.ORB_Of_FEAR  , StateMachineGame.TypeActionState.OnEnter  , OnEnterOrbOfFear  );
        mStateMachine.AddState( WHIPARELLA_STATE.ORB_Of_FEAR  , StateMachineGame.TypeActionState.OnEnter  , UpdateOrbOfFear   );

        mStateMachine.AddState( WHIPARELLA_STATE.WALL_OF_FEAR , StateMachineGame.TypeActionState.OnEnter  , OnEnterWallOfFear );
        mStateMachine.AddState( WHIPARELLA_STATE.WALL_OF_FEAR , StateMachineGame.TypeActionState.OnEnter  , UpdateWallOfFear  );

        mStateMachine.AddState( WHIPARELLA_STATE.FEAR_STORM   , StateMachineGame.TypeActionState.OnEnter  , OnEnterFearStorm  );
        mStateMachine.AddState( WHIPARELLA_STATE.FEAR_STORM   , StateMachineGame.TypeActionState.OnEnter  , UpdateFearStorm   );
        mStateMachine.AddState( WHIPARELLA_STATE.FEAR_STORM   , StateMachineGame.TypeActionState.OnExit   , OnExitFearStorm   );

        mStateMachine.AddState( WHIPARELLA_STATE.FATIGUED     , StateMachineGame.TypeActionState.OnEnter  , OnEnterFatigued  );
        mStateMachine.AddState( WHIPARELLA_STATE.FATIGUED     , StateMachineGame.TypeActionState.Update   , UpdateFatigued   );
        mStateMachine.AddState( WHIPARELLA_STATE.FATIGUED     , StateMachineGame.TypeActionState.OnExit   , OnExitFatigued   );

        mStateMachine.AddState( WHIPARELLA_STATE.PHASECHANGE  , StateMachineGame.TypeActionState.OnEnter  , OnEnterPhaseChange  );
        mStateMachine.AddState( WHIPARELLA_STATE.PHASECHANGE  , StateMachineGame.TypeActionState.OnEnter  , UpdatePhaseChange   );

        // The boss goes idle once the base machine is set up, unless it is crowd controlled at
        // that point.
        base.InitStateMachine();
        if ( !IsCrowdControlled() )
            GoIdle();
    }

    protected void GoChase()  { m_PriorityState = (WHIPARELLA_STATE)CHARACTER_STATE.MOVE;   }
    #endregion

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy( aEnemyToSpawn, aVortexSpawning );
        FetchComponents();
        StartCoroutine( CreateToxicPerfume() );
        // Fills every timer, so no attack is ready the moment the boss spawns.
        ResetAllCooldowns();
        SwitchPhase();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        SetStats();
    }

    #region Setup
    protected virtual void FetchComponents()
    {
        m_VisualReference = GetComponent<WhiparellaVisualReference>();
        m_Data = GetEnemyData() as WhiparellaData;
    }

    protected virtual void SetStats()
    {
        m_ToxicPerfumeDamage            = GetEnemyStat("Toxic_Perfume");
        m_TailSlashDamage               = GetEnemyStat("Tail_Slash");
        m_OrbsOfFearDamage              = GetEnemyStat("Orbs_Of_Fear");
        m_WallsOfFear_OrbDamage         = GetEnemyStat("Walls_Of_Fear_Orb");
        m_WallOfFearDamage              = GetEnemyStat("Wall_Of_Fear_Damage");
        m_FearStormArrowDamage          = GetEnemyStat("Fear_Storm_Arrow");
        m_FearStormEnergyBallDamage     = GetEnemyStat("Fear_Storm_Energy_Ball");
    }
    #endregion
    
    protected override void CancelAttackForCutscene()
    {
        StopAllCoroutines();
        
        if ( m_AttackGlowFX != null )
        {
            m_AttackGlowFX.AddToPool();
            m_AttackGlowFX = null;
        }

        if ( m_TailSlashFX != null )
        {
            m_TailSlashFX.AddToPool();
            m_TailSlashFX = null;
        }
        
        if ( m_TailImpactFX != null )
        {
            m_TailImpactFX.AddToPool();
            m_TailImpactFX = null;
        }
        
        if ( m_WallOfFearFX != null )
        {
            m_WallOfFearFX.GetComponent<WallOfFear>().Kill();
            m_WallOfFearFX = null;
        }
        
        if ( m_OrbsOfFearFX != null )
        {
            for ( int i = 0; i < m_OrbsOfFearFX.Length; i++ )
                if ( m_OrbsOfFearFX[i] != null )
                {
                    m_OrbsOfFearFX[i].GetComponent<OrbOfFear>().Kill();
                    m_OrbsOfFearFX[i] = null;
                }
            m_OrbsOfFearFX = null;
        }
        
        if ( m_ToxicPerfumeFX != null )
        {
            m_ToxicPerfumeFX.AddToPool();
            m_ToxicPerfumeFX = null;
        }
        
        if ( m_FearStormFX != null )
        {
            m_FearStormFX.Kill();
            m_FearStormFX = null;
        }
        if ( m_FatigueOverHeadFX != null )
        {
            m_FatigueOverHeadFX.AddToPool();
            m_FatigueOverHeadFX = null;
        }
        if ( m_DeathFX != null )
        {
            m_DeathFX.AddToPool();
            m_DeathFX = null;
        }
        
    }
    #region Generic States
    protected override void OnEnterIdle()
    {
        GoChase();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (m_Target != null && !(m_Target as KnightController).IsDead())
            ChangeState( m_PriorityState );
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        if ( m_PriorityState != (WHIPARELLA_STATE)CHARACTER_STATE.MOVE )
        {
            ChangeState( m_PriorityState );
        }
        else if ( m_Target != null && m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith(m_Target.gameObject) )
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    /// <summary>
    /// Empty override, so the base hurt reaction never runs for this boss.
    /// </summary>
    public override void GetHurt()
    {
    } 
    
    protected override void OnEnterKO()
    {
        if (m_ShowDeathFX)
        {
            m_DeathFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_DeathFX , transform.position , Quaternion.identity.eulerAngles , m_Data.m_DeathFXDuration, "CombatSpecific" );
        }
        
        // Speed is reset to 1 so the KO animation plays at normal speed whatever speed the
        // animator had before.
        mAnimator.speed = 1f;
        mAnimator.SetTrigger("KO");

        // A boss created by a power plays a 2D finish sound. Otherwise the death sound name is
        // built from the data's Name plus "_Death_SFX".
        if ( m_isCreatedByPower )
            MonoSingleton<GameAudioManager>.Instance.Play2DSound("PowerTime_Finish_SFX", 1);
        else
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name+"_Death_SFX", transform.position);
        
        SpawnBlueprint();

    }

    protected virtual void DelayedDissolveBurn()
    {
        // Runs PlayDeathBurnFX with false as a coroutine, so the burn plays over several frames.
        StartCoroutine( PlayDeathBurnFX( false ) );
    }

    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);
    }


    #endregion

    #region Tail Slash
    protected void ResetTailSlashCooldown()
    {
        m_TailSlashCooldown = m_Data.m_TailSlashCooldownTime;
    }

    protected void TailSlashConditions()
    {
        if (m_TailSlashCooldown > 0)
            m_TailSlashCooldown -= Time.deltaTime;
        else if ( m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith(m_Target.gameObject) && m_VisualReference.m_TailSlashCollisionSampler.IsCollidingWith(m_Target.gameObject))
            m_PriorityState = WHIPARELLA_STATE.TAIL_SLASH;
    }

    protected void OnEnterTailSlash()
    {
        SetUnStaggerable();
        m_TailSlashFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_TailSlash , m_VisualReference.m_TailJoint.position , Quaternion.identity.eulerAngles, 0f, "CombatSpecific" );
        StartCoroutine( TailSlashSound() );
        m_TailSlashFX.transform.SetParent( m_VisualReference.m_TailJoint );
        mAnimator.SetTrigger(TAIL_SLASH);
    }

    protected IEnumerator TailSlashSound()
    {
        yield return new WaitForSeconds( m_Data.m_TailSlashSoundDelay );
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(TAIL_SLASH_SFX, this.transform.position); 
    }

    protected virtual void OnTailSlashHit()
    {
        // Animation event triggered function
        if ( m_VisualReference.m_TailSlashCollisionSampler.IsCollidingWith(m_Target.gameObject) )
        {
            m_Target.ReceiveHit( new HitData(m_TailSlashDamage, this) );
            m_TailImpactFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_TailSlashImpact , m_Target.transform.position + Vector3.up , Quaternion.identity.eulerAngles , m_Data.m_TailSlashImpactFXDuration, "CombatSpecific" );
        }
    }

    protected virtual void OnTailSlashDone()
    {
        SetStaggerable();
        if ( m_TailSlashFX != null )
        {
            m_TailSlashFX.AddToPool();
            m_TailSlashFX = null;
        }
        // Animation event triggered function
        ResetTailSlashCooldown();
        GoIdle();
    }
    #endregion

    #region Toxic Perfume
    protected IEnumerator CreateToxicPerfume()
    {
        yield return new WaitForSeconds( m_Data.m_ToxicPerfumeStartDelay );
        m_ToxicPerfumeFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_ToxicPerfume , transform.position , Quaternion.identity.eulerAngles, 0f, "CombatSpecific" );
        // Parented to m_ToxicPerfumePosition so the trail moves with the boss.
        m_ToxicPerfumeFX.transform.SetParent( m_VisualReference.m_ToxicPerfumePosition );
        m_ToxicPerfumeFX.gameObject.GetComponent<DamageTrail>().Init( m_Data.m_ToxicPerfumeHitFrequency , -1 , m_ToxicPerfumeDamage , 1 , "Whiparella_Toxic_Perfume_Hit_SFX" , gameObject );
    }

    #endregion

    #region Orbs Of Fear
    protected void ResetOrbOfFearCooldown()
    {
        m_OrbOfFearCooldown = m_Data.m_OrbOfFearCooldownTime;
    }

    protected void OrbOfFearConditions()
    {
        if (m_OrbOfFearCooldown > 0)
            m_OrbOfFearCooldown -= Time.deltaTime;
        else
            m_PriorityState = WHIPARELLA_STATE.ORB_Of_FEAR;
    }

    protected void OnEnterOrbOfFear()
    {
        SetUnStaggerable();
        LookAtTarget();
        mAnimator.SetTrigger(ORB_OF_FEAR);
        ApplyAttackGlow();
    }

    protected void UpdateOrbOfFear()
    {
        LookAtTarget();
    }

    protected virtual void OnOrbOfFearDone()
    {
        SetStaggerable();
        ResetOrbOfFearCooldown();
        GoIdle();
    }
    
    protected virtual void OnReleaseOrbsOfFear()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(ORB_OF_FEAR_CAST_SFX, this.transform);

        m_OrbsOfFearFX = new PlayingFX[m_Data.m_OrbsOfFearCount];
        if ( !IsDead() )
        {       
            for ( int i = 0; i < m_OrbsOfFearFX.Length; i++ )
            {
                m_OrbsOfFearFX[i] = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_OrbOfFear , m_VisualReference.OverheadTransform.position , Quaternion.identity.eulerAngles, 0f, "CombatSpecific" );
                // Each orb gets the current target, the shared orb data and its own HitData with
                // the orb damage.
                m_OrbsOfFearFX[i].gameObject.GetComponent<OrbOfFear>().Init( m_Target , m_Data.m_OrbOfFearData , new HitData(m_OrbsOfFearDamage, this) );
            }
        }
    }
    #endregion

    #region Walls Of Fear
    protected void ResetWallOfFearCooldown()
    {
        m_WallOfFearCooldown = m_Data.m_WallOfFearCooldownTime;
    }

    protected void WallOfFearConditions()
    {
        if (m_WallOfFearCooldown > 0)
            m_WallOfFearCooldown -= Time.deltaTime;
        else
            m_PriorityState = WHIPARELLA_STATE.WALL_OF_FEAR;
    }

    protected void OnEnterWallOfFear()
    {
        SetUnStaggerable();
        LookAtTarget();
        mAnimator.SetTrigger(WALL_OF_FEAR);
        ApplyAttackGlow();
    }

    protected void UpdateWallOfFear()
    {
        LookAtTarget();
    }

    protected virtual void OnWallOfFearDone()
    {
        SetStaggerable();
        ResetWallOfFearCooldown();
        GoIdle();
    }

    protected virtual void OnChargeWallOfFear()
    {
        if ( !IsDead() )
        {
            m_WallOfFearFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_WallOfFear , m_VisualReference.OverheadTransform.position , Quaternion.identity.eulerAngles, 0f, "CombatSpecific" );
            m_WallOfFearFX.gameObject.GetComponent<WallOfFear>().Init( m_Target , m_Data.m_WallOfFearData , new HitData(m_WallsOfFear_OrbDamage, this) , new HitData(m_WallOfFearDamage, this) );
        }
    }

    protected virtual void OnReleaseWallOfFear()
    {
        if ( m_WallOfFearFX != null )
            m_WallOfFearFX.gameObject.GetComponent<WallOfFear>().DropBolt();
    }


    #endregion

    #region Fear Storm
    protected void ResetFearStormCooldown()
    {
        m_FearStormCooldown = m_Data.m_FearStormData.m_FearStormCooldownTime;
    }

    protected void FearStormConditions()
    {
        if (m_FearStormCooldown > 0)
            m_FearStormCooldown -= Time.deltaTime;
        else
            m_PriorityState = WHIPARELLA_STATE.FEAR_STORM;
    }

    protected void OnEnterFearStorm()
    {
        SetUnStaggerable();
        LookAtTarget();
        mAnimator.SetTrigger(FEAR_STORM);
        ApplyAttackGlow();
        // The storm FX is spawned, and its FearStorm component initialised with arrow and energy
        // ball damage, before the coroutine starts, because the casts forward their shots to
        // m_FearStormFX.
        PlayingFX tFearStormFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_FearStorm , m_VisualReference.OverheadTransform.position , Quaternion.identity.eulerAngles, 0f, "CombatSpecific" );
        m_FearStormFX = tFearStormFX.gameObject.GetComponent<FearStorm>();
        m_FearStormFX.Init( m_Target , m_Data.m_FearStormData , new HitData(m_FearStormArrowDamage, this) , new HitData(m_FearStormEnergyBallDamage, this) );
        StartFearStorm();
    }

    protected virtual void StartFearStorm()
    {
        m_FearStormCoroutine = StartCoroutine( FearStorm() );
    }

    protected void UpdateFearStorm()
    {
        LookAtTarget();
    }

    protected void OnExitFearStorm()
    {
        if ( m_FearStormCoroutine != null )
        {
            StopCoroutine( m_FearStormCoroutine );
            m_FearStormCoroutine = null;
        }
        ResetFearStormCooldown();
        if ( m_FearStormFX != null )
        {    
            m_FearStormFX.Kill();
            m_FearStormFX = null;
        }
        SetStaggerable();
    }

    
    protected IEnumerator FearStorm( bool aIsSpiral = false )
    {  
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FEAR_STORM_CHARGE_SFX, this.transform.position); 
        yield return new WaitForSeconds( m_Data.m_FearStormData.m_AnticipationDelay );
        int tPasses = 0;
        while ( tPasses < m_Data.m_FearStormData.m_FearStormWaveCount ) 
        {
            yield return new WaitForSeconds( m_Data.m_FearStormData.m_DelayBetweenAttacks );
            CastDarkArrow();
            yield return new WaitForSeconds( m_Data.m_FearStormData.m_DelayBetweenAttacks );
            CastDarkEnergyWave( aIsSpiral );
            yield return new WaitForSeconds( m_Data.m_FearStormData.m_DelayBetweenAttacks );
            // The second wave of each pass is inverted.
            CastDarkEnergyWave( aIsSpiral , true );
            tPasses++;
        }
        // Fatigue is entered from inside this coroutine. The state change runs OnExitFearStorm,
        // which stops this same coroutine.
        GoFatigued();
    }

    protected void CastDarkArrow()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FEAR_STORM_ARROW_CAST_SFX, this.transform.position); 
        mAnimator.SetTrigger(DARK_ARROW);
        if ( m_FearStormFX != null )
            m_FearStormFX.ShootArrow();
    }

    protected void CastDarkEnergyWave( bool aIsSpiral = false , bool aIsInverted = false)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FEAR_STORM_WAVE_CAST_SFX, this.transform.position); 
        mAnimator.SetTrigger(DARK_WAVE);
        if ( m_FearStormFX != null )
            m_FearStormFX.ShootOrbs( aIsSpiral , aIsInverted );
    }
    #endregion

    #region Fatigued
    protected void GoFatigued()
    {
        ChangeState( WHIPARELLA_STATE.FATIGUED );
    }

    protected void ResetFatiguedCooldown()
    {
        m_FatiguedCooldown = m_Data.m_FearStormData.m_FatiguedCooldownTime;
    }

    protected void OnEnterFatigued()
    {
        mAnimator.SetTrigger(FATIGUED);
        SetUnStaggerable();
        // Uses the generic stunned FX from the "CombatGeneric" group, parented overhead so it
        // moves with the boss.
        m_FatigueOverHeadFX = MonoSingleton<FXManager>.Instance.PlayFX( EFX.STUNNED_FX , m_VisualReference.OverheadTransform.position , Quaternion.identity.eulerAngles , 0f , "CombatGeneric" );
        m_FatigueOverHeadFX.transform.SetParent( m_VisualReference.OverheadTransform );

    }

    protected void UpdateFatigued()
    {
        if (m_FatiguedCooldown > 0)
            m_FatiguedCooldown -= Time.deltaTime;
        else 
            GoIdle();
    }

    protected void OnExitFatigued()
    {
        if ( m_FatigueOverHeadFX != null )
        {
            m_FatigueOverHeadFX.AddToPool();
            m_FatigueOverHeadFX = null;
        }
        ResetFatiguedCooldown();
        mAnimator.SetTrigger(FATIGUED_OVER);
        SetStaggerable();
    }
    #endregion

    #region Phase
    protected void CheckPhase()
    {
        if ( MaxHP != 0 )
        {
            float tHpPrecentage = mHP / (float)MaxHP;
            // This runs after UpdateStateCooldowns in Update, so a phase change overwrites any
            // attack queued in the same frame.
            if ( tHpPrecentage < m_Data.m_MinimumPhaseHpPercentage[ m_CurrentPhase ] )
                m_PriorityState = WHIPARELLA_STATE.PHASECHANGE;
        }
    }

    protected void OnEnterPhaseChange()
    {
        MonoSingleton<GameAudioManager>.Instance.PlayVO("WhiparellaRandomQuote", VOType.SecondaryQueued);
        MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(PHASE_CHANGE_SFX, this.transform.position); 
        LookAtTarget();
        SetUnStaggerable();
        mAnimator.SetTrigger(CHANGE_PHASE);
        ApplyAttackGlow();
        // The phase is incremented before SwitchPhase, so SwitchPhase sees the new phase. A new HP
        // threshold also applies from this point.
        ++m_CurrentPhase;
        SwitchPhase();
    }

    protected void UpdatePhaseChange()
    {
        LookAtTarget();
    }

    protected virtual void OnPhaseChangeDone()
    {
        SetStaggerable();
        GoIdle();
    }

    #endregion
    #region FXs

    protected void ApplyAttackGlow()
    {
        m_AttackGlowFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_AttackGlow , transform.position , Quaternion.identity.eulerAngles , m_Data.m_AttackGlowFXDuration, "CombatSpecific" );
        m_AttackGlowFX.transform.SetParent( transform );
    }
    #endregion
    #region Updaters
    protected virtual void ResetAllCooldowns()
    {
        ResetTailSlashCooldown();
        ResetOrbOfFearCooldown();
        ResetWallOfFearCooldown();
        ResetFearStormCooldown();
        ResetFatiguedCooldown();
    }

    protected override void Update()
    {
        base.Update();
        UpdateStateCooldowns();
        CheckPhase();
    }

    protected virtual void UpdateStateCooldowns()
    {
        // This assumes a set m_Target is a KnightController; with no target the checks are skipped.
        if ( m_Target != null && !(m_Target as KnightController).IsDead() )
        {
            // Clearing the priority every frame means a stale attack choice never lingers. It
            // holds only if a condition sets it again in this frame.
            GoChase();
            // Within a phase, later checks overwrite earlier ones. So in phase 0 a ready Orb of
            // Fear wins over Tail Slash. Timers that are not checked in the current phase stay
            // frozen.
            switch ( m_CurrentPhase )
            {
                case 0:
                    TailSlashConditions();
                    OrbOfFearConditions();
                    break;
                case 1:
                    TailSlashConditions();
                    WallOfFearConditions();
                    break;
                    case 2:
                    WallOfFearConditions();
                    OrbOfFearConditions();
                    FearStormConditions();
                    break;
                // In phases past 2 no attack is queued, so the priority stays on chase.
                default:
                    break;
            }
        }
    }
    #endregion
    #region Clean Up
    protected  void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion
}
