/*
 * Drives a sheep that keeps within a distance band around the Fortrex: Idle switches to
 * FollowFortrex when too far or RunFromFortrex when too near, and both return to Idle once inside
 * the band. Init must run after spawning, since it sets the Fortrex the helpers read, starts an
 * invincibility period and attaches the sparkle FX. Touching the Fortrex horizontally forces the
 * Shear state, which spawns reward loot and destroys the sheep two seconds later, reporting the
 * catch to GoldenSheepManager.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class GoldenSheep : WorldSheep
{
    // Tweakables
    public float m_MinimumSafeDistance = 225.0f;
    /// <summary>
    /// Both bounds are compared directly with the inherited m_SqrDistanceFromFortrex; if that holds
    /// a squared distance, 225 and 625 mean 15 and 25 units.
    /// </summary>
    public float m_MaximumSafeDistance = 625.0f;

    public float m_FollowFortrexSpeed = 550.0f;
    /// <summary>
    /// The run speed applies only once invincibility has ended; before that RunFromFortrex moves at
    /// m_FollowFortrexSpeed.
    /// </summary>
    public float m_RunFromFortrexSpeed = 250.0f;

    /// <summary>
    /// Seconds after Init during which OnShearColliderEnter ignores contacts; it also selects the
    /// speed in OnUpdateRunFromFortrex.
    /// </summary>
    public float m_invincibleTime = 5.5f;

    public int m_MemoryBitCap = 1500;

    public Transform m_SparkleParent;
    public RData m_GoldenSheepVFXRData;
    private PlayingFX m_GoldenSheepVFX;

    private FortrexController m_Fortrex;

    private bool m_IsInvincible;
    private float m_InvincibleTimer;

    /// <summary>
    /// Set once shearing really starts, so Update stops forcing the Shear state every frame while
    /// the sheep still overlaps the Fortrex.
    /// </summary>
    private bool m_BeingSheared;

    protected const string GOLDEN_SHEEP_SHEAR_SOUND = "SheepShear";
    private const string GOLDEN_SHEEP_EXPLOSION = "GoldenSheepMemoryBits_SFX";

    // Segment in the code where the klick behaviour is left if one of these screens is in focus.
    public List<EScreen> m_ScreenShearCanceler = new List<EScreen>()
    {
        EScreen.QuestMenu, EScreen.ShopUIScreen, EScreen.WorldMinimap
    };

    protected enum eGoldenSheepState
    {
        FollowFortrex = 7,
        RunFromFortrex,
    };

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Called by GoldenSheepManager right after instantiation; until it runs m_Fortrex is null, and
    /// LookAtFortrex and LookAwayFromFortrex dereference it.
    /// </summary>
    public void Init(FortrexController aFortrex)
    {
        m_Fortrex = aFortrex;

        m_IsInvincible = true;
        m_InvincibleTimer = 0.0f;

        m_BeingSheared = false;

        AddSparkleVFX();
    }

    protected override void AddStateMachineStates()
    {
        base.AddStateMachineStates();

        m_StateMachine.AddState(eGoldenSheepState.FollowFortrex, StateMachineGame.TypeActionState.OnEnter, OnEnterFollowFortrex);
        m_StateMachine.AddState(eGoldenSheepState.FollowFortrex, StateMachineGame.TypeActionState.Update, OnUpdateFollowFortrex);
        m_StateMachine.AddState(eGoldenSheepState.FollowFortrex, StateMachineGame.TypeActionState.OnExit, OnExitFollowFortrex);

        m_StateMachine.AddState(eGoldenSheepState.RunFromFortrex, StateMachineGame.TypeActionState.OnEnter, OnEnterRunFromFortrex);
        m_StateMachine.AddState(eGoldenSheepState.RunFromFortrex, StateMachineGame.TypeActionState.Update, OnUpdateRunFromFortrex);
        m_StateMachine.AddState(eGoldenSheepState.RunFromFortrex, StateMachineGame.TypeActionState.OnExit, OnExitRunFromFortrex);
    }

    protected override void GotoInitialState()
    {
        m_StateMachine.SetState(eSheepState.Idle);
    }

    protected override void Update()
    {
        base.Update();

        InvincibilityTimer();

        // This path sets Shear without consulting m_IsInvincible, unlike OnShearColliderEnter.
        if (!m_BeingSheared && IsOverlappingFortrex())
        {
            m_StateMachine.SetState(eSheepState.Shear);
        }
    }

    /// <summary>
    /// Heights are zeroed so only horizontal separation counts; a squared distance under 1 means
    /// within one unit, e.g. an offset of (0.6, 5, 0.6) gives 0.72 and overlaps.
    /// </summary>
    private bool IsOverlappingFortrex()
    {
        if (m_Fortrex)
        {
            Vector3 sheepPosition = transform.position;
            sheepPosition.y = 0.0f;

            Vector3 fortrexPosition = m_Fortrex.transform.position;
            fortrexPosition.y = 0.0f;

            float sqrDistance = (fortrexPosition - sheepPosition).sqrMagnitude;
            bool isOverlapping = (sqrDistance < 1.0f);
            return isOverlapping;
        }
        return false;
    }


    private void InvincibilityTimer()
    {
        // The flag clears on the first frame the accumulated time exceeds m_invincibleTime; the
        // timer keeps counting afterwards and only Init resets it.
        if (m_InvincibleTimer > m_invincibleTime)
        {
            m_IsInvincible = false;
        }

        m_InvincibleTimer += Time.deltaTime;
    }

    #region Idle
    protected override void OnEnterIdle()
    {
    }

    protected override void OnUpdateIdle()
    {
        LookAtFortrex();
        SelectFortrexRelatedBehaviour();
    }

    protected override void OnExitIdle()
    {

    }

    /// <summary>
    /// Between the bounds, or exactly on one, neither test passes and the sheep stays Idle.
    /// </summary>
    private void SelectFortrexRelatedBehaviour()
    {
        if (IsFartherThanSafeZone())
        {
            m_StateMachine.SetState(eGoldenSheepState.FollowFortrex);
            return;
        }

        if (IsCloserThanSafeZone())
        {
            m_StateMachine.SetState(eGoldenSheepState.RunFromFortrex);
            return;
        }
    }

    #endregion

    #region RunFromFortrex
    private void OnEnterRunFromFortrex()
    {
        
    }

    void OnUpdateRunFromFortrex()
    {
        LookAwayFromFortrex();
        // With the defaults, the sheep flees at 550 for the first 5.5 seconds after Init and at
        // 250 afterwards.
        UpdateMove(m_InvincibleTimer > m_invincibleTime ? m_RunFromFortrexSpeed : m_FollowFortrexSpeed);
        IdleIfSafe();
    }

    private void OnExitRunFromFortrex()
    {
        
    }
    #endregion

    #region FollowFortrex
    private void OnEnterFollowFortrex()
    {
        
    }

    private void OnUpdateFollowFortrex()
    {
        LookAtFortrex();
        UpdateMove(m_FollowFortrexSpeed);
        IdleIfSafe();
    }

    private void OnExitFollowFortrex()
    {
        
    }
    #endregion

    /// <summary>
    /// Empty override, so the base class's reaction to the Fortrex does not run for this sheep.
    /// </summary>
    protected override void FearFortrex()
    {

    }

    #region Sheep Shearing
    protected override void OnEnterShear()
    {
        // If any listed screen is open, the method returns before setting m_BeingSheared or
        // calling the base, so no reward spawns and Update requests Shear again while overlapping.
        for (int i = 0; i < m_ScreenShearCanceler.Count; i++)
        {
            if (MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.GetValue(m_ScreenShearCanceler[i]).m_Screen))
            {
                // get outta here
                return;
            }
        }

        // Set before the rewards and the delayed destroy so later frames do not start a second
        // shear.
        m_BeingSheared = true;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(GOLDEN_SHEEP_EXPLOSION);
        MonoSingleton<LootManager>.Instance.SpawnGoldenSheepRewards(m_MemoryBitCap, transform.position);
        // Invoked by name after two seconds; the string must match the method name.
        Invoke("DestroyGoldenSheep", 2.0f);
        base.OnEnterShear();
    }

    protected override void OnExitShear()
    {
        m_WoolExplosion = null;

        m_Mesh.enabled = true;

        if (m_ShearSound != null)
        {
            m_ShearSound.Stop();
            m_ShearSound = null;
        }
    }

    protected override void PlaySheepShearSound()
    {
        if (IsAudioLoaded())
        {
            m_ShearSound = MonoSingleton<GameAudioManager>.Instance.Play2DSound(GOLDEN_SHEEP_SHEAR_SOUND);
        }
    }

    protected override void PlayShearingFX()
    {
        m_WoolExplosion = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOLDEN_SHEEP_EXPLOSION, Vector3.zero, Vector3.zero, 2.0f, "Map");
        PlaceShearingFX();
    }

    protected override void OnShearColliderEnter (GameObject aCollider)
    {
        if (m_IsInvincible)
            return;

        base.OnShearColliderEnter(aCollider);
    }
    #endregion

    private void AddSparkleVFX()
    {
        // m_SparkleParent must be assigned; the FX is spawned at it and parented to it so it moves
        // with it.
        m_GoldenSheepVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_GoldenSheepVFXRData, m_SparkleParent.position, Vector3.zero, 0.0f, "Map");
        m_GoldenSheepVFX.transform.SetParent(m_SparkleParent);
    }

    private void RemoveSparkleVFX()
    {
        if( m_GoldenSheepVFX != null )
        {
            m_GoldenSheepVFX.AddToPool();
        }
    }

    #region Utilities
    private void LookAtFortrex()
    {
        Vector3 fortrexPos = m_Fortrex.transform.position;
        fortrexPos.y = transform.position.y;
        transform.LookAt(fortrexPos);
    }

    private void LookAwayFromFortrex()
    {
        Vector3 toFortrex = m_Fortrex.transform.position - transform.position;
        toFortrex.y = 0.0f;
        toFortrex.Normalize();

        Vector3 posToLook = transform.position + -toFortrex;
        transform.LookAt(posToLook);
    }

    private void IdleIfSafe()
    {
        // The bounds are strict: a distance exactly at 225 or 625 keeps the current follow or run
        // state.
        if (IsInSafeZone())
        {
            m_StateMachine.SetState(eSheepState.Idle);
        }
    }

    private bool IsInSafeZone()
    {
        return (m_SqrDistanceFromFortrex > m_MinimumSafeDistance
            && m_SqrDistanceFromFortrex < m_MaximumSafeDistance);
    }

    private bool IsFartherThanSafeZone()
    {
        return (m_SqrDistanceFromFortrex > m_MaximumSafeDistance);
    }

    private bool IsCloserThanSafeZone()
    {
        return (m_SqrDistanceFromFortrex < m_MinimumSafeDistance);
    }
    #endregion

    private void DestroyGoldenSheep()
    {
        // Analytics first, then the sparkle goes back to the pool, then the manager clears its
        // active flag and restarts its timer, and only then is the object destroyed.
        MonoSingleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEvent.GoldenSheepSheared);
        RemoveSparkleVFX();
        MonoSingleton<GoldenSheepManager>.Instance.GoldenSheepCaught();
        Destroy(gameObject);
    }
}
