/*
 * Runs a boss enemy as a state machine with five attacks: a spin, a thrown weapon, a fire-ball
 * rain, a venom-ball rain and an airborne beetle-bomb leap, plus a patrol mode used when no attack
 * is ready. SetupEnemy loads the data asset, sorts the per-attack entries so they can be indexed
 * by attack type, seeds the cooldowns and builds the hit and power data. Update counts the
 * cooldowns down and picks a new attack whenever m_NextAttack is None, which OnEnterIdle resets.
 * The move state closes in until the knight is within that attack's range and then enters its
 * state. Incoming hits advance the phase, which limits the attacks on offer, and
 * CancelAttackForCutscene tears down pooled FX, coroutines, sounds and the airborne physics setup.
 */
using BelmeZa;
using BelmeZa.Extension.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class LavariaUltimate : BossController
{
    /// <summary>
    /// States added on top of the base state machine's own states. Numbering starts at 10, and
    /// elsewhere CurrentState is compared against these values cast to int.
    /// </summary>
    public enum LAVARIA_ULTIMATE_STATE
    {

        SPIN_ATTACK = 10,
        TOSS_ATTACK_IN,
        TOSS_ATTACK_LOOP,
        TOSS_ATTACK_EXIT,
        INCINERATE,
        VENOM_BITE,
        BEETLE_BOMB_IN,
        BEETLE_BOMB_LOOP,
        BEETLE_BOMB_OUT,
        BEETLE_BOMB_STUN,
        RUN_TOWARD_KNIGHT,
        GO_TO_RANDOM_POS,
        PATROL,
        IDLE_PATROL,

        /// <summary>
        /// Used only as the default target state in OnUpdateMoving's switch when m_NextAttack
        /// matches no case.
        /// </summary>
        COUNT,

    }

    protected LavariaUltimateVisualReference m_VisualReference = null;

    private LavariaUltimateData m_Data = null;

    private LavariaUltimateAttack m_NextAttack;

    /// <summary>
    /// One countdown per attack, indexed by (int)LavariaUltimateAttack, so it relies on the sorted
    /// m_AttackUltimate having the same order. Update subtracts deltaTime every unpaused frame, and
    /// ChooseNextAttack treats a slot as ready once it is at or below zero.
    /// </summary>
    private float[] m_Cooldown = new float[5];

    /// <summary>
    /// ResetCooldown gives the attack whose type value is 0, and the toss attack, this start delay
    /// instead of their configured cooldown. Both become available 3 seconds into the fight.
    /// </summary>
    const float INITIAL_COOLDOWN = 3f;

    #region SpinAttack

    private PlayingFX m_SpinAuraFX;

    private HitData m_SpinAttackHitData = null;

    /// <summary>
    /// Like the other data properties here, this forwards to m_Data, so it can only be read after
    /// SetupEnemy has assigned m_Data.
    /// </summary>
    private SpinAttackData m_SpinAttackData
    {
        get { return m_Data.m_SpinAttackData; }
        set { m_Data.m_SpinAttackData = value; }
    }

    /// <summary>
    /// The thrown weapon's component. SetWeaponCollision sets it when the throw starts, and
    /// StopTossAttackFX unsubscribes it, pools it and clears it.
    /// </summary>
    private LavariaUltimateWeapon m_Weapon;

    /// <summary>
    /// FXs
    /// </summary>
    private PlayingFX m_TossAuraFX;

    /// <summary>
    /// Pooled FX instance that carries the thrown weapon. Its LavariaUltimateWeapon component is
    /// stored in m_Weapon.
    /// </summary>
    private PlayingFX m_WeaponFX;

    /// <summary>
    /// Events
    /// </summary>

    private HitData m_TossAttackHitData = null;

    /// <summary>
    /// Animations
    /// </summary>
    private const int WEAPON_RENDERER_INDEX = 2;

    #endregion

    #region TossAttack

    /// <summary>
    /// Fx
    /// </summary>
    private PlayingFX m_LeftSideWeaponFX;

    /// <summary>
    /// Together with the left trail, this is created by AddWeaponTrail. The trails are reparented
    /// from the hand sockets to the thrown weapon's sides and back again.
    /// </summary>
    private PlayingFX m_RightSideWeaponFX;

    /// <summary>
    /// Fire balls spawned by SpawnBalls. StopIncinerateFX returns them all to the pool and empties
    /// the list.
    /// </summary>
    private List<PlayingFX> m_FireBalls = new List<PlayingFX>();

    private HitData m_IncinerateHitData = null;

    private IncinerateData m_IncineratePowerData = null;

    /// <summary>
    /// Selects the fire or venom variant in the shared rain methods (ChargePower, SetVortex,
    /// SetStun, SetLaunchBalls). Update sets it whenever it picks a new attack.
    /// </summary>
    private bool m_IsFireAttack;

    private IncinerateAttackData m_IncinerateAttackData
    {
        get { return m_Data.m_IncinerateAttackData; }
        set { m_Data.m_IncinerateAttackData = value; }
    }

    #endregion

    #region VenomBite

    /// <summary>
    /// Venom balls spawned by SpawnBalls. StopVenomBiteFX disables their trajectory prediction,
    /// kills them and clears the list.
    /// </summary>
    private List<VenomBall> m_VenomBalls = new List<VenomBall>();

    private HitData m_VenomBiteBlobHitData = null;

    private HitData m_VenomBitePuddleHitData = null;

    private VenomBitePowerData m_VenomBitePowerData = null;

    private VenomBiteAttackData m_VenomBiteAttackData
    {
        get { return m_Data.m_VenomBiteAttackData; }
        set { m_Data.m_VenomBiteAttackData = value; }
    }

    #endregion

    #region CommonRainAttack

    /// <summary>
    /// Set by SetVortex so the boss stops turning while the vortex plays. It is cleared when
    /// leaving Incinerate or VenomBite and by CancelAttackForCutscene.
    /// </summary>
    private bool m_RotationBlocked;

    /// <summary>
    /// FXs
    /// </summary>
    private List<PlayingFX> m_CommonRainAttackVortex = new List<PlayingFX>();
    /// <summary>
    /// StopCommonRainFX pools every entry and clears this list.
    /// </summary>
    private List<PlayingFX> m_CommonRainAttackAura = new List<PlayingFX>();
    /// <summary>
    /// Charge FX added by ChargePower. They are pooled and cleared in StopCommonRainFX.
    /// </summary>
    private List<PlayingFX> m_CommonRainAttackCharge = new List<PlayingFX>();

    #endregion

    #region Beetle

    /// <summary>
    /// Beetle bomb FX spawned by SpawnBeetleBomb. StopBeetleBombFx unsubscribes and pools each one.
    /// </summary>
    private List<PlayingFX> m_BeetleBombs = new List<PlayingFX>();

    /// <summary>
    /// Offsets from the boss, one per beetle, evenly spaced on a circle and raised to the beetle
    /// height. SetAttackData builds them and SpawnBeetleBomb reads them.
    /// </summary>
    private List<Vector3> m_BeetleBombsStartPosition = new List<Vector3>();

    private BeetleBombData m_BeetleBombPowerData = null;

    private HitData m_LavariaFallingHitData = null;

    /// <summary>
    /// While false, BEETLE_BOMB_IN only turns toward the target. SetElevation sets it, after which
    /// the boss rises each frame.
    /// </summary>
    private bool m_ElevationActive = false;

    /// <summary>
    /// Becomes true once every spawned beetle has reported done. Only then does the loop state
    /// start chasing the knight and counting m_TrackingTimer.
    /// </summary>
    private bool m_TrackingActive = false;

    private float m_TrackingTimer = 0f;

    /// <summary>
    /// Number of beetles still outstanding. OnExitBeetleBombIn sets it to the configured quantity,
    /// and BeetleDone decrements it and starts tracking at zero.
    /// </summary>
    private int m_NumberOfBeetleBombsLeft;
    /// <summary>
    /// Chain counter for back-to-back beetle bombs. -1 means no chain. Landing on a knight
    /// increments it, and hitting the ground resets it to -1. While it is not -1 and is below
    /// m_BeetleAttackLeap, Update forces BeetleBomb as the next attack. Example with a leap of 2:
    /// from -1, a knight hit makes it 0 (forced again), the next hit makes it 1 (forced), and a
    /// third makes it 2, which hands the choice back to ChooseNextAttack.
    /// </summary>
    private float m_BeetleBombLeap = -1f;

    private BeetleBombAttackData m_BeetleBombAttackData
    {
        get { return m_Data.m_BeetleBombAttackData; }
        set { m_Data.m_BeetleBombAttackData = value; }
    }

    private PlayingFX m_StunnedFX;

    private int m_LavariaFallingDamage; 
    /// <summary>
    /// Multiplier that grows the target marker only on X and Z, so its height scale is never
    /// changed.
    /// </summary>
    private Vector3 SCALE_VECTOR = new Vector3(1, 0, 1);

    /// <summary>
    /// Marker under the airborne boss. It is hidden until the beetles are done and is pooled by
    /// StopTargetFX with its scale reset.
    /// </summary>
    private PlayingFX m_TargetFX;

    /// <summary>
    /// Fetched with GetComponent in SetupEnemy. Its radius sets the spin hit range, the arena
    /// clamping margin, the marker height and the run-toward-knight threshold.
    /// </summary>
    public CapsuleCollider m_LavariaCollider;

    #endregion

    #region HealthThreshold

    private PlayingFX m_ShieldOfAbsorbtion;

    /// <summary>
    /// Component of the shield FX. StopShieldFX calls Kill on it before pooling the FX.
    /// </summary>
    private ShieldOfAbsorbtionFX m_ShieldScript;

    #endregion

    #region PatrolMode
    private PatrolModeData m_PatrolModeData
    {
        get { return m_Data.m_PatrolModeData; }
        set { m_Data.m_PatrolModeData = value; }
    }

    /// <summary>
    /// Damage values read from enemy stats in InitEnemyStats. SetAttackData copies them into
    /// HitData and power data, so the stats must be loaded before it runs.
    /// </summary>
    int m_SpinAttackDamage;
    int m_TossAttackDamage;
    int m_IncinerateDamage;
    int m_VenomBiteBlobDamage;
    int m_VenomBitePuddleDamage;
    int m_BeetleExplosionDamage;

    /// <summary>
    /// Destination picked in OnEnterRandomPos. While m_UseRandomPos is true, UpdateMove walks
    /// toward it and RotateTowardTarget snaps to face it instead of the knight.
    /// </summary>
    private Vector3 m_RandomPosition;

    /// <summary>
    /// Seconds spent in IDLE_PATROL. It is reset on entry and compared against m_IdlePatrolTime.
    /// </summary>
    private float m_IdlePatrolTimer;

    /// <summary>
    /// Cleared on exit from each patrol sub-state, so later moves and rotations go back to
    /// targeting the knight.
    /// </summary>
    private bool m_UseRandomPos;
    #endregion
    #region Animations  

    /// <summary>
    /// Animator parameter names passed to SetBool and SetTrigger, so they must match the parameters
    /// in the boss's Animator controller.
    /// </summary>
    const string SPIN_ATTACK_ANIM = "SpinAttack";

    const string TOSS_ATTACK_ANIM = "TossAttack";

    const string INCINERATE_ATTACK_ANIM = "Incinerate";

    const string VENOM_BITE_ATTACK_ANIM = "VenomBite";

    const string BEETLE_BOMB_ATTACK_ANIM = "BeetleBomb";

    const string BEETLE_BOMB_STUN_ANIM = "BeetleBombStun";

    const string BEETLE_BOMB_SEQUENCE_FINISH = "BeetleBombSequenceFinish";

    const string MOVE_ANIM = "IsRunning";

    /// <summary>
    /// Voice-over id played in ReceiveHit when a phase threshold is crossed.
    /// </summary>
    const string RANDOM_QUOTE = "LavariaRandomQuote";
    #endregion

    #region Timings

    /// <summary>
    /// Aura rising
    /// </summary>
    const float ELEVATION_AURA = 0.1f;
    const float FADE_TIME_AURA = 1f;

    /// <summary>
    /// Weapon trail
    /// </summary>
    const float FADE_TIME_WEAPONTRAIL = 2f;

    /// <summary>
    /// Toss attack
    /// </summary>
    const float FADE_TIME_TOSSATTACK = 1f;

    /// <summary>
    /// Spin attack
    /// </summary>
    const float FADE_TIME_SPINATTACK = 1f;


    /// <summary>
    /// Vortex
    /// </summary>
    const float FADE_VORTEX_TIME = 1f;

    /// <summary>
    /// Charge
    /// </summary>
    const float FADE_CHARGE_TIME = 1f;

    /// <summary>
    /// Number of spawn point for the ball in attacks
    /// </summary>
    const int SPAWNPOINTCOUNT = 8;
    /// <summary>
    /// GetRandomArenaPos turns the spawn offset by this angle before each point, so 8 points (45
    /// times 8 is 360) go once round the boss and a ninth ball would reuse the first direction.
    /// </summary>
    const float SPAWNPOINTANGLE = 45f;

    /// <summary>
    /// Waiting spawn point
    /// </summary>
    const float LAST_FIRE_BALL_WAITING_TIME = 1f;
    /// <summary>
    /// Delays, after the last ball spawns, before SpawnBalls stops the fire or venom balls: 1
    /// second for fire, 2 for venom.
    /// </summary>
    const float LAST_POISON_BALL_WAITING_TIME = 2f; 

    /// <summary>
    /// Fx keep alive time
    /// </summary>
    const float AURA_FX_TIME = 5f;
    /// <summary>
    /// Keep-alive time passed to PlayFX for each vortex, paired with FADE_VORTEX_TIME for its fade.
    /// </summary>
    const float VORTEX_FX_TIME = 3f;
    /// <summary>
    /// Keep-alive time passed to PlayFX for each charge effect, paired with FADE_CHARGE_TIME.
    /// </summary>
    const float CHARGE_FX_TIME = 3f;
    #endregion

    #region Stun

    /// <summary>
    /// Lower and upper bounds of the slice in front of the boss that SetStun searches for the
    /// nearest character.
    /// </summary>
    const float MIN_STUN_ANGLE = 0f;

    const float MAX_STUN_ANGLE = 11f;
    #endregion

    #region Falling
    /// <summary>
    /// During beetle tracking, horizontal movement stops once the knight is within this distance,
    /// so the boss does not normalize a near-zero vector or step back and forth over the target.
    /// </summary>
    private const float MIN_DISTANCE_TO_FALL = 0.5f;
    #endregion

    #region SoundConstants
    /// <summary>
    /// Sound ids passed to GameAudioManager.Play2DSound.
    /// </summary>
    private const string FOOTSTEPS_SOUND = "LavariaUltimate_Footsteps_SFX";
    private const string SCREAM_SOUND = "LavariaUltimate_Scream_SFX";
    private const string CHARGE_SOUND = "LavariaUltimate_Charge_SFX";
    private const string MELEE_SOUND = "LavariaUltimate_Melee_SFX";
    private const string JUMP_SOUND = "LavariaUltimate_Jump_SFX";
    private const string FALL_SOUND = "LavariaUltimate_Fall_SFX";
    private const string TROW_WEAPON_SOUND = "LavariaUltimate_ThrowWeapon_SFX";
    private const string POWERACTIVATION_SOUND = "LavariaUltimate_PowerActivation_SFX";
    private const string HITGROUND_SOUND = "LavariaUltimate_HitGround_SFX";
    #endregion
    private CombatCamera m_CombatCam;
    /// <summary>
    /// Built once in SetupEnemy from the beetle bomb data and reused by every MakeCameraShake call.
    /// </summary>
    private CamShake m_CamShake;

    /// <summary>
    /// Handles to playing sounds. Most are set back to null by their completion callback, so a
    /// non-null handle marks a sound that StopSounds still has to stop.
    /// </summary>
    private AudioObject m_MeleeSFX;
    private AudioObject m_ChargeSFX;
    private AudioObject m_ScreamSFX;
    private AudioObject m_JumpSFX;
    private AudioObject m_FallSFX;
    private AudioObject m_TrowWeaponSFX;
    private AudioObject m_PowerActivationSFX;
    private AudioObject m_HitGroundSFX;

    /// <summary>
    /// Enemy spawn on a given pattern Setups enemy state machine
    /// </summary>
    /// <param name="aEnemyToSpawn"></param>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // The base setup runs first, then the data asset is cast to the boss's own data type.
        // Everything after this reads m_Data, and so do the property wrappers.
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_CombatCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        m_VisualReference = GetComponent<LavariaUltimateVisualReference>();

        m_Data = (LavariaUltimateData)GetEnemyData();

        // Needs m_Data, because the shake parameters come from the beetle bomb data.
        m_CamShake = new CamShake(m_BeetleBombAttackData.m_CameraShakeDuration, m_BeetleBombAttackData.m_CameraShakeIntensity, m_BeetleBombAttackData.m_CameraShakeDamping);

        // Sorting has to come before ResetCooldown, which reads m_AttackUltimate by the same index
        // as m_Cooldown.
        SortAttackData();
        
        // Set Attack at the end so decrease cool down value has been set 
        ResetCooldown();
        // Starts at the first entry of m_LavariaPhase. ChooseNextAttack reads that entry's attack
        // list, and ReceiveHit advances the index.
        m_CurrentPhase = 0;

        // Hit and power data are only built when the WeaknessEvaluation screen is not active.
        // Otherwise the HitData fields stay null.
        if (!MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.WeaknessEvaluation].m_Screen))
        { 
            SetAttackData();
        }
        // Put into the spawning state before the collider lookup and SwitchPhase.
        mStateMachine.SetState(ENEMY_STATE.SPAWNING);

        m_LavariaCollider = GetComponent<CapsuleCollider>();

        SwitchPhase();
    }

    /// <summary>
    /// Sort the AttackData in the order of the attack type enum
    /// </summary>
    private void SortAttackData()
    {
        // Orders entries by m_AttackType so that entry i describes attack (int)i. This is what
        // lets the rest of the class index m_AttackUltimate with a cast attack type, and it
        // assumes one entry per attack type.
        m_Data.m_AttackUltimate.Sort(delegate(LavariaUltimateAttackData a, LavariaUltimateAttackData b)
        {
            if (a.m_AttackType < b.m_AttackType)
            {
                return -1;
            }
            return 1;
        });
    }

    /// <summary>
    /// Seeds each cooldown slot from the sorted attack list. If the list has fewer entries than the
    /// 5 slots, it returns on the first pass, leaving every slot at its starting 0 so all attacks
    /// are ready at once.
    /// </summary>
    private void ResetCooldown()
    {
        for (int i = 0; i < m_Cooldown.Length; i++)
        {
            if (m_Cooldown.Length > m_Data.m_AttackUltimate.Count)
            {
                return;
            }
            // Example: with a configured toss cooldown of 8, the toss starts at 3 and is first
            // offered after 3 seconds. Later uses set it to 8 in Update.
            if (m_Data.m_AttackUltimate[i].m_AttackType == 0 || m_Data.m_AttackUltimate[i].m_AttackType == LavariaUltimateAttack.TossAttack)
            {
                m_Cooldown[i] = INITIAL_COOLDOWN;
            }
            else
            {
                m_Cooldown[i] = m_Data.m_AttackUltimate[i].m_CoolDown;
            }
        }
    }

    /// <summary>
    /// Reads per-attack damage from the enemy's stat table by key. The base stats are initialized
    /// first.
    /// </summary>
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        m_SpinAttackDamage = GetEnemyStat("SpinAttackDmg");
        m_TossAttackDamage = GetEnemyStat("TossAttackDmg");
        m_IncinerateDamage = GetEnemyStat("IncinerateFireballDmg");
        m_VenomBiteBlobDamage = GetEnemyStat("VenomBiteBlobDmg");
        m_VenomBitePuddleDamage = GetEnemyStat("VenomBitePuddleDmg");
        m_BeetleExplosionDamage = GetEnemyStat("BeetleExplosionDmg");
        m_LavariaFallingDamage = GetEnemyStat("FallingAttackDmg");
    }

    /// <summary>
    /// Builds the HitData for every attack from the stat damage. It also overwrites fields on the
    /// power data returned by PowerUtil.GetPowerData with this boss's values, so the fireballs,
    /// venom balls and beetles it spawns use the boss's damage, timers and speeds.
    /// </summary>
    private void SetAttackData()
    {
        m_SpinAttackHitData = new HitData(m_SpinAttackDamage, this, null)
        {
            FxPoolName = "CombatSpecific",
            HitFX = m_Data.m_WeaponImpact
        };

        m_TossAttackHitData = new HitData(m_TossAttackDamage, this, null)
        {
            FxPoolName = "CombatSpecific",
            HitFX = m_Data.m_WeaponImpact
        };

        m_IncinerateHitData = new HitData(m_IncinerateDamage, this, null)
        {
            FxPoolName = "CombatSpecific",
            HitFX = m_Data.m_WeaponImpact
        };
        m_IncineratePowerData = PowerUtil.GetPowerData(EPower.INCINERATE).SpecificData as IncinerateData;
        // The fire balls take their damage from this power data when IncinerateFireBall.Init is
        // called in SpawnBalls.
        m_IncineratePowerData.m_FlatBaseDamage = m_IncinerateDamage;

        m_VenomBiteBlobHitData = new HitData(m_VenomBiteBlobDamage, this, null);
        m_VenomBitePuddleHitData = new HitData(m_VenomBitePuddleDamage, this, null)
        {
            FxPoolName = "CombatSpecific",
            HitFX = m_Data.m_WeaponImpact
        };
        m_VenomBitePowerData = PowerUtil.GetPowerData(EPower.VENOM_BITE).SpecificData as VenomBitePowerData;
        // Venom ball settings come from the boss's data instead of the power's defaults.
        m_VenomBitePowerData.m_VenomBallData = m_VenomBiteAttackData.m_VenomBallData;

        m_BeetleBombPowerData = PowerUtil.GetPowerData(EPower.BEETLE_BOMB).SpecificData as BeetleBombData;
        m_BeetleBombPowerData.WaitGoAttackTimer = m_BeetleBombAttackData.m_BeetleBombWaitGoAttackTimer;
        m_BeetleBombPowerData.FlatBaseDamage = m_BeetleExplosionDamage;
        m_BeetleBombPowerData.m_FallSpeed = m_BeetleBombAttackData.m_BeetleFallSpeed;
        m_BeetleBombPowerData.ExplosionTimer = m_BeetleBombAttackData.m_BeetleBombExplosionTimer;
        m_BeetleBombPowerData.m_TargetScaleSpeed = m_BeetleBombAttackData.m_BeetleBombTargetScaleSpeed;
        m_BeetleBombPowerData.m_BeetleScale = m_BeetleBombAttackData.m_BeetleScale;
        m_BeetleBombPowerData.MoveSpeed = m_BeetleBombAttackData.m_BeetleMoveSpeed;
        m_BeetleBombPowerData.BlinkStartTimer = m_BeetleBombAttackData.m_BeetleBlinkTimer;

        // Angle between neighbouring beetles. Example: 4 beetles give 2π/4 = π/2, so the offsets
        // land at (R,h,0), (0,h,R), (-R,h,0) and (0,h,-R), where R is the attack range and h the
        // ball height. With a quantity of 0 the loop runs no times.
        float BeetleSpawnAngle = 2 * Mathf.PI / m_BeetleBombAttackData.m_BeetleQuantity;

        for (int i = 0; i < m_BeetleBombAttackData.m_BeetleQuantity; i++)
        {
            m_BeetleBombsStartPosition.Add(new Vector3(Mathf.Cos(BeetleSpawnAngle * i), 0, Mathf.Sin(BeetleSpawnAngle * i)) * (m_BeetleBombAttackData.m_BeetleBombAttackRange) + Vector3.up * (m_BeetleBombAttackData.m_BeetleBallHeight));
        }
        m_LavariaFallingHitData = new HitData(m_LavariaFallingDamage, this, null);
    }

    /// <summary>
    /// Runs the base update, then the cooldowns and attack choice, which are skipped while dead or
    /// paused.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (IsDead() || IsPaused)
            return;

        // Cooldowns keep going below zero. A negative value simply means the attack is ready.
        for (int i = 0; i < m_Cooldown.Length; i++)
        {
            m_Cooldown[i] -= Time.deltaTime;
        }

        // A new attack is only picked once the previous one is cleared. OnEnterIdle resets it to
        // None, so picking happens after each attack returns to idle.
        if (m_NextAttack == LavariaUltimateAttack.None)
        {
            // An active beetle chain (counter not -1 and below m_BeetleAttackLeap) forces another
            // beetle bomb and ignores the cooldowns. Otherwise the choice comes from the phase's
            // ready attacks.
            m_NextAttack = (m_BeetleBombLeap != -1 && (m_BeetleBombLeap < m_BeetleBombAttackData.m_BeetleAttackLeap)) ? LavariaUltimateAttack.BeetleBomb : ChooseNextAttack();

            // With nothing ready, the boss patrols. The check prevents re-entering PATROL every
            // frame while already in a patrol sub-state. m_NextAttack stays None, so the choice is
            // retried next frame.
            if (m_NextAttack == LavariaUltimateAttack.None)
            {
                if (!InPatrolMode())
                {
                    mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.PATROL);
                }
                return;
            }

            // An attack became ready during patrol, so the patrol ends and the boss moves toward
            // the knight to use it.
            if (InPatrolMode())
            {
                mStateMachine.SetState(CHARACTER_STATE.MOVE);
            }
            m_IsFireAttack = (m_NextAttack == LavariaUltimateAttack.Incinerate);
            int nextAttackInt = (int)m_NextAttack;
            // The cooldown restarts as soon as the attack is chosen, not when it lands. The index
            // relies on the list sorted in SortAttackData.
            m_Cooldown[nextAttackInt] = m_Data.m_AttackUltimate[nextAttackInt].m_CoolDown;
        }
    }

    /// <summary>
    /// From the current phase's allowed attacks, skips any still cooling down and returns the ready
    /// attack with the longest configured cooldown, or None if none is ready. Example: Spin
    /// (cooldown 4) and VenomBite (cooldown 10) both ready gives VenomBite. Because only strictly
    /// shorter cooldowns are skipped, a tie goes to the attack listed later in the phase's array.
    /// </summary>
    LavariaUltimateAttack ChooseNextAttack()
    {
        LavariaUltimateAttack nextAttack = LavariaUltimateAttack.None;
        float longestCooldown = 0f;

        LavariaUltimateAttack[] availableAttacks = m_Data.m_LavariaPhase[m_CurrentPhase].m_AttackType;
        for (int i = 0; i < availableAttacks.Length; i++)
        {
            LavariaUltimateAttack attackType = availableAttacks[i];
            if (m_Cooldown[(int)attackType] > 0)
            {
                continue;
            }

            float attackCoolDown = m_Data.m_AttackUltimate[(int)attackType].m_CoolDown;
            if (attackCoolDown < longestCooldown)
            {
                continue;
            }
            longestCooldown = attackCoolDown;
            nextAttack = attackType;
        }
        return nextAttack;
    }

    /// <summary>
    /// Setups lavaria state machine
    /// </summary>
    protected override void InitStateMachine()
    {
        // Base states are registered first, then each boss state with its enter, update and exit
        // handlers.
        base.InitStateMachine();

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.SPIN_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterSpinAttack);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.SPIN_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateSpinAttack);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.SPIN_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitSpinAttack);
        
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterTossAttackIn);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN, StateMachineGame.TypeActionState.Update, OnUpdateTossAttackIn);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN, StateMachineGame.TypeActionState.OnExit, OnExitTossAttackIn);

        // The toss loop and exit states have no handlers. SetWeaponCollision enters the loop and
        // OnTossAnimReturn enters the exit.
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_LOOP);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_EXIT);
        
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.INCINERATE, StateMachineGame.TypeActionState.OnEnter, OnEnterIncinerate);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.INCINERATE, StateMachineGame.TypeActionState.Update, OnUpdateIncinerate);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.INCINERATE, StateMachineGame.TypeActionState.OnExit, OnExitIncinerate);
   
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.VENOM_BITE, StateMachineGame.TypeActionState.OnEnter, OnEnterVenomBite);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.VENOM_BITE, StateMachineGame.TypeActionState.Update, OnUpdateVenomBite);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.VENOM_BITE, StateMachineGame.TypeActionState.OnExit, OnExitVenomBite);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterBeetleBombIn);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_IN, StateMachineGame.TypeActionState.Update, OnUpdateBeetleBombIn);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_IN, StateMachineGame.TypeActionState.OnExit, OnExitBeetleBombIn);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_LOOP, StateMachineGame.TypeActionState.OnEnter, OnEnterBeetleBombLoop);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_LOOP, StateMachineGame.TypeActionState.Update, OnUpdateBeetleBombLoop);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_LOOP, StateMachineGame.TypeActionState.OnExit, OnExitBeetleBombLoop);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_OUT, StateMachineGame.TypeActionState.OnEnter, OnEnterBeetleBombOut);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_OUT, StateMachineGame.TypeActionState.Update, OnUpdateBeetleBombOut);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_OUT, StateMachineGame.TypeActionState.OnExit, OnExitBeetleBombOut);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_STUN, StateMachineGame.TypeActionState.OnEnter, OnEnterBeetleBombStun);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_STUN, StateMachineGame.TypeActionState.Update, OnUpdateBeetleBombStun);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_STUN, StateMachineGame.TypeActionState.OnExit, OnExitBeetleBombStun);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.GO_TO_RANDOM_POS, StateMachineGame.TypeActionState.OnEnter, OnEnterRandomPos);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.GO_TO_RANDOM_POS, StateMachineGame.TypeActionState.Update, OnUpdateRandomPos);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.GO_TO_RANDOM_POS, StateMachineGame.TypeActionState.OnExit, OnExitRandomPos);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.RUN_TOWARD_KNIGHT, StateMachineGame.TypeActionState.OnEnter, OnEnterRunTowardKnight);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.RUN_TOWARD_KNIGHT, StateMachineGame.TypeActionState.Update, OnUpdateRunTowardKnight);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.RUN_TOWARD_KNIGHT, StateMachineGame.TypeActionState.OnExit, OnExitRunTowardKnight);

        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.PATROL, StateMachineGame.TypeActionState.OnEnter, OnEnterPatrol);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.PATROL, StateMachineGame.TypeActionState.Update, OnUpdatePatrol);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.PATROL, StateMachineGame.TypeActionState.OnExit, OnExitPatrol);

        // IDLE_PATROL has no exit handler. Its enter handler stops movement and clears the running
        // animation.
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.IDLE_PATROL, StateMachineGame.TypeActionState.OnEnter, OnEnterIdlePatrol);
        mStateMachine.AddState(LAVARIA_ULTIMATE_STATE.IDLE_PATROL, StateMachineGame.TypeActionState.Update, OnUpdateIdlePatrol);
    }

    #region Idle

    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();
        // Retargets the controlled knight on each idle, in case the controlled knight has changed.
        m_Target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        // Clearing the choice lets the next Update pick a fresh attack.
        m_NextAttack = LavariaUltimateAttack.None;
        // During a fight, a chain counter that has gone past the leap limit is reset to 0. That
        // value is below the limit, so Update will force beetle bombs again.
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing && m_BeetleBombLeap > m_BeetleBombAttackData.m_BeetleAttackLeap)
        {
            m_BeetleBombLeap = 0;
        }
    }

    protected override void OnUpdateIdle()
    {
        RotateTowardTarget();
        // After m_IdleDuration seconds of facing the target, the boss starts moving toward it.
        if (mStateMachine.StateTimer > m_Data.m_IdleDuration)
        {
            mStateMachine.SetState(CHARACTER_STATE.MOVE);            
        }
    }
    #endregion

    #region Move

    protected override void OnEnterMoving()
    {
        base.OnEnterMoving();
        m_Target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
    }
    /// <summary>
    /// Each frame while moving: check for a fall, step forward, and switch to the chosen attack's
    /// state once the knight is within that attack's m_MaxDistance.
    /// </summary>
    protected override void OnUpdateMoving()
    {
        if (IsPaused)
        {
            return;
        }
        CheckFall();
        UpdateMove();
        // If a move destination is set and reached, the boss goes back to idle.
        if (HasMoveDest)
        {
            if (MoveTowards(MoveDestination, false, true))
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }

        // Stays in the move state while there is no target or the knight is beyond the chosen
        // attack's m_MaxDistance.
        if (m_Target == null || Vector3.Distance(transform.position, m_Target.transform.position) > m_Data.m_AttackUltimate[(int)m_NextAttack].m_MaxDistance)
        {
            return;
        }

        LAVARIA_ULTIMATE_STATE nextState = LAVARIA_ULTIMATE_STATE.COUNT;

        switch (m_NextAttack)
        {
            case LavariaUltimateAttack.SpinAttack:
                nextState = LAVARIA_ULTIMATE_STATE.SPIN_ATTACK;
                break;
            case LavariaUltimateAttack.TossAttack:
                nextState = LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN;
                break;
            case LavariaUltimateAttack.Incinerate:
                nextState = LAVARIA_ULTIMATE_STATE.INCINERATE;
                break;
            case LavariaUltimateAttack.VenomBite:
                nextState = LAVARIA_ULTIMATE_STATE.VENOM_BITE;
                break;
            case LavariaUltimateAttack.BeetleBomb:
                nextState = LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_IN;
                break;
        }
        mStateMachine.SetState(nextState);
    }


    /// <summary>
    /// Turns toward the target, then steps toward a point one unit ahead along the new facing, or
    /// toward m_RandomPosition during a random-position patrol. The boss keeps walking wherever it
    /// faces.
    /// </summary>
    void UpdateMove()
    {
        RotateTowardTarget();
        Vector3 movePosition = m_UseRandomPos ? m_RandomPosition : transform.position + transform.forward;
        MoveTowards(movePosition, false, false);
    }

    #endregion

    #region SpinAttack

    /// <summary>
    /// When enter spin attack anim
    /// </summary>
    void OnEnterSpinAttack()
    {

        // Target is refreshed because the rotation in OnUpdateSpinAttack follows it.
        m_Target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();

        mAnimator.SetBool(SPIN_ATTACK_ANIM, true);

        /// Spin attack aura VFX
        m_SpinAuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SpinAttackAura, transform.position + ELEVATION_AURA * Vector3.up, Vector3.zero, 0, "CombatSpecific");
        // Parenting makes the aura follow the spinning boss until SpinAttackHit fades it.
        m_SpinAuraFX.gameObject.transform.SetParent(transform);

        /// Melee sfx
        m_MeleeSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(MELEE_SOUND);
        if (m_MeleeSFX != null)
        {
            // The completion callback nulls the handle, so StopSounds and OnEnterTossAttackIn only
            // stop a melee sound that is still playing.
            m_MeleeSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_MeleeSFX = null; });
        }

        // New trails are attached to both hand sockets. The spin hit removes them through
        // StopSpinAttackFX.
        AddWeaponTrail();
    }

    /// <summary>
    /// When update spin attack anim
    /// </summary>
    void OnUpdateSpinAttack()
    {
        RotateTowardTarget();
    }

    /// <summary>
    /// When exit spin attack anim
    /// </summary>
    void OnExitSpinAttack()
    {
        mAnimator.SetBool(SPIN_ATTACK_ANIM, false);
    }

    /// <summary>
    /// Spin attack anim event
    /// </summary>
    void SpinAttackHit()
    {
        // The aura and weapon trails fade out at the moment of impact.
        StopSpinAttackFX(true);

        // The hit radius is the collider's diameter.
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_LavariaCollider.radius * 2, null, (int)LayerMaskConstants.KNIGHT);

        // Every character returned on the knight layer takes the spin hit and is pushed straight
        // away from the boss's centre with m_KnockBackSpinForce.
        for (int i = 0; i < enemiesInRange.Count; i++)
        {

            enemiesInRange[i].ReceiveHit(m_SpinAttackHitData);
            Vector3 direction = enemiesInRange[i].transform.position - this.transform.position;
            enemiesInRange[i].KnockBack(direction.normalized, m_SpinAttackData.m_KnockBackSpinForce);
        }
    }

    #endregion

    #region TossAttack

    /// <summary>
    /// When toss attack is on
    /// </summary>
    void OnEnterTossAttackIn()
    {

        // A melee sound left over from a spin is cut off before the toss charge sound starts.
        if (m_MeleeSFX != null)
        {
            m_MeleeSFX.Stop();
            m_MeleeSFX = null;
        }

        m_Target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();

        mAnimator.SetBool(TOSS_ATTACK_ANIM, true);
        RotateTowardTarget();

        // The aura is spawned facing the boss's forward direction and parented so it turns with
        // it.
        m_TossAuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TossAttackAura, transform.position + ELEVATION_AURA * Vector3.up, transform.forward, 0, "CombatSpecific");
        m_TossAuraFX.transform.SetParent(transform);

        m_ChargeSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(CHARGE_SOUND);
        if (m_ChargeSFX != null)
        {
            m_ChargeSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_ChargeSFX = null; });
        }

        // Trails are attached here at the hand sockets, then moved onto the thrown weapon by
        // SetWeaponCollision.
        AddWeaponTrail();
    }

    /// <summary>
    /// When toss attack is up
    /// </summary>
    void OnUpdateTossAttackIn()
    {
        RotateTowardTarget();
    }

    /// <summary>
    /// When toss attack ended
    /// </summary>
    void OnExitTossAttackIn()
    {
    }

    /// <summary>
    /// Launches the thrown weapon. It does nothing unless the boss is still in TOSS_ATTACK_IN, so a
    /// late call after the attack was interrupted spawns nothing.
    /// </summary>
    void SetWeaponCollision()
    {
        if (!mStateMachine.CompareState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN))
        {
            return;
        }

        // Hides the weapon mesh in the boss's hand while the thrown copy flies. OnRenderWeapon
        // shows it again.
        m_VisualReference.RendererList[WEAPON_RENDERER_INDEX].gameObject.SetActive(false);
        m_WeaponFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Weapon, 0, "CombatSpecific");
        GameObject weaponFXGameObject = m_WeaponFX.gameObject;
        weaponFXGameObject.transform.position = m_VisualReference.m_WeaponTransform.position;
        // The weapon FX is tilted 90 degrees about X when it spawns.
        weaponFXGameObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

        // The toss data carries the hit data into LavariaUltimateWeapon.Init, so it has to be
        // assigned before that call.
        m_Data.m_TossAttackData.m_HitData = m_TossAttackHitData;

        m_Weapon = weaponFXGameObject.GetComponent<LavariaUltimateWeapon>();
        m_Weapon.Init(this, m_VisualReference.m_TossAttackTarget.transform.position, m_Data.m_TossAttackData);
        // OnTossAnimReturn unsubscribes itself, and StopTossAttackFX also unsubscribes it, so a
        // pooled weapon does not keep calling back into this boss.
        m_Weapon.OnReverseSequence += OnTossAnimReturn;

        // Without both trails the method stops here. The weapon is already launched, but the state
        // stays TOSS_ATTACK_IN and no throw sound is played.
        if (m_LeftSideWeaponFX == null || m_RightSideWeaponFX == null)
            return;

        m_LeftSideWeaponFX.transform.SetParent(m_Weapon.m_LeftSide);
        m_RightSideWeaponFX.transform.SetParent(m_Weapon.m_RightSide);
        // After reparenting, the local offsets are zeroed so each trail sits exactly on its new
        // parent.
        ResetWeaponFXPosAndRot();

        mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_LOOP);

        m_TrowWeaponSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(TROW_WEAPON_SOUND);
        if (m_TrowWeaponSFX != null)
        {
            m_TrowWeaponSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_TrowWeaponSFX = null; });
        }
    }

    /// <summary>
    /// Runs when the thrown weapon reports its reverse sequence. It unsubscribes first so one throw
    /// triggers only one exit, clears the toss animation and moves to TOSS_ATTACK_EXIT.
    /// </summary>
    void OnTossAnimReturn()
    {
        m_Weapon.OnReverseSequence -= OnTossAnimReturn;
        mAnimator.SetBool(TOSS_ATTACK_ANIM, false);
        mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_EXIT);
    }

    /// <summary>
    /// Puts the weapon back in the boss's hand. The trails are moved back to the hand sockets
    /// before StopTossAttackFX fades them, so they fade where the hand is.
    /// </summary>
    void OnRenderWeapon()
    {
        m_VisualReference.RendererList[WEAPON_RENDERER_INDEX].gameObject.SetActive(true);

        if (m_LeftSideWeaponFX != null && m_RightSideWeaponFX != null)
        {
            m_LeftSideWeaponFX.transform.SetParent(m_VisualReference.m_WeaponLeftSideTransform);
            m_RightSideWeaponFX.transform.SetParent(m_VisualReference.m_WeaponRightSideTransform);
            ResetWeaponFXPosAndRot();
        }
        StopTossAttackFX(true);

        StopCoroutine(StopThrowWeaponSound());
        // Restarts the coroutine that fades the throw sound.
        StartCoroutine(StopThrowWeaponSound());
    }

    /// <summary>
    /// Lowers the throw sound's volume by deltaTime each frame, then stops it and drops the handle.
    /// Example: from volume 0.5 the fade takes about half a second. If the sound already finished,
    /// its callback has nulled the handle and the loop does not run.
    /// </summary>
    IEnumerator StopThrowWeaponSound()
    {
        while (m_TrowWeaponSFX != null)
        {
            while (m_TrowWeaponSFX.volume > 0)
            {
                m_TrowWeaponSFX.volume -= Time.deltaTime;
                yield return null;
            }

            m_TrowWeaponSFX.Stop();
            m_TrowWeaponSFX = null;
        }
    }
    void AddWeaponTrail()
    {
        // Each trail is spawned at its socket's world position and then parented to that socket,
        // so it moves with the weapon in the hand.
        m_LeftSideWeaponFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_WeaponTrail, m_VisualReference.m_WeaponLeftSideTransform.position, Vector3.zero, 0, "CombatSpecific");
        m_LeftSideWeaponFX.transform.SetParent(m_VisualReference.m_WeaponLeftSideTransform);

        m_RightSideWeaponFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_WeaponTrail, m_VisualReference.m_WeaponRightSideTransform.position, Vector3.zero, 0, "CombatSpecific");
        m_RightSideWeaponFX.transform.SetParent(m_VisualReference.m_WeaponRightSideTransform);
    }

    void ResetWeaponFXPosAndRot()
    {
        // Local rotation and position are zeroed after each reparenting between sockets and weapon
        // sides.
        m_LeftSideWeaponFX.transform.localRotation = new Quaternion(0, 0, 0, 0);
        m_RightSideWeaponFX.transform.localRotation = new Quaternion(0, 0, 0, 0);
        m_LeftSideWeaponFX.transform.localPosition = Vector3.zero;
        m_RightSideWeaponFX.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Releases both weapon trails, fading over FADE_TIME_WEAPONTRAIL when aFade is true and
    /// pooling them at once otherwise. Both fields are nulled afterward, so AddWeaponTrail must be
    /// called again before any reparenting.
    /// </summary>
    void RemoveWeaponTrail(bool aFade)
    {
        if (m_LeftSideWeaponFX != null)
        {
            if (aFade)
            {
                m_LeftSideWeaponFX.FadeAndAddToPool(FADE_TIME_WEAPONTRAIL);
            }
            else
            {
                m_RightSideWeaponFX.AddToPool();
            }

        }
        if (m_RightSideWeaponFX != null)
        {
            if (aFade)
            {
                m_RightSideWeaponFX.FadeAndAddToPool(FADE_TIME_WEAPONTRAIL);
            }
            else
            {
                m_LeftSideWeaponFX.AddToPool();
            }
        }

        m_LeftSideWeaponFX = null;
        m_RightSideWeaponFX = null;
    }


    #endregion

    #region Incinerate

    void OnEnterIncinerate()
    {
        // The rain attack's sequence is driven by the Incinerate animation through ChargePower,
        // SetVortex, SetStun and SetLaunchBalls.
        mAnimator.SetBool(INCINERATE_ATTACK_ANIM, true);
    }

    void OnUpdateIncinerate()
    {
        // Once SetVortex blocks rotation, the boss keeps the facing it had when the vortex
        // appeared.
        if (!m_RotationBlocked)
        {
            RotateTowardTarget();
        }
    }

    /// <summary>
    /// Unblocks rotation, detaches the vortexes so they stay in place instead of following the
    /// boss's face, and removes the shield.
    /// </summary>
    void OnExitIncinerate()
    {
        mAnimator.SetBool(INCINERATE_ATTACK_ANIM, false);
        m_RotationBlocked = false;
        ResetParentVortex();
        StopShieldFX();
    }
    #endregion

    #region VenomBite

    void OnEnterVenomBite()
    {
        // Venom Bite shares the Incinerate animator bool. Which variant is played comes from
        // m_IsFireAttack.
        mAnimator.SetBool(INCINERATE_ATTACK_ANIM, true);
    }

    void OnUpdateVenomBite()
    {
        if (!m_RotationBlocked)
        {
            RotateTowardTarget();
        }
    }

    void OnExitVenomBite()
    {
        mAnimator.SetBool(INCINERATE_ATTACK_ANIM, false);
        m_RotationBlocked = false;
        ResetParentVortex();
        StopShieldFX();
    }
    #endregion

    #region Common
    /// <summary>
    /// Unparents each vortex. Unity's SetParent(null) keeps the world position by default, so each
    /// vortex stays where it was. The list is not cleared here; StopCommonRainFX pools and clears
    /// it.
    /// </summary>
    void ResetParentVortex()
    {
        for (int i = 0; i < m_CommonRainAttackVortex.Count; i++)
        {
            m_CommonRainAttackVortex[i].transform.SetParent(null);
        }
    }

    /// <summary>
    /// Spawns the fire or venom charge effect at the face and parents it there. It lives for
    /// CHARGE_FX_TIME with a FADE_CHARGE_TIME fade and is tracked so StopCommonRainFX can pool it.
    /// </summary>
    void ChargePower()
    {
        RData charge;

        if (m_IsFireAttack)
        {
            charge = m_Data.m_IncinerateCharge;
        } else
        {
            charge = m_Data.m_VenomBiteCharge;
        }


        PlayingFX FxChargeObj = MonoSingleton<FXManager>.Instance.PlayFX(charge, m_VisualReference.m_FaceTransform.position, Vector3.zero, CHARGE_FX_TIME, "CombatSpecific", FADE_CHARGE_TIME);
        FxChargeObj.transform.SetParent(m_VisualReference.m_FaceTransform);
        m_CommonRainAttackCharge.Add(FxChargeObj);
    }

    void SetVortex()
    {
        // Fire or venom vortex, picked by m_IsFireAttack and aimed along the boss's current
        // forward direction.
        RData vortex = m_IsFireAttack ? m_Data.m_IncinerateVortex : m_Data.m_VenomBitVortex;

        PlayingFX vortexObj = MonoSingleton<FXManager>.Instance.PlayFX(vortex, m_VisualReference.m_FaceTransform.position, transform.forward, VORTEX_FX_TIME, "CombatSpecific", FADE_VORTEX_TIME);
        vortexObj.transform.SetParent(m_VisualReference.m_FaceTransform);

        // Scream sfx
        m_ScreamSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(SCREAM_SOUND);
        if (m_ScreamSFX != null)
        {
            m_ScreamSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_ScreamSFX = null; });
        }

        m_CommonRainAttackVortex.Add(vortexObj);
        // From here until the attack state exits, the boss stops turning, so the rain keeps the
        // direction the vortex faced.
        m_RotationBlocked = true;
    }

    /// <summary>
    /// Stuns the nearest character in the slice from MIN_STUN_ANGLE to MAX_STUN_ANGLE in front of
    /// the boss. The controlled knight is always left out of the search. The duration comes from
    /// the current variant, and nothing happens when no character is found.
    /// </summary>
    void SetStun()
    {
        List<CharacterController> listOfIgnore = new List<CharacterController>();
        listOfIgnore.Add(MonoSingleton<CombatManager>.Instance.GetControlledKnight());
        CharacterController enemyToStun = CombatEnemyUtil.GetNearestEnemyInGivenSlice(MIN_STUN_ANGLE, MAX_STUN_ANGLE, transform.position, transform.forward, listOfIgnore);

        float StunDuration;

        if (m_IsFireAttack)
        {
            StunDuration = m_IncinerateAttackData.m_IncinerateAttackStunDuration;
        } else
        {
            StunDuration = m_VenomBiteAttackData.m_VenomBiteAttackStunDuration;
        }

        if (enemyToStun != null)
        {
            enemyToStun.GoStun(StunDuration, EPowerColor.NONE);
        }
    }

    /// <summary>
    /// Restarts ball spawning for the current variant.
    /// </summary>
    void SetLaunchBalls()
    {
        StopCoroutine(SpawnBalls(m_IsFireAttack));
        StartCoroutine(SpawnBalls(m_IsFireAttack));
    }

    /// <summary>
    /// Gathers the fire or venom settings, picks one arena position per ball, then spawns one ball
    /// per frame, clamped inside the arena, and tracks it for cleanup. Example: 5 fire balls use
    /// positions 4 down to 0 on the next five frames, then after 1 second StopIncinerateFX pools
    /// them all.
    /// </summary>
    IEnumerator SpawnBalls(bool aFireBall)
    {
       
        int ballsCounts;
        RData RDataAttack;
        string poolName;
        float lastBallWaitingTime ;
        float attackRange;
        float ballHeight;

        if (aFireBall)
        {
            ballsCounts = m_IncinerateAttackData.m_IncinerateFireBallsCount;
            RDataAttack= m_IncineratePowerData.m_fireball;
            poolName = "Power";
            lastBallWaitingTime = LAST_FIRE_BALL_WAITING_TIME;
            attackRange = m_IncinerateAttackData.m_IncinerateAttackRange;
            ballHeight = m_IncinerateAttackData.m_IncinerateBallHeight;
        } else
        {
            ballsCounts = m_VenomBiteAttackData.m_VenomBiteBallsCount;
            RDataAttack = m_VenomBitePowerData.m_FX_VenomBall;
            poolName = "Power";
            lastBallWaitingTime = LAST_POISON_BALL_WAITING_TIME;
            attackRange = m_VenomBiteAttackData.m_VenomBiteAttackRange;
            ballHeight = m_VenomBiteAttackData.m_VenomBallData.m_VenomBallHeight;
        }
        // Points are spread round the boss at the attack range with up to 10 units of random
        // jitter. They are shuffled instead of sorted by distance to the knight.
        List<Vector3> randomArenaPos = GetRandomArenaPos(ballsCounts, false, 0, 10, attackRange, ballHeight);

        while (ballsCounts > 0)
        {
            // Yielding first spreads the spawns over frames, starting on the frame after this
            // coroutine begins.
            yield return null;
            // Positions are used from the end of the list, since ballsCounts counts down to 1.
            Vector3 randomPosition = randomArenaPos[ballsCounts - 1];
            PlayingFX ball = MonoSingleton<FXManager>.Instance.PlayFX(RDataAttack, randomPosition, Vector3.forward, aPoolGroupName: poolName);
            TrajectoryPrediction trajectoryPrediction = ball.GetComponent<TrajectoryPrediction>();
            trajectoryPrediction.enabled = true;

            if (aFireBall)
            {
                IncinerateFireBall incinerateBall = ball.GetComponent<IncinerateFireBall>();
                incinerateBall.Init(m_IncineratePowerData, LayerMaskConstants.KNIGHT);
                SphereCollider sphereCollider = ball.GetComponent<SphereCollider>();
                // The fire ball is moved to the nearest spot where its sphere collider fits inside
                // the arena.
                ball.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(sphereCollider, ball.transform.position, sphereCollider.radius);
                m_FireBalls.Add(ball);
            } else
            {
                VenomBall venomBall = ball.GetComponent<VenomBall>();
                venomBall.Init(m_VenomBiteAttackData.m_VenomBallData, m_VenomBiteBlobHitData, m_VenomBitePuddleHitData, this, "CombatSpecific");
                // The venom ball can carry several sphere colliders. The largest radius is used to
                // keep the whole ball inside the arena.
                SphereCollider[] sphereCollider = ball.GetComponents<SphereCollider>();

                float max_size = 0;
                SphereCollider coll = null;

                for (int i = 0; i < sphereCollider.Length; i++) {
                    if (sphereCollider[i].radius > max_size) {
                        max_size = sphereCollider[i].radius;
                        coll = sphereCollider[i];
                    }
                }

                ball.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(coll, ball.transform.position, coll.radius);
                m_VenomBalls.Add(venomBall);
            }
            ballsCounts--;
        }

        // After the last ball, the coroutine waits the variant's delay and then removes all
        // tracked balls of that type.
        yield return new WaitForSeconds(lastBallWaitingTime);

        if (aFireBall)
        {
            StopIncinerateFX();
        } else
        {
            StopVenomBiteFX();
        }
    }

    #endregion

    #region BeetleBomb

    void OnEnterBeetleBombIn()
    {
        mAnimator.SetBool(BEETLE_BOMB_ATTACK_ANIM, true);
        // Rising is disabled until SetElevation. Until then the update only turns toward the
        // target.
        m_ElevationActive = false;
        RotateTowardTarget();
    }

    /// <summary>
    /// Starts the leap: it turns off gravity and the collider, makes the boss invincible, immune to
    /// status effects and untargetable, and plays the jump sound.
    /// </summary>
    void SetElevation()
    {
        m_ElevationActive = true;
        SetCollider(false);
        SetVulnerable(false);
        SetTargetable(false);

        // Jump VO
        m_JumpSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(JUMP_SOUND);
        if (m_JumpSFX != null)
        {
            m_JumpSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_JumpSFX = null; });
        }
    }

    void OnUpdateBeetleBombIn()
    {
        if (m_ElevationActive)
        {
            // The elite FX is hidden while airborne. OnExitBeetleBombOut shows it again.
            mEliteFX.gameObject.SetActive(false);
            // Once above m_UpHeight the boss switches to the loop state. The rise below still
            // applies on that frame.
            if (this.transform.position.y > m_BeetleBombAttackData.m_UpHeight) {
                    mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_LOOP);
                }
            this.transform.position += Vector3.up * m_BeetleBombAttackData.m_UpSpeed * Time.deltaTime;
        }
        else
        {
            RotateTowardTarget();
        }
    }

    void OnExitBeetleBombIn()
    {
        // The counter is armed before the loop state's coroutine spawns the beetles, so each
        // BeetleDone decrements a full count.
        m_NumberOfBeetleBombsLeft = m_BeetleBombAttackData.m_BeetleQuantity;
    }

    void OnEnterBeetleBombLoop()
    {
        // Any shield still active is removed before the airborne phase.
        StopShieldFX();
        m_TrackingActive = false;
        m_TrackingTimer = 0;
        Vector3 position = transform.position;
        // Puts the marker close to the ground: the boss's height, minus its distance to the
        // ground, plus the collider radius. Example: a boss at y 6, 6 units above ground with
        // radius 0.5, gets a marker at y 0.5.
        position.y += m_LavariaCollider.radius - CombatEnemyUtil.GetDistanceWithGround(transform.position);
        m_TargetFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Target, position, Vector3.zero, 0, "CombatSpecific");
        // The marker stays hidden until the last beetle reports done in BeetleDone.
        m_TargetFX.gameObject.SetActive(false);
        StopCoroutine(SpawnBeetleBomb());
        StartCoroutine(SpawnBeetleBomb());
    }

    /// <summary>
    /// After the first-creation delay, spawns each beetle at the boss and sends it to its ring
    /// offset, clamped into the arena with the boss's collider radius. It waits
    /// m_BeetlesCreationSpeed between beetles. Offsets are used from the last to the first.
    /// </summary>
    IEnumerator SpawnBeetleBomb()
    {
        yield return new WaitForSeconds(m_BeetleBombAttackData.m_WaitingTimeForFirstBeetleCreation);

        int beetleCount = m_BeetleBombAttackData.m_BeetleQuantity;

        while (beetleCount > 0)
        {
            Vector3 newPosition = m_BeetleBombsStartPosition[beetleCount - 1] + transform.position;
            PlayingFX beetleBomb = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BeetleBomb, transform.position, Vector3.zero, 0, "CombatSpecific");
            BeetleBomb beetleBombComponent = beetleBomb.GetComponent<BeetleBomb>();
            newPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_LavariaCollider, newPosition, m_LavariaCollider.radius);
            beetleBombComponent.Init(this, m_BeetleBombPowerData, true, newPosition);
            // Each beetle reports back through BeetleDone, which counts down
            // m_NumberOfBeetleBombsLeft.
            beetleBombComponent.OnPowerDone += BeetleDone;
            m_BeetleBombs.Add(beetleBomb);
            beetleCount--;
            // Flag set on the beetle just added.
            m_BeetleBombs[m_BeetleBombs.Count - 1].GetComponent<BeetleBomb>().m_DontWait = true;
            yield return new WaitForSeconds(m_BeetleBombAttackData.m_BeetlesCreationSpeed);
        }

    }

    /// <summary>
    /// Unsubscribes before killing and pooling the beetle, so this beetle cannot report twice. When
    /// the count reaches zero the boss starts chasing the knight and shows the marker.
    /// </summary>
    void BeetleDone(BeetleBomb aBeetleBomb)
    {
        aBeetleBomb.OnPowerDone -= BeetleDone;
        aBeetleBomb.Kill();
        PlayingFX FX = aBeetleBomb.GetComponent<PlayingFX>();
        FX.AddToPool();
        FX = null;
        m_NumberOfBeetleBombsLeft--;

        if (m_NumberOfBeetleBombsLeft == 0)
        {
            m_TrackingActive = true;
            m_TargetFX.gameObject.SetActive(true);
        }
    }

    void OnUpdateBeetleBombLoop()
    {
        RotateTowardTarget();

        if (m_TrackingActive)
        {
            // While the knight is untargetable the boss neither moves nor counts tracking time, so
            // the airborne phase lasts longer.
            if (!m_Target.IsTargetable())
            {
                return;
            }

            m_TrackingTimer += Time.deltaTime;

            // After m_TrackingTime seconds of chasing, the boss drops.
            if (m_TrackingTimer > m_BeetleBombAttackData.m_TrackingTime)
            {
                mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_OUT);
            }
            else
            {
                // The chase is horizontal only. Height is dropped before normalizing, so the boss
                // keeps its altitude and moves at m_SpeedInAir.
                Vector3 towardTarget = m_Target.transform.position - transform.position;

                towardTarget.y = 0;

                if (towardTarget.magnitude > MIN_DISTANCE_TO_FALL)
                {
                    towardTarget.Normalize();
                    transform.position += towardTarget * m_BeetleBombAttackData.m_SpeedInAir * Time.deltaTime;
                }

                ManageTarget();
            }
        }
    }

    /// <summary>
    /// Keeps the marker under the boss at the knight's height and widens it on X and Z each frame,
    /// so it grows the longer tracking lasts.
    /// </summary>
    void ManageTarget()
    {
        Vector3 nextPos = transform.position;
        nextPos.y = m_Target.transform.position.y;
        m_TargetFX.transform.localPosition = nextPos;
        m_TargetFX.transform.localScale += SCALE_VECTOR * m_BeetleBombAttackData.m_LavariaTargetScaleSpeed * Time.deltaTime;
    }

    void OnExitBeetleBombLoop()
    {
        mAnimator.SetBool(BEETLE_BOMB_ATTACK_ANIM, false);
    }

    /// <summary>
    /// Restores the collider, gravity, vulnerability and targetability, then adds downward velocity
    /// of m_DownSpeed. The landing is handled in OnCollisionEnter.
    /// </summary>
    void OnEnterBeetleBombOut()
    {
        StopBeetleBombFx();
        SetCollider(true);
        SetVulnerable(true);
        SetTargetable(true);
        m_RigidBody.AddForce(Vector3.down * m_BeetleBombAttackData.m_DownSpeed, ForceMode.VelocityChange);

        m_FallSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(FALL_SOUND);
        if (m_FallSFX != null)
        {
            m_FallSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_FallSFX = null; });
        }
    }
    
    void OnUpdateBeetleBombOut()
    {
        // The marker keeps following the boss while it falls.
        ManageTarget();
    }

    void OnExitBeetleBombOut()
    {
        // Drops tracking and pools the marker with its scale reset to one.
        StopTargetFX();
        m_TrackingActive = false;
        mEliteFX.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only matters while falling in BEETLE_BOMB_OUT. Hitting the ground leaves the boss stunned
    /// and ends the chain. Hitting a knight extends the chain, squishes and damages the knights
    /// near the impact, and sends the boss straight to idle with no stun.
    /// </summary>
    void OnCollisionEnter(Collision aCol)
    {
        if (mStateMachine.CurrentState == (int)LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_OUT)
        {
            if (aCol.gameObject.layer == LayerConstants.GROUND)
            {
                mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.BEETLE_BOMB_STUN);
                // Ending the chain here means the next attack comes from ChooseNextAttack.
                m_BeetleBombLeap = -1;
                MakeCameraShake();
                // This handle gets no completion callback, so it is cleared only by StopSounds.
                m_HitGroundSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(HITGROUND_SOUND);
            }
            else if (aCol.gameObject.layer == LayerConstants.KNIGHT)
            {
                m_BeetleBombLeap++;
                mAnimator.SetTrigger(BEETLE_BOMB_SEQUENCE_FINISH);
                MakeCameraShake();

                // The overlap radius is the distance between the boss's and the struck knight's
                // centres, so the struck knight's collider is always inside it. Example: a knight
                // centred 1.2 units away means every knight-layer collider within 1.2 units is
                // affected.
                float impactDist = Vector3.Distance(aCol.gameObject.transform.position, transform.position);
                Collider[] hitlist = Physics.OverlapSphere(transform.position, impactDist, (int)LayerMaskConstants.KNIGHT);
                for (int i = 0; i < hitlist.Length; i++)
                {
                    KnightController knight = hitlist[i].GetComponent<KnightController>();

                    if (knight != null)
                    {
                        SquishedEffect stun = knight.AddStatusEffect<SquishedEffect>(EPowerColor.NONE, false);

                        // The squish effect is only initialized when AddStatusEffect returns one.
                        // Its duration is m_PoundDuration.
                        if (stun != null)
                        {
                            StatusEffectData effectData = new StatusEffectData();
                            effectData.m_StatusClass = typeof(SquishedEffect);
                            effectData.m_Duration = m_BeetleBombAttackData.m_PoundDuration;
                            stun.Init(effectData);
                        }
                    }

                    // Damage is applied to any hit-able object found, whether or not it is a
                    // KnightController.
                    HitableObject hitableObj = hitlist[i].GetComponent<HitableObject>();
                    if (hitableObj != null)
                    {
                        hitableObj.ReceiveHit(m_LavariaFallingHitData);
                    }
                }

                GoIdle();
            }
        }
    }

    /// <summary>
    /// Reuses the single CamShake built in SetupEnemy. It is skipped when there is no combat
    /// camera.
    /// </summary>
    void MakeCameraShake()
    {
        if (m_CombatCam != null)
        {
            m_CombatCam.AddCameraShake(m_CamShake);
        }
    }

    void OnEnterBeetleBombStun()
    {
        mAnimator.SetBool(BEETLE_BOMB_STUN_ANIM, true);

        // The stun effect is parented to the overhead anchor so it follows the boss. StopStunFX
        // pools it.
        m_StunnedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles, 0, "CombatGeneric");
        m_StunnedFX.transform.SetParent(m_VisualReference.OverheadTransform);
    }

    void OnUpdateBeetleBombStun()
    {
        // After m_BeetleAttackStunDuration seconds the boss returns to idle, where a new attack is
        // picked.
        if (mStateMachine.StateTimer > m_BeetleBombAttackData.m_BeetleAttackStunDuration)
        {
            GoIdle();
        }
    }

    void OnExitBeetleBombStun()
    {
        mAnimator.SetBool(BEETLE_BOMB_STUN_ANIM, false);
        // Fires the same sequence-finish trigger as a knight landing, so both ways of ending the
        // beetle bomb finish the animation the same way.
        mAnimator.SetTrigger(BEETLE_BOMB_SEQUENCE_FINISH);
        StopStunFX();
    }
    #endregion

    #region HealthThreshold

    /// <summary>
    /// Spawns the shield at its anchor with an 8-second keep-alive, sets the shield's projectile
    /// delay and speed before activating it, and plays the activation sound. StopShieldFX removes
    /// it.
    /// </summary>
    void PlayShieldOfAbsorption()
    {
        m_ShieldOfAbsorbtion = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ShieldOfAbsorbtionFX, m_VisualReference.m_ShieldOfAbsorbtionFxSpawn.position, Quaternion.identity.eulerAngles, 8f, "CombatSpecific");
        m_ShieldOfAbsorbtion.transform.SetParent(m_VisualReference.m_ShieldOfAbsorbtionFxSpawn);
        m_ShieldScript = m_ShieldOfAbsorbtion.GetComponent<ShieldOfAbsorbtionFX>();
        m_ShieldScript.m_ProjectileDelay = m_Data.m_PowerActivationBallDelay;
        m_ShieldScript.m_ProjectileSpeed = m_Data.m_PowerActivationBallSpeed;
        m_ShieldScript.Activate();
        m_PowerActivationSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWERACTIVATION_SOUND);
        if (m_PowerActivationSFX != null)
        {
            m_PowerActivationSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_PowerActivationSFX = null; });
        }
    }

    #endregion

    #region PatrolMode

    void OnEnterPatrol()
    {
        // Rolls once per patrol. Example: a probability of 0.3 sends about 30% of patrols to a
        // random position and the rest toward the knight.
        bool shouldUseRandomDestination = Random.Range(0f, 1f) < m_PatrolModeData.m_UseRandomPosPatrolProbability;

        if (shouldUseRandomDestination)
        {
            mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.GO_TO_RANDOM_POS);
        }
        else
        {
            mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.RUN_TOWARD_KNIGHT);
        }
        // The running bool is set on entering a patrol. IDLE_PATROL clears it.
        mAnimator.SetBool(MOVE_ANIM, true);
    }

    void OnUpdatePatrol()
    {
        RotateTowardTarget();
    }

    void OnExitPatrol()
    {
        // Clears the random-position flag so rotation and movement go back to the knight.
        m_UseRandomPos = false;
    }

    void OnEnterRandomPos()
    {
        m_UseRandomPos = true;
        // Picks a random ground point within m_RandomPosPatrolRange and shifts it by the minimum
        // distance along (1,0,1). Example: a minimum of 2 shifts it by (2,0,2), about 2.83 units
        // diagonally. The result is then clamped to where the boss's collider fits in the arena.
        m_RandomPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject
            (
                m_LavariaCollider,
                CombatEnemyUtil.GetRandomZoneTarget(this, m_PatrolModeData.m_RandomPosPatrolRange, (int)LayerMaskConstants.GROUND, 0f) + m_PatrolModeData.m_MinDistanceOfKnightDuringPatrol * new Vector3(1, 0, 1),
                m_LavariaCollider.radius
            );
    }

    void OnUpdateRandomPos()
    {
        // Arrival uses the same m_MinDistanceOfKnightDuringPatrol threshold as the knight
        // approach.
        if (Vector3.Distance(m_RandomPosition, transform.position) < m_PatrolModeData.m_MinDistanceOfKnightDuringPatrol)
        {
            mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.IDLE_PATROL);
        }
        else
        {
            UpdateMove();
        }
    }

    void OnExitRandomPos()
    {
        m_UseRandomPos = false;
    }

    void OnEnterRunTowardKnight()
    {
        // If the boss already overlaps the knight, it goes back to PATROL to roll a new patrol.
        if (Vector3.Distance(m_Target.transform.position, transform.position) < m_LavariaCollider.radius)
        {
            mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.PATROL);
        }
    }

    void OnUpdateRunTowardKnight()
    {
        // Runs toward the knight until within m_MinDistanceOfKnightDuringPatrol, then waits in
        // place.
        if (Vector3.Distance(m_Target.transform.position, transform.position) < m_PatrolModeData.m_MinDistanceOfKnightDuringPatrol)
        {
            mStateMachine.SetState(LAVARIA_ULTIMATE_STATE.IDLE_PATROL);
        }
        else
        {
            UpdateMove();
        }
    }

    void OnExitRunTowardKnight()
    {
        m_UseRandomPos = false;
    }

    void OnEnterIdlePatrol()
    {
        m_IdlePatrolTimer = 0;
        // Movement stops immediately so the boss does not slide while waiting.
        m_RigidBody.velocity = Vector3.zero;
        mAnimator.SetBool(MOVE_ANIM, false);
    }

    void OnUpdateIdlePatrol()
    {
        m_IdlePatrolTimer += Time.deltaTime;
        // After m_IdlePatrolTime seconds the boss goes back to idle. Update ends the patrol
        // earlier if an attack becomes ready.
        if (m_IdlePatrolTimer > m_PatrolModeData.m_IdlePatrolTime)
        {
            GoIdle();
        }
        RotateTowardTarget();
    }

    /// <summary>
    /// True in any of the four patrol states. Update uses it to avoid re-entering PATROL and to
    /// leave patrol when an attack is ready.
    /// </summary>
    bool InPatrolMode()
    {
        return
            mStateMachine.CurrentState == (int)LAVARIA_ULTIMATE_STATE.PATROL ||
            mStateMachine.CurrentState == (int)LAVARIA_ULTIMATE_STATE.GO_TO_RANDOM_POS ||
            mStateMachine.CurrentState == (int)LAVARIA_ULTIMATE_STATE.RUN_TOWARD_KNIGHT ||
            mStateMachine.CurrentState == (int)LAVARIA_ULTIMATE_STATE.IDLE_PATROL;
    }
    #endregion
    #region Animations

    void PlayFootStepsSounds()
    {
        // No handle is kept for footsteps, so StopSounds cannot stop them.
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(FOOTSTEPS_SOUND);
    }

    #endregion

    #region ReceiveHit

    /// <summary>
    /// Switches invincibility and status immunity together, and moves the whole hierarchy between
    /// the ENEMY and CROWD_CONTROLLED_CHARACTER layers. SetElevation makes the boss invulnerable
    /// for the leap, and the fall and the cutscene cancel restore it.
    /// </summary>
    void SetVulnerable(bool aVulnerable)
    {
        if (aVulnerable)
        {
            IsInvincible = false;
            IsImmuneToStatusEffect = false;
            gameObject.SetLayerOnChildren(LayerConstants.ENEMY, true);
        }
        else
        {
            IsInvincible = true;
            IsImmuneToStatusEffect = true;
            gameObject.SetLayerOnChildren(LayerConstants.CROWD_CONTROLLED_CHARACTER, true);
        }
    }

    void RotateTowardTarget()
    {
        if (m_Target == null)
        {
            return;
        }

        // Only horizontal direction is used. The target is m_RandomPosition during a random patrol
        // and the knight otherwise.
        Vector3 direction = m_UseRandomPos ? m_RandomPosition - transform.position : m_Target.transform.position - transform.position;
        Quaternion directionQuat = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));

        bool isTossing = mStateMachine.CompareState(LAVARIA_ULTIMATE_STATE.TOSS_ATTACK_IN);
        // The toss attack has its own turn speed while charging the throw.
        float rotationSpeed = (isTossing) ? m_Data.m_TossAttackRotSpeed : m_Data.m_RotationSpeed;

        // Toward a random patrol point the boss snaps to face it. Otherwise it turns by at most
        // speed times deltaTime degrees per frame. Example: a speed of 180 at 0.02 s per frame
        // gives 3.6 degrees.
        transform.rotation = m_UseRandomPos ? directionQuat : Quaternion.RotateTowards(transform.rotation, directionQuat, rotationSpeed * Time.deltaTime);
    }

    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);
        // Phases are only checked while the index is in range and the boss still has health, so
        // the killing blow does not switch phase.
        if (m_CurrentPhase < m_Data.m_LavariaPhase.Length && HPPercentage > 0)
        {
            // Advances by one phase per hit, even when a single hit passes more than one
            // threshold. The clamp keeps the index on the last phase.
            if (HPPercentage <= m_Data.m_LavariaPhase[m_CurrentPhase].m_HealthPercPhaseEnd)
            {
                MonoSingleton<GameAudioManager>.Instance.PlayVO(RANDOM_QUOTE, VOType.SecondaryQueued);
                MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
                m_CurrentPhase++;
                m_CurrentPhase = Mathf.Clamp(m_CurrentPhase, 0, m_Data.m_LavariaPhase.Length - 1);
                SwitchPhase();
            }
        }
    }

    #endregion

    #region CamShake
    public override void Shake(float aDuration, float aDamping, float aIntensity)
    {
        // Don't call base to prevent camera shake
    }
    #endregion

    #region Collider
    /// <summary>
    /// Off means no gravity, a kinematic body and a disabled collider, so the scripted rise and air
    /// tracking can move the transform without physics pushing back. On restores all three for the
    /// fall.
    /// </summary>
    void SetCollider(bool aActive)
    {
        m_RigidBody.useGravity = aActive;
        m_RigidBody.isKinematic = !aActive;
        m_LavariaCollider.enabled = aActive;
    }
    #endregion
    
    #region FXStop

    protected void OnDestroy()
    {
        // Tears down pooled FX, sounds and stuns, and stops any camera shake before the base
        // cleanup.
        CancelAttackForCutscene();
        if (m_CombatCam != null)
        {
            m_CombatCam.StopCamShake();
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Releases the spin aura, faded or at once, then the weapon trails in the same mode.
    /// </summary>
    void StopSpinAttackFX(bool aFade)
    {
        if (m_SpinAuraFX != null)
        {
            if (aFade)
            {
                m_SpinAuraFX.FadeAndAddToPool(FADE_TIME_SPINATTACK);
            }
            else
            {
                m_SpinAuraFX.AddToPool();
            }
            m_SpinAuraFX = null;
        }
        RemoveWeaponTrail(aFade);
    }

    void StopTossAttackFX(bool aFade)
    {
        if (m_Weapon != null)
        {
            // Unsubscribes before pooling so the pooled weapon cannot call OnTossAnimReturn later.
            m_Weapon.OnReverseSequence -= OnTossAnimReturn;
            PlayingFX FX = m_Weapon.GetComponent<PlayingFX>();
            if (FX != null)
            {
                FX.AddToPool();
                FX = null;
            }
            m_Weapon = null;
        }

        if (m_TossAuraFX != null)
        {
            if (aFade)
            {
                m_TossAuraFX.FadeAndAddToPool(FADE_TIME_TOSSATTACK);
            }
            else
            {
                m_TossAuraFX.AddToPool();
            }
            m_TossAuraFX = null;
        }
        RemoveWeaponTrail(aFade);
    }

    /// <summary>
    /// Returns each fire ball to the pool and empties the tracking list.
    /// </summary>
    void StopIncinerateFX()
    {
        for (int i = 0; i < m_FireBalls.Count; i++)
        {
            PlayingFX fireBall = m_FireBalls[i];
            fireBall.AddToPool();
        }
        m_FireBalls.Clear();
    }

    void StopVenomBiteFX()
    {
        for (int i = 0; i < m_VenomBalls.Count; i++)
        {
            VenomBall venomBall = m_VenomBalls[i];
            TrajectoryPrediction trajectoryPrediction = venomBall.GetComponent<TrajectoryPrediction>();
            // Trajectory prediction is turned off before Kill. SpawnBalls turned it on when the
            // ball spawned.
            trajectoryPrediction.enabled = false;
            venomBall.Kill();
        }
        m_VenomBalls.Clear();
    }

    /// <summary>
    /// Pools and clears the aura, vortex and charge lists, in that order.
    /// </summary>
    void StopCommonRainFX()
    {
        for (int i = 0; i < m_CommonRainAttackAura.Count; i++)
        {
            PlayingFX Aura = m_CommonRainAttackAura[i];
            Aura.AddToPool();
        }
        m_CommonRainAttackAura.Clear();

        for (int i = 0; i < m_CommonRainAttackVortex.Count; i++)
        {
            PlayingFX Vortex = m_CommonRainAttackVortex[i];
            Vortex.AddToPool();
        }
        m_CommonRainAttackVortex.Clear();

        for (int i = 0; i < m_CommonRainAttackCharge.Count; i++)
        {
            PlayingFX Charge = m_CommonRainAttackCharge[i];
            Charge.AddToPool();
        }
        m_CommonRainAttackCharge.Clear();
    }

    void StopBeetleBombFx()
    {
        for (int i = 0; i < m_BeetleBombs.Count; i++)
        {
            PlayingFX Bomb = m_BeetleBombs[i];
            BeetleBomb beetleMono = Bomb.GetComponent<BeetleBomb>();
            // Unsubscribing first means a beetle that finishes after cleanup cannot decrement
            // m_NumberOfBeetleBombsLeft or start tracking.
            beetleMono.OnPowerDone -= BeetleDone;
            Bomb.AddToPool();
        }
        m_BeetleBombs.Clear();

        StopStunFX();
    }

    void StopStunFX()
    {
        if (m_StunnedFX != null)
        {
            m_StunnedFX.AddToPool();
            m_StunnedFX = null;
        }
    }

    void StopTargetFX()
    {
        if (m_TargetFX != null)
        {
            // ManageTarget grows the marker's scale, so it is reset before going back to the pool.
            m_TargetFX.transform.localScale = Vector3.one;
            m_TargetFX.AddToPool();
            m_TargetFX = null;
        }
    }

    void StopShieldFX()
    {
        // Only a shield that is still active is killed and pooled.
        if (m_ShieldOfAbsorbtion != null && m_ShieldOfAbsorbtion.gameObject.activeSelf)
        {
            m_ShieldScript.Kill();
            m_ShieldOfAbsorbtion.AddToPool();
            m_ShieldOfAbsorbtion = null;
        }
    }

    #endregion

    /// <summary>
    /// Stops attack FX at once without fades, along with the ball coroutines and spawned balls. It
    /// clears the rotation block, frees the controlled knight from a stun, restores physics,
    /// vulnerability and targetability, and stops the held sounds.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        StopSpinAttackFX(false);
        StopTossAttackFX(false);
        StopCoroutine(SpawnBalls(false));
        StopCoroutine(SpawnBalls(true));
        StopIncinerateFX();
        StopVenomBiteFX();
        StopCommonRainFX();
        StopBeetleBombFx();
        StopStunFX();
        StopTargetFX();
        StopShieldFX();
        m_RotationBlocked = false;
        KnightController knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        if (knight != null)
        {
            knight.RemoveStun();
        }
        SetCollider(true);
        SetVulnerable(true);
        SetTargetable(true);

        StopSounds();
    }

    /// <summary>
    /// Stops every sound whose handle is still held and nulls it. Handles already cleared by
    /// completion callbacks are skipped.
    /// </summary>
    void StopSounds()
    {
        if (m_MeleeSFX != null) { m_MeleeSFX.Stop(); m_MeleeSFX = null; }
        if (m_ChargeSFX != null) { m_ChargeSFX.Stop(); m_ChargeSFX = null; }
        if (m_ScreamSFX != null) { m_ScreamSFX.Stop(); m_ScreamSFX = null; }
        if (m_JumpSFX != null) { m_JumpSFX.Stop(); m_JumpSFX = null; }
        if (m_FallSFX != null) { m_FallSFX.Stop(); m_FallSFX = null; }
        if (m_TrowWeaponSFX != null) { m_TrowWeaponSFX.Stop(); m_TrowWeaponSFX = null; }
        if (m_PowerActivationSFX != null) { m_PowerActivationSFX.Stop(); m_PowerActivationSFX = null; }
        if (m_HitGroundSFX != null) { m_HitGroundSFX.Stop(); m_HitGroundSFX = null; }
    }

    /// <summary>
    /// Places aPosCount points round the boss at aAttackRange, each offset rotated 45 degrees more
    /// than the last and jittered by a random distance from aOffsetMin to aOffsetMax. It then sorts
    /// them farthest from the knight first, or shuffles them.
    /// </summary>
    List<Vector3> GetRandomArenaPos(int aPosCount, bool aSortByDistance, float aOffsetMin, float aOffsetMax, float aAttackRange, float aHeight)
    {
        List<Vector3> aRandomList = new List<Vector3>();

        Vector3 offset = transform.forward * aAttackRange;
        for (int i = 0; i < aPosCount; i++)
        {
            // The turn comes before the first point, so point one sits 45 degrees off forward.
            // Example: range 6 facing +Z gives an offset of about (4.24, 0, 4.24).
            offset = Quaternion.Euler(new Vector3(0f, SPAWNPOINTANGLE, 0f)) * offset;
            Vector2 randomRange = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(aOffsetMin, aOffsetMax);
            Vector3 pos = transform.position + offset + new Vector3(randomRange.x, 0, randomRange.y);

            // A point whose line from the boss hits the arena limit within the range is rejected.
            // The index steps back so another point is drawn, and the offset has already turned,
            // so the retry uses the next 45 degree direction.
            if (Physics.Raycast(this.transform.position, pos - this.transform.position, offset.magnitude, (int)LayerMaskConstants.ARENA_LIMIT))
            {
                i--;
            }
            else
            {
                pos.y += aHeight;
                aRandomList.Add(pos);
            }
        }

        if (aSortByDistance)
        {
            Vector3 knightPos = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
            // Descending order of squared distance to the knight, so the farthest point comes
            // first.
            aRandomList.Sort(delegate(Vector3 x, Vector3 y)
            {
                if (Vector3.SqrMagnitude(x - knightPos) > Vector3.SqrMagnitude(y - knightPos))
                {
                    return -1;
                }
                return 1;
            });
        }
        else
        {
            Shuffle(aRandomList);
        }

        return aRandomList;
    }

    /// <summary>
    /// Fisher-Yates style shuffle. Walking n down from the end, each slot swaps with a random index
    /// below n, and the last slot filled is index 0.
    /// </summary>
    void Shuffle(IList<Vector3> list)
    {
        int n = list.Count;
        System.Random rnd = new System.Random();
        while (n > 1)
        {
            int k = (rnd.Next(0, n) % n);
            n--;
            Vector3 value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

}
