/*
 * Runs one combat scene as a singleton. It builds the combat camera, plays the intro and an
 * optional cutscene, spawns the player's party, and hands control between party slots 0 and 1. It
 * ends the fight into the result, power collection or world map scene. LoadingCompleted needs
 * SetIntroSequence and SetMissionData to have run first, because it plays mIntroSequence at once
 * and reads mMissionData. From there the intro callbacks chain KnightSelectionFinish,
 * FortrexIntro, OnFortrexIntroEnd and PreBattleSequence. Enemies, allies, decoys and knights are
 * kept in lists here; the pause, visibility and retarget loops walk them, and other systems read
 * them through read-only views.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

/// <summary>
/// Singleton that owns per-fight state. PrepareForScene resets most of that state at the start of a
/// scene, and UnloadFight clears it when the fight is left; both must be called for one scene not
/// to leak knights or enemies into the next.
/// </summary>
public class CombatManager : MonoSingleton<CombatManager>
{

	#region Constants
	
	/// <summary>
	/// Navigate-camera settings for mech and arena mech missions, applied by SetCameraPosFromData.
	/// </summary>
	private const float CAM_MECH_NAVIGATE_FOV = 60.0f;
	private const float CAM_MECH_ROT_SPEED = 45.0f;
	/// <summary>
	/// Navigate-camera settings for knight missions. SetCameraPosFromData chooses between these and
	/// the mech values.
	/// </summary>
	private const float CAM_KNIGHT_NAVIGATE_FOV = 70.0f;
	private const float CAM_KNIGHT_NAVIGATE_Z_MAX = 14.0f;
	private const float CAM_KNIGHT_ROT_SPEED = 2.0f;

	private const int TUTORIAL_STEP_TO_BLOCK = 2;

	/// <summary>
	/// Far clip distance forced on the combat camera when QualityManager reports the Fastest
	/// quality level.
	/// </summary>
	private const float LOW_END_FAR_CLIP = 100.0f;

	/// <summary>
	/// Probe radius around a KO position used by GetKnightSafeSpawnPosition; it also sets that
	/// method's minimum push distance of 1.0 (this radius minus 0.5).
	/// </summary>
	private const float MIN_SPAWN_RADIUS = 1.5f;

	private const int LAST_MISSION_IN_2017_ID = 65;
	private const int MISSION_2_1_ID = 4;

	#endregion // Constants




	#region Public Variables

	/// <summary>
	/// Holds a prefab reference until Init replaces it with a hidden instance parented to this
	/// manager.
	/// </summary>
	public GameObject m_PowerFocusCam;

	/// <summary>
	/// Camera follow targets whose position offsets are rewritten per mission type by
	/// SetCameraPosFromData and, for the combat-zone and navigate targets, by SetComboCastingCam.
	/// </summary>
	public CamFollowTarget m_StartCamera;
	public CamFollowTarget m_CameraCombatZone;
	public CamFollowTarget m_CameraNavigate;

    public float m_FirstTransitionDuration;
	public float m_SwitchKnightsTransitionDuration;
    public float m_StartCombatTransitionDuration;
	public float m_EndCombatTransitionDuration;

	public PhysicMaterial m_GroundPhysMat;
	public  RData m_TryItNowMissionData;


	/// <summary>
	/// Shared offset given to both the combat-zone and navigate cameras while a combo cast is
	/// active.
	/// </summary>
	private Vector3 m_ComboCastCombatCamPos = new Vector3(0.0f, 11.0f, 11.0f);

	/// <summary>
	/// Knight-mission camera offsets. SetComboCastingCam restores the combat and navigate values
	/// from this set when casting stops on a knight mission.
	/// </summary>
	private Vector3 m_KnightStartCamPos = new Vector3(0.0f, 3.9f, 11.2f);
    private Vector3 m_KnightCombatCamPos = new Vector3(0.0f, 11.0f, 10.6f);
    private Vector3 m_KnightNavigateCamPos = new Vector3(0.0f, 3.0f, 9.0f);
	
	/// <summary>
	/// Mech-mission camera offsets, restored the same way for mech and arena mech missions.
	/// </summary>
	private Vector3 m_MechStartCamPos = new Vector3(6.0f, 6.0f, 8.0f);
    private Vector3 m_MechCombatCamPos = new Vector3(0.0f, 19.0f, 11.0f);
    private Vector3 m_MechNavigateCamPos = new Vector3(6.0f, 6.0f, 8.0f);
	
	public bool m_IsExiting;
	
	public GameObject m_WallCollider;	

    /// <summary>
    /// Set to true by ShowWinScreen. Nothing in this class clears it.
    /// </summary>
    public bool m_IsComingFromBattle;

    /// <summary>
    /// Cutscene played before the first knight spawns. OnFortrexIntroEnd sets it to ECutscene.None,
    /// so a later FortrexIntro call in the same fight skips straight to the end handler.
    /// </summary>
    public ECutscene m_FortrexIntro;    
    /// <summary>
    /// Root object of the intro cutscene loader. It is destroyed by DestroyIntroFortrexGameObject
    /// on reaching the first battle or on UnloadFight.
    /// </summary>
    GameObject m_IntroFortrexGO;
	
	#endregion // Public Variables


	
	#region Private Variables
	
    /// <summary>
    /// Created by LoadingCompleted from the Combat/CombatCamera resource. It stays null before
    /// then, so camera shakes and follow moves are ignored until that point.
    /// </summary>
    private CombatCamera m_CombatCamera;
    private Camera m_Camera;
    private GameObject m_CameraTarget;

    CombatHUD mCombatHUD;
	MechCombatHUD mMechCombatHUD;

	VirtualJoystickScreen m_VirtualJoystickScreen;
	PauseScreen m_PauseScreen;

    private ChallengeReminderNotification m_ChallengeReminderNotification;

	// Intro
    private AbstractIntroSequence mIntroSequence;

	// Combat data
    private ReadOnlyCollection<EKnightType> mPlayerSpawnOrder;
    /// <summary>
    /// Index of the controlled entry in both mKnightList and mPlayerSpawnOrder. Switch code only
    /// ever flips it between 0 and 1.
    /// </summary>
    private int mControlledKnightIndex = 0;
	private MissionData mMissionData;
    /// <summary>
    /// Decremented-start counter. PrepareForScene sets it to -1 and SetMissionData adds one per
    /// zone with a fight.
    /// </summary>
    private int mFightLeft = -1;
    private int m_MemoryBitsEarned = 0;

	// BattleEvent data
    private RData mBattleEventData;
    /// <summary>
    /// Non-null while a mission event runs. UpdateKnightSpawn leaves input off for a newly spawned
    /// knight while it is set.
    /// </summary>
    private MissionEvent mCurrentBattleEvent;
	
	// Pause
    private bool mGameIsPaused;
    /// <summary>
    /// Set by PauseBattle and cleared by ResumeBattle, independently of the game pause flag above.
    /// </summary>
    private bool mBattleIsPaused;

    // This variable is set when player select knight in Navigate mode.
    // To prevent cheating when select KO knight. But it is set when spawning only.
    // So, next time power's selected, it kill the knight directly
    private bool m_CanSpawnNextKnight = true;
    // to manage specific condition case like leave battle in navigage mode
	private bool m_HasOneKnigthKO;
    // to keep track of win/loose when player leave the challenge mode and won't go Resultscreen
    private bool m_CombatWon;

    /// <summary>
    /// Level root whose scale UnloadFight resets to one for inverse scenes before dropping the
    /// reference.
    /// </summary>
    public GameObject m_LevelContent;
    public GameObject levelLoaderGo;
    public GameObject m_AutoRunBot;

    //Event
    public event System.Action OnKnightKo;
    public event System.Action OnFortrexAnimBegin;
    public event System.Action OnFortrexAnimCompleted;
    public event System.Action OnIntroAnimCompleted;
    public event System.Action OnKnightSelected;
    public event System.Action OnTutorialBattleFightLost;
    public event System.Action OnCombatWin;
    public event System.Action OnBattleEventDone;
    public event System.Action GamePaused;
    public event System.Action GameResumed;

    /// <summary>
    /// Preset shakes passed to the camera by SmallCameraShake, MediumCameraShake and
    /// BigCameraShake.
    /// </summary>
    CamShake m_SmallCamShake = new CamShake(0.25f, 30.0f, 0.97f);
    CamShake m_MediumCamShake = new CamShake(0.4f, 90.0f, 0.97f);
    CamShake m_BigCamShake = new CamShake(0.7f, 100.0f, 0.97f);
	
	/// <summary>
	/// The global list holds every registered enemy, while the combat-zone list holds only those
	/// registered for the current zone. Pause and retarget loops use the zone list; visibility and
	/// pool returns use the global list.
	/// </summary>
	List<CharacterController> mGlobalEnemyList = new List<CharacterController>();
	List<CharacterController> mCombatZoneEnemyList = new List<CharacterController>();
	List<CharacterController> m_AllyList = new List<CharacterController>();    
	/// <summary>
	/// Knights in the order SpawnKnight(EKnightType) created them, which is the party order minus
	/// None entries.
	/// </summary>
	List<KnightController> mKnightList = new List<KnightController>();
	List<HitableObject> mDecoyList = new List<HitableObject>();

    public RData m_MagicFluff;

    public RData m_AvaNPCRData;

    List<GameObject> mCombatZoneList = new List<GameObject>();

	#endregion // Private Variables
	
	#region Knight Switch Variables
	private FxKnightSwitch m_KnightSwitchIn;
	private PlayingFX m_KnightSwitchInImpact;
	private FxKnightSwitch m_KnightSwitchOut;
	
	/// <summary>
	/// Handle of the running switch coroutine: first UpdateSwapKnights, then UpdateKnightSpawn. It
	/// is non-null exactly while IsSwitchingKnight reports true.
	/// </summary>
	private Coroutine m_SwitchKnightFlowCoroutine;

	#endregion // Knight Switch Variables



    #region Boss Variables

    /// <summary>
    /// Boss phase counter. InitCurrentBossPhase sets it to STARTING_BOSS_PHASE, and SwitchBossPhase
    /// adds one each call with no upper bound.
    /// </summary>
    private int m_CurrentBossPhase;
    private const int STARTING_BOSS_PHASE = 0;

    #endregion // BossVariables


    #region Code
    public void				InitCurrentBossPhase()
    {
        m_CurrentBossPhase = STARTING_BOSS_PHASE;
    }

    public void				SwitchBossPhase()
    {
        m_CurrentBossPhase++;
    }

	protected override void Init()
	{
        // The serialized prefab field is overwritten with its own instance, so a second Init would
        // clone that instance rather than the prefab.
        m_PowerFocusCam = Instantiate(m_PowerFocusCam, transform.position, Quaternion.identity);
		m_PowerFocusCam.transform.SetParent(transform);
		m_PowerFocusCam.SetActive(false);
	}

	public void				Initialize()
	{
	}

    //Reset variables from previous scene
	public void 				PrepareForScene()
    {
        // Stops switch, spawn and end-of-fight coroutines left over from the previous scene, so
        // they cannot touch the fields reset below.
        StopAllCoroutines();

		mCombatHUD = null;
		mMechCombatHUD = null;
		m_VirtualJoystickScreen = null;
		m_PauseScreen = null;
		mIntroSequence = null;

		// Fresh list instances rather than Clear: read-only views handed out earlier keep wrapping
		// the old lists, not the new fight's.
		mGlobalEnemyList = new List<CharacterController>();	
		mCombatZoneEnemyList = new List<CharacterController>();
		mKnightList = new List<KnightController>();
		mDecoyList = new List<HitableObject>();


        mPlayerSpawnOrder = null;
        mMissionData = null;
        mCombatZoneList = new List<GameObject>();
        mFightLeft = -1;
        m_MemoryBitsEarned = 0;

        mBattleEventData = null;
        mCurrentBattleEvent = null;

        mGameIsPaused   = false;
        mBattleIsPaused = false;
        m_CanSpawnNextKnight = true;
        m_HasOneKnigthKO = false;
        mControlledKnightIndex = 0;

        m_IsExiting         = false;

        m_SwitchKnightFlowCoroutine = null;

        // The damage-FX widget screen is shown for every combat scene as part of the reset.
        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CombatDamageFX);
	}

	public void LoadingCompleted()
	{

		// The camera is built only now, so every call that checks m_CombatCamera for null does
		// nothing before loading completes.
		GameObject combatCameraGo = Instantiate(Resources.Load("Combat/CombatCamera")) as GameObject;
        m_CombatCamera = combatCameraGo.GetComponent<CombatCamera>();
		m_Camera = m_CombatCamera.GetComponentInChildren<Camera>();
        // Cleared pixels beyond the far plane take the fog colour, matching fogged geometry.
        m_Camera.backgroundColor = RenderSettings.fogColor;

        // Force the far clip plane in low quality
        if (MonoSingleton<QualityManager>.Instance.CurrentQuality == (int)EQualitySettings.Fastest)
        {
            m_Camera.farClipPlane = LOW_END_FAR_CLIP;
        }
		
		// The loading transition is hidden before the intro plays, so the intro is visible from
		// its first frame.
		MonoSingleton<LoadingTransitionManager>.Instance.HideTransition();
		
		// Subscribing before Play keeps the handler attached whenever the pre-spawn part of the
		// intro finishes.
		mIntroSequence.OnPreKnightSpawnSequenceDone += OnPreKnightSpawnSequenceDone;
		mIntroSequence.Play();

		// Arena mech missions use the mech camera offsets as well.
		bool isMechLevel = (MechUtil.IsMechMission(mMissionData) || MechUtil.IsArenaMechMission(mMissionData));

		SetCameraPosFromData(isMechLevel);

		// Invincible knight for the Forbidden Power intro scene
		if (mMissionData.m_Scene == EScene.TryPower)
		{
			GetControlledKnight().IsInvincible = true;
		}

        // Only MECH_FORBIDDEN battles load the extra camera effect.
        if (MissionData.BattleType == EBattleType.MECH_FORBIDDEN)
        {
            LoadCameraMagicFluff();
        }

        // Listeners learn the intro has begun right after Play was called on the intro sequence.
        if (OnFortrexAnimBegin != null)
		{
			OnFortrexAnimBegin();
		}
	}

    /// <summary>
    /// Loads the m_MagicFluff asset, instantiates it, then disposes the asset handle. The instance
    /// goes to the combat camera together with the level loader's own setting. Nothing happens when
    /// levelLoaderGo has no LevelLoader.
    /// </summary>
    void LoadCameraMagicFluff()
    {
        LevelLoader levelLoader = CombatManager.Instance.levelLoaderGo.GetComponent<LevelLoader>();

        if (levelLoader != null)
        {
            m_MagicFluff.Load();
            var magicFluffGo = Instantiate(m_MagicFluff.target) as GameObject;
            m_MagicFluff.Dispose();

            if (magicFluffGo)
            {
                m_CombatCamera.SetMagicFluff(magicFluffGo, levelLoader.m_MagicFluff);

            }
        }
    }

	/// <summary>
	/// Writes start, combat-zone and navigate offsets plus the navigate FOV and rotation speed.
	/// Only the navigate target gets the FOV and rotation changes; the other two targets keep
	/// theirs.
	/// </summary>
	public void SetCameraPosFromData(bool aIsMechMission)
	{
		// Set camera position offset depending on the mission
		if (aIsMechMission)
		{
			m_StartCamera.m_Pos.m_Offset = m_MechStartCamPos;
			m_CameraCombatZone.m_Pos.m_Offset = m_MechCombatCamPos;
			m_CameraNavigate.m_Pos.m_Offset = m_MechNavigateCamPos;
			
			m_CameraNavigate.m_Pos.FOV = CAM_MECH_NAVIGATE_FOV;
			m_CameraNavigate.m_Ori.m_RotMaxSpeed = CAM_MECH_ROT_SPEED;
		}
		else
		{
			m_StartCamera.m_Pos.m_Offset = m_KnightStartCamPos;
			m_CameraCombatZone.m_Pos.m_Offset = m_KnightCombatCamPos;
			m_CameraNavigate.m_Pos.m_Offset = m_KnightNavigateCamPos;
			
			m_CameraNavigate.m_Pos.FOV = CAM_KNIGHT_NAVIGATE_FOV;
			m_CameraNavigate.m_Ori.m_RotMaxSpeed = CAM_KNIGHT_ROT_SPEED;
		}
	}

    /// <summary>
    /// Modify camera position when using combo cast power.
    /// </summary>
    public void SetComboCastingCam(bool aIsCasting)
    {
        // We need to use the gizmo to Reset Camera Position with event to fix Camera Position
        CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // On true, both the combat-zone and navigate offsets switch to m_ComboCastCombatCamPos. On
        // false, each gets its mission-type value back. The start camera offset is left alone
        // either way.
        if (aIsCasting)
        {
            if (combatZone)
            {
                combatZone.StartComboCamera();
            }

                m_CameraCombatZone.m_Pos.m_Offset = m_ComboCastCombatCamPos;
            m_CameraNavigate.m_Pos.m_Offset = m_ComboCastCombatCamPos;
        }
        else
        {
            if (combatZone)
            {
                combatZone.StopComboCamera();
            }

            // The offsets matching the mission type are restored.
            bool lIsMechLevel = (MechUtil.IsMechMission(mMissionData) || MechUtil.IsArenaMechMission(mMissionData));
            // The same mech test as LoadingCompleted, so casting ends with the same offsets the
            // mission began with.
            m_CameraCombatZone.m_Pos.m_Offset = lIsMechLevel ? m_MechCombatCamPos : m_KnightCombatCamPos;
            m_CameraNavigate.m_Pos.m_Offset = lIsMechLevel ? m_MechNavigateCamPos : m_KnightNavigateCamPos;
        }
	}

	/// <summary>
	/// Runs once per intro: it unsubscribes itself before spawning the party setup.
	/// </summary>
	private void OnPreKnightSpawnSequenceDone()
    {
		mIntroSequence.OnPreKnightSpawnSequenceDone -= OnPreKnightSpawnSequenceDone;

		KnightSelectionFinish();
		
		if (OnFortrexAnimCompleted != null)
		{
			OnFortrexAnimCompleted();
		}
	}


	/// <summary>
	/// Takes the party from ProgressionManager and builds a pooled controller for each non-None
	/// entry. It then starts FortrexIntro. The analytics call reads party slots 0 and 1, so the
	/// party collection must have at least two entries, even if one is None.
	/// </summary>
	public void KnightSelectionFinish()
	{
		// Copy of selected knights
		mPlayerSpawnOrder = MonoSingleton<ProgressionManager>.Instance.GetParty();
		// Started as a coroutine and not waited on, so knight setup continues in the same frame.
		StartCoroutine(ApplicationManager.UnloadUnusedAssets());
		
		for (int lIterator = 0; lIterator < mPlayerSpawnOrder.Count; ++lIterator)
		{
			if (mPlayerSpawnOrder[lIterator] != EKnightType.None)
			{
				SetupSelectedKnight(mPlayerSpawnOrder[lIterator]);
			}
		}
		
		FortrexIntro();

        // The challenge rarity falls back to COMMON when the challenge list is null, empty, or has
        // a null first entry.
        AnalyticsManager.BattleAnalytics.StartBattle(MissionData.name, mPlayerSpawnOrder[0], mPlayerSpawnOrder[1], MissionData.BattleType, mMissionData.m_IsRandomBattle, (mMissionData.m_ChallengeDataList != null && mMissionData.m_ChallengeDataList.Length > 0 && mMissionData.m_ChallengeDataList[0] != null) ? mMissionData.m_ChallengeDataList[0].m_Rarity : EChallengeRarity.COMMON);
	}

    /// <summary>
    /// Reached either directly from FortrexIntro, with a null loader, or as the cutscene's finish
    /// callback. It restores the camera and HUDs hidden for the cutscene, spawns party slot 0 at
    /// the intro start point and starts the move-knights step.
    /// </summary>
    private void OnFortrexIntroEnd(CutsceneLoader aCutsceneLoader = null)
    {
        // Re-enables the lens and background that PlayFortrexIntro turned off; on the direct path
        // they were never off.
        m_CombatCamera.m_Lens.gameObject.SetActive(true);
        m_CombatCamera.m_BGRenderer.gameObject.SetActive(true);

        // Boss gauntlet fights set a 250 far clip. This applies after, and overrides, the
        // low-quality value set in LoadingCompleted.
        if(MissionData.BattleType == EBattleType.BOSS_GAUNTLET)
        {
            m_CombatCamera.m_Lens.GetComponent<Camera>().farClipPlane = 250.0f;
        }

        // Only the cutscene path has a loader to unhook and unload.
        if (aCutsceneLoader != null)
        {
            aCutsceneLoader.m_OnCutsceneFinished -= OnFortrexIntroEnd;
            MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(aCutsceneLoader);
        }

        m_FortrexIntro = ECutscene.None;

        bool lIsForbiddenMission = (mMissionData.m_Scene == EScene.TryPower || mMissionData.m_Scene == EScene.TryPowerMech);

        // Same test as in FortrexIntro, which fetched m_ChallengeReminderNotification only when it
        // held. So the reference is set whenever this branch runs.
        if (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE && MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION && !lIsForbiddenMission)
        {
            m_ChallengeReminderNotification.gameObject.SetActive(true);
        }

        // HUDs hidden by FortrexIntro are shown now and their raycasters enabled, so input reaches
        // them only after the intro.
        mCombatHUD.gameObject.SetActive(true);
        mCombatHUD.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;

        if (mMechCombatHUD != null)
        {
            mMechCombatHUD.gameObject.SetActive(true);
            mMechCombatHUD.m_GraphicRaycaster.enabled = true;
        }

        if (MonoSingleton<OptionsManager>.Instance.VirtualJoystickActivated())
        {
            m_VirtualJoystickScreen.gameObject.SetActive(true);
            m_VirtualJoystickScreen.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        }

        // The first spawned knight is always party slot 0.
        mControlledKnightIndex = 0;
        SpawnKnight(mPlayerSpawnOrder[mControlledKnightIndex], mIntroSequence.KnightStartPos.position);

        // Tells the spawn manager loading is done only after the first knight exists.
        MonoSingleton<EnemySpawnManager>.Instance.LoadingDone();

        // Start "Move Knights" step
        mIntroSequence.PlayMoveKnights();
        // Hooks the completion of the move-knights step, which leads to PreBattleSequence.
        mIntroSequence.OnSequenceCompleted += OnInitializationSequenceDone;

        // Bind event listener to start the fortrex animation
        if (OnKnightSelected != null)
        {
            OnKnightSelected();
        }
    }

	/// <summary>
	/// Fetches the combat, mech, pause, challenge reminder and joystick screens and hides each of
	/// them until OnFortrexIntroEnd. It then either plays the intro cutscene or calls the end
	/// handler directly. The pause button stays disabled until PreBattleSequence enables it.
	/// </summary>
	private void FortrexIntro()
	{    
        mCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD;
        mCombatHUD.gameObject.SetActive(false);
        mCombatHUD.DisablePauseButton();

        // The mech HUD is fetched for both mech and arena mech missions; the power HUD is hidden
        // in both.
        if (IsCurrentMissionMech() || MechUtil.IsArenaMechMission(mMissionData))
        {
            mMechCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MechCombatHud].m_Screen) as MechCombatHUD;
            mMechCombatHUD.gameObject.SetActive(false);

            mCombatHUD.PowerHUD.gameObject.SetActive(false);
        }

        // In mech missions, arena variants hide the knight and boss life bars and the loot
        // display, and show the arena panel with its canvas at alpha 0.
        if (MechUtil.IsMechMission(mMissionData))
        {
            mCombatHUD.CurrentKnightLifeBar.gameObject.SetActive(!MechUtil.IsArenaMechMission(mMissionData));
            mCombatHUD.CurrentBossLifeBar.gameObject.SetActive(!MechUtil.IsArenaMechMission(mMissionData));
            mCombatHUD.m_LootObject.gameObject.SetActive(!MechUtil.IsArenaMechMission(mMissionData));

            mMechCombatHUD.m_ArenaPanel.gameObject.SetActive(MechUtil.IsArenaMechMission(mMissionData));
            mMechCombatHUD.m_ArenaPanelCanvas.alpha = 0.0f;
        }

        m_PauseScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PauseScreen].m_Screen) as PauseScreen;
        m_PauseScreen.gameObject.SetActive(false);

        bool lIsForbiddenMission = (mMissionData.m_Scene == EScene.TryPower || mMissionData.m_Scene == EScene.TryPowerMech);

        if (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE && MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION && !lIsForbiddenMission)
        {
            m_ChallengeReminderNotification = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChallengeReminderNotification].m_Screen) as ChallengeReminderNotification;
            m_ChallengeReminderNotification.gameObject.SetActive(false);
        }

        if (MonoSingleton<OptionsManager>.Instance.VirtualJoystickActivated())
        {
            m_VirtualJoystickScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.VirtualJoystick].m_Screen) as VirtualJoystickScreen;
            m_VirtualJoystickScreen.gameObject.SetActive(false);
        }

        // Skips the cutscene when there is none, when this is a mech mission whose cutscene was
        // already watched, or when this is an arena mech mission. For example, a knight mission
        // with a cutscene set plays it every time, even if already watched; a mech mission plays
        // it only on the first viewing.
        if (m_FortrexIntro == ECutscene.None || ( (!IsFirstTimeWatched(m_FortrexIntro) && IsCurrentMissionMech()) || MechUtil.IsArenaMechMission(mMissionData)))
        {
            OnFortrexIntroEnd();
        }
        else
        {
            PlayFortrexIntro();
        }
	}

    void PlayFortrexIntro()
    {
        // The cutscene comes from a preloader held by CutsceneManager, keyed by m_FortrexIntro.
        CutscenePreloader lPreloader = MonoSingleton<CutsceneManager>.Instance.GetCutscenePreloader(m_FortrexIntro);
        m_IntroFortrexGO = lPreloader.m_CutsceneLoader.gameObject;
        //Adding rotation because of the fb360 cam in cutscene there is no made
        //look at maya generated fortrex1.fbx to see diff
        m_IntroFortrexGO.transform.Rotate(new Vector3(0.0f, -90.0f, 0.0f));
        // The first-time flag is read before SetCutsceneWatched below, so it reflects the state
        // before this playback. OnFortrexIntroEnd is passed as the finish callback.
        lPreloader.PlayCutscene(GetPlayerSpawnPoint(), OnFortrexIntroEnd, IsFirstTimeWatched(m_FortrexIntro));
        MonoSingleton<ProgressionManager>.Instance.SetCutsceneWatched(m_FortrexIntro);

        // The combat camera's lens and background are hidden while the cutscene plays and restored
        // by OnFortrexIntroEnd.
        m_CombatCamera.m_Lens.gameObject.SetActive(false);
        m_CombatCamera.m_BGRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Thin pass-through to ProgressionManager, used for both the skip test and the playback flag.
    /// </summary>
    bool IsFirstTimeWatched(ECutscene aCutscene)
    {
        return MonoSingleton<ProgressionManager>.Instance.IsFirstTimeWatching(aCutscene);
    }

	/// <summary>
	/// After spawning intro and playing fortrex intro we start playing pre battle sequence
	/// </summary>
	private void OnInitializationSequenceDone()
	{
		// Runs the rest of the pre-battle flow as a coroutine, so the forbidden intro can be
		// waited on.
		StartCoroutine(PreBattleSequence());
	}
	
	/// <summary>
	/// Pre battle sequence, shows the forbidden intro if required
	/// </summary>
	private IEnumerator PreBattleSequence()
	{
		// Start Forbidden Mission Sequence if required
		if (MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatForbidden)
		{
			// Waits for the whole pre-level forbidden intro before the pause button is enabled.
			yield return StartCoroutine(ShowForbiddenIntroSequence(false));
		}

		// Unhooks and drops the intro sequence, which is not used again in this fight.
		if (mIntroSequence != null)
		{
			mIntroSequence.OnSequenceCompleted -= OnInitializationSequenceDone;
			mIntroSequence = null;
		}

		// Re-enables the pause button that FortrexIntro disabled.
		mCombatHUD.EnablePauseButton();
		
		if (OnIntroAnimCompleted != null)
		{
			OnIntroAnimCompleted();
		}

        // ReachFirstBattle unsubscribes itself, so the intro cutscene object is destroyed at most
        // once through this hook.
        MonoSingleton<EnemySpawnManager>.Instance.UnloadFortrex += ReachFirstBattle;
	}

    // Added in public for the boss intro
    public IEnumerator ShowForbiddenIntroSequence(bool aBossIntro)
    {
        // Waits until the widget screen is shown, so introScreen is available below.
        Coroutine<UIScreen> screenCoroutine = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MechMissionForbiddenIntro);
        yield return screenCoroutine.coroutine;
        MechMissionForbiddenIntro introScreen = screenCoroutine.Value as MechMissionForbiddenIntro;

        if (aBossIntro)
        {
            // Check if there are enemies in the combat zone
            if (MonoSingleton<CombatManager>.Instance.GetGlobalEnemyList().Count > 0)
            {
                // When enemies exist, the boss warning is waited on. Otherwise it runs alongside
                // the caller with the flag set to true.
                yield return StartCoroutine(introScreen.StartForbiddenIntroPreBoss(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower, false));
            }
            else
            {
                // Do not wait for the intro since it's just a warning that an unusual prebattle will happen
                StartCoroutine(introScreen.StartForbiddenIntroPreBoss(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower, true));
            }
        }
        else
        {
            // Yielding the returned enumerator makes Unity run it as a nested coroutine and wait
            // for it to finish.
            yield return introScreen.StartForbiddenIntroPreLevel(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower);
        }
    }

    /// <summary>
    /// Put the two last powers in the two unselected power slots 
    /// </summary>
    public void AutoSelectPower()
    {
        // The slots are filled from the unlocked powers in the order the collection gives.
        ReadOnlyCollection<EPower> lAvailablePower = ProgressionManager.PowerProgressionManager.UnlockedPower;

        // The list's capacity is the number of regular slots, and the Capacity checks below use it
        // as the limit. For example, with capacity 3 and unlocked powers A, M, B, C where M is a
        // Merlok power, slots 0 to 2 become A, B, C and M is dropped. With only A and M unlocked,
        // slots become A, M.
        List<EPower> lPowerToSet = new List<EPower>((int)EPowerMax.Regular);
        EPower lPowerMerlok = EPower.NONE;
        foreach (EPower iPower in lAvailablePower)
        {
            GenericPowerData lPoweData = PowerUtil.GetPowerData(iPower);

            // Merlok powers are held back; if several exist, only the last one seen is kept.
            if (lPoweData.m_IsMerlokPower)
            {
                lPowerMerlok = iPower;
				continue;
			}

            if (lPowerToSet.Count + 1 <= lPowerToSet.Capacity)
            {
                lPowerToSet.Add(iPower);
            }
        }

        // The held-back Merlok power takes a slot only if one is still free after the regular
        // powers.
        if (lPowerMerlok != EPower.NONE && lPowerToSet.Count + 1 <= lPowerToSet.Capacity)
        {
            lPowerToSet.Add(lPowerMerlok);
        }

        // Only slots 0 to Count-1 are written; any higher slot keeps its previous power.
        for (int lIterator = 0; lIterator < lPowerToSet.Count; ++lIterator)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(lIterator, lPowerToSet[lIterator]);
        }
    }

    /// <summary>
    /// Put the two last knight in an unselected knight slots
    /// </summary>
    public void AutoSelectKnight(MissionData aCombatData, bool aIsMechMission = false)
    {
        // Rebuilds the party from scratch for the given mission.
        MonoSingleton<ProgressionManager>.Instance.ClearParty();

        // If mission is not knight specific
        if (aCombatData.m_KnightSpecificBattle == EKnightType.None)
        {
            // If Mission is a mech level, set the latest mech as playable mech
            if (aIsMechMission)
            {
                // Takes the first unlocked mech and then its pilot knight, so the mech is slot 0
                // and the knight slot 1. An empty unlocked list throws here.
                EKnightType lLastMech = MonoSingleton<ProgressionManager>.Instance.GetUnlockedMechList()[0];
                MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(lLastMech);
                MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(MechUtil.GetKnightTypeByMechType(lLastMech));
            }
            else
            {
                // Non-mech missions always start with EKnightType.Clay.
                MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Clay);
                // Second hero only once onboarding has reached the knights-unite cutscene.
                if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep >= EOnboardingStep.CutSceneKnightsUnite)
                {
                    MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Macy);
                }
            }
        }
        else
        {
            // Knight-specific missions get only that one knight.
            MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(aCombatData.m_KnightSpecificBattle);
        }
    }

    public void SetupSelectedKnight(EKnightType aKnightType)
    {
        // Builds the object and its controllers and registers it in mKnightList. It then puts the
        // object in the CombatSpecific pool, from which SpawnKnight(EKnightType, Vector3) later
        // fetches by the same visual reference.
        GameObject playerController = SpawnKnight(aKnightType);
        MonoSingleton<FXManager>.Instance.AddToPool(playerController, EPool.CombatSpecific);
    }

    GameObject SpawnKnight(EKnightType aKnightType)
    {
        // Takes a pooled instance of the knight type's visual prefab.
        GameObject lController = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(aKnightType).m_VisualReference, EPool.CombatSpecific);
        lController.SetActive(false);//Just here to prevent Start to call
        // Looks for the controller type named by the knight data and adds it if absent, so reused
        // pooled objects are not given a second controller.
        KnightController lKnightController = lController.GetComponent(EKnightMap.GetKnightData(aKnightType).CharacterScriptClass) as KnightController;

        if (lKnightController == null)
        {
            lKnightController = lController.AddComponent(EKnightMap.GetKnightData(aKnightType).CharacterScriptClass) as KnightController;
        }
        // Initialised before the knight is added to mKnightList and before the KO handler is
        // attached.
        lKnightController.InitKnightController();

        // Each call appends, so calling it twice for the same type leaves two entries in
        // mKnightList.
        mKnightList.Add(lKnightController);
        // Each knight reports KO to OnKnightGoKo. The knight path removes this subscription when
        // that knight goes down.
        lKnightController.OnGoKo += OnKnightGoKo;

        // Adds the player-input component once, mech or knight variant by type, and only if no
        // PlayerKnightController is present yet.
        if (lController.GetComponent<PlayerKnightController>() == null)
        {
            if (MechUtil.IsMech(aKnightType))
            {
                lController.AddComponent<PlayerMechController>();
            }
            else
            {
                lController.AddComponent<PlayerKnightController>();
            }
        }

        return lController;
    }

    // used in CombatTutorialManager in a special way
    public GameObject SetupSelectedKnightWithoutPooling(EKnightType aKnightType)
    {
        // Builds the knight without handing it back to the pool, so it stays as returned by
        // SpawnKnight.
        return SpawnKnight(aKnightType);
    }

    /// <summary>
    /// get current player controller
    /// </summary>
    public KnightController GetControlledKnight()
        {
        // Returns null when the index is past the end or the list is empty, for example before
        // KnightSelectionFinish or after UnloadFight.
        return (mControlledKnightIndex < mKnightList.Count && mKnightList != null && mKnightList.Count > 0) ? mKnightList[mControlledKnightIndex] : null;
        }

    //mech over knight is required in some logic case where a knight becomes a mech during the mission switch
    // example, TutoWielder
    public KnightController GetControlledMechOverKnight()
    {
        // In mech missions, prefers the first MechController in mKnightList; otherwise, or when
        // there is none, falls back to the controlled knight.
        KnightController lMech = IsCurrentMissionMech() ? GetCurrentMech() : null;
        return lMech != null ? lMech : GetControlledKnight();
    }

    /// <summary>
    /// Null when the controlled entry is not a mech or there is no controlled entry.
    /// </summary>
    public MechController GetControlledMech()
    {
        return GetControlledKnight() as MechController;
    }

    /// <summary>
    /// Places a pooled knight in the scene. It does not add to mKnightList, which
    /// SpawnKnight(EKnightType) already filled. Input starts off and is turned on by
    /// UpdateKnightSpawn or by the mech swap path.
    /// </summary>
    public void SpawnKnight(EKnightType aKnightType, Vector3 aPosition)
    {
        GameObject knightGo = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(aKnightType).m_VisualReference, EPool.CombatSpecific);
        knightGo.transform.position = aPosition;
        // Turns the knight to face world negative X.
        knightGo.transform.LookAt(knightGo.transform.position + Vector3.left, Vector3.up);
        KnightController knightController = knightGo.GetComponent<KnightController>();

        if (knightController != null)
        {
            // Four seconds of invulnerability cover the spawn-in animation.
            knightController.SetInvulnerable(4.0f);
            knightController.IsListeningInput = false;

            if (OnKnightSpawn != null)
            {
                OnKnightSpawn(knightController);
            }
        }
    }

	#region SwitchKnight

    /// <summary>
    /// Raised with every knight placed by either positional spawn path, and with the mech when
    /// SwapMech hands control to it.
    /// </summary>
    public event System.Action<KnightController> OnKnightSpawn;

	/// <summary>
	/// Entry point for a player-requested knight switch. A new request cancels a switch still in
	/// progress and starts a fresh UpdateSwapKnights flow.
	/// </summary>
	public void SwapKnights()
	{
		// Returns any switch effects still playing to the pool, so the new switch does not leave
		// old effects in the scene.
		StopSwitchFx();

        // cut off all previous swap knights tasks
		StopCoroutine(DeSpawnCurrentKnight());
        StopCoroutine(UpdateKnightSpawn());
		
		// Wich mean we are flooding switch calls, we stop the swap power flow before launching the new one
		if (m_SwitchKnightFlowCoroutine != null)
		{
			// The stored handle is the reliable way to stop the running flow, whichever of its two
			// coroutines is current.
			StopCoroutine(m_SwitchKnightFlowCoroutine);
		}
		
		m_SwitchKnightFlowCoroutine = StartCoroutine(UpdateSwapKnights());
        MonoSingleton<AudioManager>.Instance.PlaySound("SwitchKnight_SFX");
	}
	
	//make sure to destroy both FX before swapping knight
	private void StopSwitchFx()
	{
		// Only effects still active in the hierarchy are pooled and reset; inactive ones were
		// already returned.
		if (m_KnightSwitchIn != null && m_KnightSwitchIn.gameObject.activeInHierarchy)
		{
			m_KnightSwitchIn.GetComponent<PlayingFX>().AddToPool();
			m_KnightSwitchIn.Reset();
		}

		if (m_KnightSwitchInImpact != null && m_KnightSwitchInImpact.gameObject.activeInHierarchy)
		{
			m_KnightSwitchInImpact.AddToPool();
		}
		
		if (m_KnightSwitchOut != null && m_KnightSwitchOut.gameObject.activeInHierarchy)
		{
			m_KnightSwitchOut.GetComponent<PlayingFX>().AddToPool();
			m_KnightSwitchOut.Reset();
		}
	}

	/// <summary>
	/// Locks the power buttons, parks the current knight inside the arena, and despawns it with the
	/// switch-out effect. It then flips the index and spawns the other knight where the first one
	/// stopped.
	/// </summary>
	private IEnumerator UpdateSwapKnights()
	{
		// Lock Power Button
        mCombatHUD.PowerHUD.SetPowerButtonsLocked(true);

		// This knight's stopping point becomes the next knight's spawn point. With no controlled
		// knight, hitPos stays at the world origin.
		KnightController currenKnight = GetControlledKnight();

		Vector3 hitPos = Vector3.zero;

		if (currenKnight != null)
		{
			currenKnight.IsListeningInput = false;
            // Extra padding of 2 units keeps the parked knight clear of the wall that
            // GetClosestPositionInArenaForObject pushed it away from.
            float lSafeOffset = 2.0f;
            hitPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(currenKnight.Collider, currenKnight.gameObject.transform.position, lSafeOffset);
			currenKnight.m_IsSliding = false;
			currenKnight.MoveTo(hitPos, true, true);
		}

		// Waits for the full despawn (about 0.7 s plus the shrink) before control moves.
		yield return StartCoroutine(DeSpawnCurrentKnight());

		// Index 0 becomes 1 and 1 becomes 0; any other value is left unchanged.
		if (mControlledKnightIndex == 0)
		{
			mControlledKnightIndex = 1;
		}
		else if (mControlledKnightIndex == 1)
		{
			mControlledKnightIndex = 0;
		}

		// If the other slot is missing or None, the flow ends here, and clearing the handle ends
		// IsSwitchingKnight.
		if (mControlledKnightIndex < mPlayerSpawnOrder.Count && mPlayerSpawnOrder[mControlledKnightIndex] != EKnightType.None)
		{
			// The voice line name is "Player_Switch_" followed by the knight type name, for
			// example Player_Switch_Macy.
			MonoSingleton<GameAudioManager>.Instance.PlayVO("Player_Switch_"+mPlayerSpawnOrder[mControlledKnightIndex].ToString(), VOType.QuoteVO);
			SpawnNextKnight(hitPos, true);
		}
		else
		{
			// The despawned knight is not respawned here, so no one is controlled until another
			// spawn.
			m_SwitchKnightFlowCoroutine = null;
		}
	}
	
	/// <summary>
	/// Spawn next knight in the flow
	/// Handles the spawn animation (FxKnightSwitch)
	/// </summary>
    private void SpawnNextKnight(Vector3 aSpawnPosition, bool aAvoidCombatHUDCheck = false)
	{
		// Places the knight of the now-controlled slot. Everything below reads that knight through
		// GetControlledKnight.
		SpawnKnight(mPlayerSpawnOrder[mControlledKnightIndex], aSpawnPosition);
		
		// The switch-in effect lives for 5 s in the CombatSpecific pool. StopSwitchFx keeps a
		// reference to it so it can be returned early.
		m_KnightSwitchIn = MonoSingleton<FXManager>.Instance.PlayFX(GetControlledKnight().GetKnightData().m_SwitchKnightFX, 5f, EPool.CombatSpecific, -1, false).GetComponent<FxKnightSwitch>();
		FXStartColor lFXStartColor = m_KnightSwitchIn.GetComponent<FXStartColor>();
		if (lFXStartColor != null)
		{
			lFXStartColor.SetColor(GetControlledKnight().GetKnightData().m_FXColor);
		}
		
		// The effect is bound to the knight's visual and placed on the knight.
		m_KnightSwitchIn.Init(GetControlledKnight().VisualReference as KnightVisualReference);
		m_KnightSwitchIn.gameObject.transform.position = GetControlledKnight().gameObject.transform.position;
		
		// The impact effect is tinted the same way and is also tracked for early return.
		m_KnightSwitchInImpact = MonoSingleton<FXManager>.Instance.PlayFX(GetControlledKnight().GetKnightData().m_SwitchKnightImpactFX, 5f, EPool.CombatSpecific, -1, false);
		lFXStartColor = m_KnightSwitchInImpact.GetComponent<FXStartColor>();
		if (lFXStartColor != null)
		{
			lFXStartColor.SetColor(GetControlledKnight().GetKnightData().m_FXColor);
		}
		m_KnightSwitchInImpact.transform.position = GetControlledKnight().transform.position;
		
		// Every combat-zone enemy picks a new target now that the controlled knight changed.
		for (int lIterator = 0; lIterator < mCombatZoneEnemyList.Count; ++lIterator)
		{
			(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateTarget();
		}

		// Replaces the UpdateSwapKnights handle with the spawn-in handle, so IsSwitchingKnight
		// stays true until the spawn-in ends.
		m_SwitchKnightFlowCoroutine = StartCoroutine(UpdateKnightSpawn(aAvoidCombatHUDCheck));
	}

    /// <summary>
    /// Holds the new knight flattened, waits 1 s, then about another 0.3 s (1 divided by 3.333 per
    /// second). It then restores full scale and gives back input and power buttons. The HUD check
    /// can be skipped with aAvoidCombatHUDCheck, as the swap path does.
    /// </summary>
    private IEnumerator UpdateKnightSpawn(bool aAvoidCombatHUDCheck = false)
	{
		KnightController lKnight = GetControlledKnight();

		// A coroutine is waiting a certain amount of time while the combat is ended
		// which leads to a null reference exception on experience points increase call
        // the survivor is destroyed or reset
        if(lKnight == null || (mCombatHUD == null && !aAvoidCombatHUDCheck))
		{
			m_SwitchKnightFlowCoroutine = null;
			yield break;
		}

		// Zero X and Z scale with Y kept at 1 hides the knight without collapsing its height.
		lKnight.VisualTransform.localScale = new Vector3(0.0f, 1.0f, 0.0f);
		yield return new WaitForSeconds(1.0f);
		
		float newScale = 0.0f;
		
		while (newScale < 1.0f)
		{
			newScale += Time.deltaTime*3.333f;
			yield return null;
		}
		
		// Full scale again before control is handed over.
		lKnight.VisualTransform.localScale = Vector3.one;
		
		// We want to give the opportunity to swap the next knight BEFORE the control is switched
		// Needed cause switch animation is quite long, and we want player to be able to kill the newone user ability as soon as possible
		if (mCurrentBattleEvent == null)
		{
			// During a mission event, input stays off; the event is left to control the knight.
			lKnight.IsListeningInput = true;
		}
		
		// Unlock Power Button
		mCombatHUD.PowerHUD.SetPowerButtonsLocked(false);
		
		// Clearing the handle ends IsSwitchingKnight.
		m_SwitchKnightFlowCoroutine = null;
	}
    #endregion // SwitchKnight

    #region KnightControl

    /// <summary>
    /// KO handler for every knight in mKnightList. When m_CanSpawnNextKnight is false, nothing here
    /// runs at all, not even OnKnightKo.
    /// </summary>
    void OnKnightGoKo(KnightController aKnightController)
    {
        if (m_CanSpawnNextKnight == false)
            return;

        // Mech missions have their own KO rules and skip party removal below.
        if (MechUtil.IsMechMission(MissionData))
        {
            OnMechMissionKo(aKnightController);
            return;
        }

        // The KO knight leaves the saved party and the HUD's reserve display.
        MonoSingleton<ProgressionManager>.Instance.RemovePlayerFromParty(aKnightController.GetKnightType());
        mCombatHUD.RemoveReserveKnight();

        // Powers stay locked until the next knight's spawn-in unlocks them.
        mCombatHUD.PowerHUD.SetPowerButtonsLocked(true);

        // Read through HasOneKnigthKO. Nothing in this class sets it back to false except
        // PrepareForScene.
        m_HasOneKnigthKO = true;
        // Unsubscribing makes further GoKo events from this knight do nothing.
        aKnightController.OnGoKo -= OnKnightGoKo;

        // Computes the other slot the same way the switch code does (0 gives 1, 1 gives 0) but
        // does not change mControlledKnightIndex yet.
        int lNextKnightIndex = mControlledKnightIndex;
        if (lNextKnightIndex == 0)
        {
            lNextKnightIndex = 1;
        }
        else if (lNextKnightIndex == 1)
        {
            lNextKnightIndex = 0;
        }

        // Check if the second knight is set and has remaining HP
        if (mKnightList.Count > lNextKnightIndex && mKnightList[lNextKnightIndex].HP > 0)
        {
            // The other knight exists and still has HP, so control passes to it.
            StartCoroutine(UpdateKnightKOSwitch());
        }
        else
        {
            // No living knight left: the challenge timer and curse stop, completion is checked as
            // failed, and the fight-lost flow starts.
            MonoSingleton<ChallengeManager>.Instance.StopChallengeTimer(true);
            MonoSingleton<ChallengeManager>.Instance.StopChallengeCurse();
            MonoSingleton<ChallengeManager>.Instance.CheckIfChallengeCompleted(true);
            StartCoroutine(OnFightLost());
        }

        // Raised for both outcomes: a switch or a lost fight.
        if (OnKnightKo != null)
        {
            OnKnightKo();
        }
    }

    IEnumerator  UpdateKnightKOSwitch()
	{
		// The KO position is read before despawning, because the knight goes back to the pool in
		// DeSpawnCurrentKnight.
		Vector3 lFailDeathPosition = GetControlledKnight().transform.position;
		
		// Plays the switch-out effect on the KO knight and waits for it to finish.
		yield return StartCoroutine(DeSpawnCurrentKnight());
		
		// Flips the slot the same way as OnKnightGoKo computed it.
		if (mControlledKnightIndex == 0)
		{
			mControlledKnightIndex = 1;
		}
		else if (mControlledKnightIndex == 1)
		{
			mControlledKnightIndex = 0;
		}

        // Moves the spawn point off the KO spot and away from nearby large colliders.
        Vector3 lSafeSpawnPosition = GetKnightSafeSpawnPosition(lFailDeathPosition);

        AnalyticsManager.BattleAnalytics.OnKnightSwitched(mKnightList[mControlledKnightIndex].GetKnightType());

        // Without the HUD-skip flag, a missing combat HUD makes UpdateKnightSpawn stop early.
        SpawnNextKnight(lSafeSpawnPosition);
    }

    /// <summary>
    /// Pushes a spawn point toward the current combat-zone centre, by the widest sphere or capsule
    /// radius found near it plus 0.5. For example, with no large colliders nearby the push is 1.0 +
    /// 0.5 = 1.5 units; with a sphere of radius 2 nearby it is 2.5 units.
    /// </summary>
    Vector3 GetKnightSafeSpawnPosition(Vector3 aInitialPosition)
    {
        // Only colliders on the AutoTarget layer within 1.5 units are considered.
        Collider[] lCollidersInArea = Physics.OverlapSphere(aInitialPosition, MIN_SPAWN_RADIUS, 1 << (int)ELayer.AutoTarget);
        // Starting value of 1.0, so small colliders never shrink the push below 1.5.
        float lOtherColliderMaxSize = MIN_SPAWN_RADIUS - 0.5f;
        
        // Check if has a bigger collider in spawn area
        for (int lIterator = 0; lIterator < lCollidersInArea.Length-1; ++lIterator)
        {
            Collider lIter = lCollidersInArea[lIterator];
            SphereCollider lSphere = lIter as SphereCollider;

            if (lSphere)
            {
                if (lOtherColliderMaxSize < lSphere.radius)
                {
                    lOtherColliderMaxSize = lSphere.radius;
                }
            }
            else
            {
                CapsuleCollider lCapsule = lIter as CapsuleCollider;

                if (lCapsule && lOtherColliderMaxSize < lCapsule.radius)
                {
                    lOtherColliderMaxSize = lCapsule.radius;
                }
            }
        }
        
        // With no current zone, the centre is the position itself. Normalizing the zero vector
        // gives zero, so the position comes back unchanged.
        Vector3 lProjectedCombatZoneCenter = aInitialPosition; // take the player has reference incase there is no zone (waves in arena mech mission)
        if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone())
        {
            lProjectedCombatZoneCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        }
        
        // Direction from the KO point toward the zone centre, including any height difference.
        Vector3 lDirection = (lProjectedCombatZoneCenter - aInitialPosition).normalized;
        
        return aInitialPosition + lDirection * (lOtherColliderMaxSize + 0.5f);
    }
    
    /// <summary>
    /// Plays the switch-out effect on the controlled knight, waits 0.7 s, then shrinks its width
    /// and depth from 1 to 0 at 3.333 per second (about 0.3 s). Finally it returns the knight
    /// object to the CombatSpecific pool. A controlled knight must exist.
    /// </summary>
    private IEnumerator DeSpawnCurrentKnight()
	{
		KnightController lKnight = GetControlledKnight();
		
		Transform lKnightTransform = lKnight.VisualReference.m_VisualParent;
        // Knight switching is disabled on the HUD for the whole despawn. SpawnKnight(Vector3)
        // re-enables it on the mech path.
        mCombatHUD.SetKnightsSwitchable(false, true);
		
		// The switch-out effect lasts 3 s in the CombatGeneric pool and is tracked for early
		// return by StopSwitchFx.
		m_KnightSwitchOut = MonoSingleton<FXManager>.Instance.PlayFX(EFX.KNIGHT_SWITCH_OUT, 3f, EPool.CombatGeneric, -1, false).gameObject.GetComponent<FxKnightSwitch>();
		m_KnightSwitchOut.Init(lKnight.VisualReference as KnightVisualReference);
		
		lKnightTransform = lKnight.VisualTransform;
		
		m_KnightSwitchOut.gameObject.transform.position = lKnightTransform.position;

		// The knight stays at full size for 0.7 s while the effect starts.
		yield return new WaitForSeconds(0.7f);
		
		// Scaling only X and Z keeps the knight's height while it narrows.
		float newScale = 1.0f;
		while (newScale > 0.0f)
		{
			lKnightTransform.localScale = new Vector3(newScale, 1.0f, newScale);
			newScale -= Time.deltaTime * 3.333f;
			yield return null;
		}

		// Forces the exact flattened end state that the last loop step may have overshot.
		lKnight.VisualTransform.localScale = new Vector3(0.0f, 1.0f, 0.0f);
		
		// The knight stays in mKnightList; only its object goes back to the pool.
		MonoSingleton<FXManager>.Instance.AddToPool(lKnight.gameObject, EPool.CombatSpecific);
    }
    #endregion // KnightControl

    #region MechControl


    /// <summary>
    /// True only for mech missions, not for arena mech missions.
    /// </summary>
    public bool IsCurrentMissionMech()
    {
        return MechUtil.IsMechMission(MissionData);
    }

	/// <summary>
	/// Mech-mission version of a switch. It runs in one frame without the switch effects. Leaving a
	/// knight for the mech pools the knight and reports the mech through OnKnightSpawn. Leaving the
	/// mech spawns the other slot through MechRepair.
	/// </summary>
	public void SwapMech()
	{
		// Locks the power buttons; the knight branch unlocks them again in SpawnKnight(Vector3).
		mCombatHUD.PowerHUD.SetPowerButtonsLocked(true);

        // Parks the current controlled character inside the arena with 2 units of padding, as
        // UpdateSwapKnights does.
        KnightController currenKnight = GetControlledKnight();

        Vector3 hitPos = Vector3.zero;
        if (currenKnight != null)
        {
            currenKnight.IsListeningInput = false;
            float lSafeOffset = 2.0f;
            hitPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(currenKnight.Collider, currenKnight.gameObject.transform.position, lSafeOffset);
            currenKnight.m_IsSliding = false;
            currenKnight.MoveTo(hitPos, true, true);
        }
		
		// Only a knight is despawned; a downed mech stays in the scene.
		bool isCurrentKnightNotMech = !MechUtil.IsMech(currenKnight.GetKnightType());

		//DeSpawn
		if (isCurrentKnightNotMech)
		{
			DespawnKnight();
		}
		
		// Flips the slot the same way as the other switch paths.
		if (mControlledKnightIndex == 0)
		{
			mControlledKnightIndex = 1;
		}
		else if (mControlledKnightIndex == 1)
		{
			mControlledKnightIndex = 0;
		}
		
		// The voice line uses the newly controlled slot's type name.
		if (mControlledKnightIndex < mPlayerSpawnOrder.Count && mPlayerSpawnOrder[mControlledKnightIndex] != EKnightType.None)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayVO("Player_Switch_" + mPlayerSpawnOrder[mControlledKnightIndex].ToString(), VOType.QuoteVO);
			
			// The type tested is the one being left: leaving the mech spawns the knight at the
			// parked position.
			if (MechUtil.IsMech(currenKnight.GetKnightType()))
			{
				SpawnKnight(hitPos);
			}
			else
			{
				// The mech is already in the scene, so it only needs announcing to OnKnightSpawn
				// listeners.
				KnightController mech = GetControlledMech();

				if (OnKnightSpawn != null)
				{
					OnKnightSpawn(mech);
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns the newly controlled slot through MechRepair. Enemies then retarget, and the knight
	/// gets full scale, input, power buttons and, when a reserve exists, switching.
	/// </summary>
	private void SpawnKnight(Vector3 aSpawnPosition)
	{   
		// Uses the current slot's type, so the index must already have been flipped.
		MechRepair(mPlayerSpawnOrder[mControlledKnightIndex], aSpawnPosition);

		// Combat-zone enemies retarget to the newly spawned knight.
		for (int lIterator = 0; lIterator < mCombatZoneEnemyList.Count; ++lIterator)
		{
			(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateTarget();
		}

		{
			// Unlike UpdateKnightSpawn, input comes back in the same frame with no spawn-in delay.
			KnightController lKnight = GetControlledKnight();
			lKnight.VisualReference.m_VisualParent.localScale = Vector3.one;
			lKnight.IsListeningInput = true;
			
			// Switching is re-enabled only if the HUD still shows a reserve knight.
			if (mCombatHUD.HasReservedKnight())
			{
				mCombatHUD.SetKnightsSwitchable(true, true);
			}
			
			mCombatHUD.PowerHUD.SetPowerButtonsLocked(false);
		}
	}
	
	/// <summary>
	/// Returns the controlled knight to the pool unless its object is already inactive.
	/// </summary>
	private void DespawnKnight()
	{
		KnightController lKnight = GetControlledKnight();

        if (lKnight.gameObject.activeInHierarchy)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(lKnight.gameObject, EPool.CombatSpecific);
        }
	}

    /// <summary>
    /// Spawns a pooled knight at full life and airborne, with 5 s of invulnerability and input off,
    /// then raises OnKnightSpawn.
    /// </summary>
    public void MechRepair(EKnightType aKnightType, Vector3 aPosition)
    {   
        GameObject knightGo = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(aKnightType).m_VisualReference, EPool.CombatSpecific);
        knightGo.transform.position = aPosition;
        // before aliving the knight we tell her to look at the player
        knightGo.transform.LookAt(knightGo.transform.position + transform.forward, Vector3.up);
        KnightController knightController = knightGo.GetComponent<KnightController>();

        if (knightController != null)
        {
            knightController.SetInvulnerable(5.0f);
            knightController.SetAnimationKnightAirborne();
            knightController.InitWithFullLife();
            knightController.IsListeningInput = false;

            if(OnKnightSpawn != null)
                OnKnightSpawn(knightController);
        }
    }

    #endregion // MechControl

    #region MechLoop
    /// <summary>
    /// Reports whether the first MechController in mKnightList is ready to repair. Gives false
    /// outside mech missions or when no mech was spawned.
    /// </summary>
    public bool IsMechRepaired()
    {
        if (IsCurrentMissionMech())
        {
            MechController lMech = null;
            for (int i = 0; i < mKnightList.Count; ++i)
            {
                MechController m = mKnightList[i] as MechController;
                if (m)
                {
                    lMech = m;
                    break;
                }
            }

            // Unity's object test is false for a missing or destroyed mech.
            if (lMech)
                return lMech.IsRepairReady();
        }
        return false;
    }

    /// <summary>
    /// Forwards to the first mech in mKnightList; outside mech missions, or with no mech, it does
    /// nothing.
    /// </summary>
    public void GetKnightToGotoMech()
    {
        if (IsCurrentMissionMech())
        {
            MechController lMech = null;
            for (int i = 0; i < mKnightList.Count; ++i)
            {
                MechController m = mKnightList[i] as MechController;
                if (m)
                {
                    lMech = m;
                    break;
                }
            }

            if (lMech)
                lMech.GetKnightToGotoMech();
        }
    }

    /// <summary>
    /// Repairs the first mech in mKnightList instantly; outside mech missions, or with no mech, it
    /// does nothing.
    /// </summary>
    public void RepairMech()
    {
        if (IsCurrentMissionMech())
        {
            MechController lMech = null;
            for (int i = 0; i < mKnightList.Count; ++i)
            {
                MechController m = mKnightList[i] as MechController;
                if (m)
                {
                    lMech = m;
                    break;
                }
            }

            if (lMech)
                lMech.RepairInstantly();
        }
    }

    /// <summary>
    /// The mech counts as down while it reports it is repairing.
    /// </summary>
    public bool IsMechDown()
    {
        if (IsCurrentMissionMech())
        {
            MechController lMech = GetCurrentMech();
            if (lMech)
                return lMech.IsRepairing();
        }
        return false;
    }

    /// <summary>
    /// First MechController in mKnightList, or null when there is none.
    /// </summary>
    private MechController GetCurrentMech()
    {
        MechController lMech = null;
        for (int i = 0; i < mKnightList.Count; ++i)
        {
            MechController m = mKnightList[i] as MechController;
            if (m)
            {
                lMech = m;
                break;
            }
        }

        return lMech;
    }

    /// <summary>
    /// In mech missions, a mech KO triggers SwapMech to the pilot, while a pilot KO loses the
    /// fight. Unlike the knight path, the party and this knight's OnGoKo subscription are left as
    /// they are.
    /// </summary>
    void OnMechMissionKo(KnightController aKnightController)
    {
        if (MechUtil.IsMech(aKnightController.GetKnightType()))
        {
            SwapMech();
        }
        else
        {
            // Only the pilot's KO raises OnKnightKo here; the mech swap does not.
            StartCoroutine(OnFightLost());

            if (OnKnightKo != null)
            {
                OnKnightKo();
            }
        }
    }

	#endregion //MechLoop

	#region UtilsSection

	/// <summary>
	/// Each floating text is a pooled effect living 2.5 s, scaled uniformly by aScale (0.02 by
	/// default), and given the text, position and colour.
	/// </summary>
	public void ShowCombatText(Vector3 aPos, string aCombatText, Color aColor, float aScale = 0.02f)
	{
        FloatingText lFloatingTxt = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DAMAGE_TEXT, 2.5f, EPool.CombatGeneric, -1, false).gameObject.GetComponent<FloatingText>();
        lFloatingTxt.transform.localScale = new UnityEngine.Vector3(aScale, aScale, aScale);

        lFloatingTxt.InitForCombatText(aCombatText, aPos, aColor);
	}

    /// <summary>
    /// Same pooled text as ShowCombatText, showing a damage number instead of a string.
    /// </summary>
    public void ShowDamage(Vector3 aPos, int aDamage, Color aColor, float aScale = 0.02f)
    {
        FloatingText lFloatingTxt = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DAMAGE_TEXT, 2.5f, EPool.CombatGeneric, -1, false).gameObject.GetComponent<FloatingText>();
        lFloatingTxt.transform.localScale = new UnityEngine.Vector3(aScale, aScale, aScale);

        lFloatingTxt.InitForDamageValue(aDamage, aPos, aColor);
    }
    /// <summary>
    /// Arena variant of ShowDamage, differing only in the FloatingText initialiser used.
    /// </summary>
    public void ShowArenaDamage(Vector3 aPos, int aDamage, Color aColor, float aScale = 0.02f)
    {
        FloatingText lFloatingTxt = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DAMAGE_TEXT, 2.5f, EPool.CombatGeneric, -1, false).gameObject.GetComponent<FloatingText>();
        lFloatingTxt.transform.localScale = new UnityEngine.Vector3(aScale, aScale, aScale);

        lFloatingTxt.InitForArenaDamageValue(aDamage, aPos, aColor);
    }

    /// <summary>
    /// Uses the separate damage-taken effect, so damage to the player looks different from damage
    /// dealt.
    /// </summary>
    public void ShowFriendlyDamage(Vector3 aPos, int aDamage, Color aColor, float aScale = 0.02f)
    {
        FloatingText lFloatingTxt = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOATING_TEXT_DAMAGE_TAKEN, 2.5f, EPool.CombatGeneric, -1, false).gameObject.GetComponent<FloatingText>();
        lFloatingTxt.transform.localScale = new UnityEngine.Vector3(aScale, aScale, aScale);

        lFloatingTxt.InitForDamageValue(aDamage, aPos, aColor);
    }

    /// <summary>
    /// Ignored when there is no combat HUD, for example before FortrexIntro or after UnloadFight.
    /// </summary>
    public void DisplayBossHUD(EnemyController aBoss)
    {
        if (mCombatHUD != null)
        {
            mCombatHUD.DisplayBossHUD(aBoss);
        }
    }

    /// <summary>
    /// Added up over the fight and read through EarnedMemoryBits; PrepareForScene sets it back to
    /// 0.
    /// </summary>
    public void AddEarnedMemoryBits(int aMemoryBits)
    {
        m_MemoryBitsEarned += aMemoryBits;
    }

    /// <summary>
    /// Points the follow target's orientation and position at one shared target object. It then
    /// moves the combat camera there over aDuration, when the camera exists.
    /// </summary>
    public void SetKnightFollowCam(CamFollowTarget aCamFollowTarget, float aDuration, CAM_PRIORITY aCamPriority = CAM_PRIORITY.LOW)
    {
        // The shared target object is created once, on first use, and kept.
        if (m_CameraTarget == null)
        {
            m_CameraTarget = new GameObject("NavigateCamTarget");
            m_CameraTarget.AddComponent<NavigationCameraTarget>();
        }

        aCamFollowTarget.m_Ori.m_Target = m_CameraTarget.transform;
        aCamFollowTarget.m_Pos.m_Target = m_CameraTarget.transform;
        // The target's own priorities are always LOW; aCamPriority applies only to the camera move
        // below.
        aCamFollowTarget.m_Ori.m_Priority = CAM_PRIORITY.LOW;
        aCamFollowTarget.m_Pos.m_Priority = CAM_PRIORITY.LOW;

        if (m_CombatCamera != null)
        {
            m_CombatCamera.MoveToFollowTarget(aCamFollowTarget, aDuration, aCamPriority);
        }
    }

    /// <summary>
    /// Total memory bits added since the last PrepareForScene.
    /// </summary>
    public int EarnedMemoryBits
    {
        get { return m_MemoryBitsEarned; }
    }

	/// <summary>
	/// Set from outside; GetPlayerSpawnPoint reads its spawn point.
	/// </summary>
	public CombatZoneEntrance Entrance {get; set;}

    /// <summary>
    /// True from the moment a mission event's data is stored until OnBattleEventCompleted nulls it.
    /// </summary>
    public bool IsInBattleEvent
    {
        get { return mBattleEventData != null; }
    }
	
	public GameObject CameraTarget
	{
		get { return m_CameraTarget; }
	}

    /// <summary>
    /// Write-only. False makes OnKnightGoKo ignore every KO until it is set back.
    /// </summary>
    public bool CanSpawnNextKnight
    {
        set { m_CanSpawnNextKnight = value; } // used by Arena in Spawn Area
    }

    /// <summary>
    /// Performs a raycast in the combat system to know if player input is in the arena
    /// </summary>
    /// <returns><c>true</c> if position is belong to the map, <c>false</c> otherwise.</returns>
    /// <param name="aPos">A position.</param>
    public bool IsPositionInsideArena(Vector3 aPos)
    {
        // Casts from the controlled knight toward aPos on the Wall layer only, for exactly the
        // distance between them. For example, a knight at the origin and a target 10 units away
        // with a wall at 8 gives false.
        Vector3 lOrigin = GetControlledKnight().transform.position;
        Ray lRay = new Ray(lOrigin, aPos - lOrigin);
        float lRayLenth = Vector3.Distance(aPos, lOrigin);
        int lMask = 1 << (int)ELayer.Wall;
        bool lCollide = Physics.Raycast(lRay, lRayLenth, lMask);
        return !lCollide;
    }

    /// <summary>
    /// Returns the position in combat zone where an object can move
    /// </summary>
    /// <returns>The corrected position</returns>
    public Vector3 GetClosestPositionInArenaForObject(Collider aObjectCollider, Vector3 aPos, float aPadding = 0.0f)
    {
        // When a wall lies between the controlled knight and aPos, aPos is pulled back toward the
        // knight. The distance is the collider's larger horizontal size, plus the flat distance
        // from the hit to aPos, plus 0.5, plus aPadding. For example, knight at (0,0,0), aPos
        // (10,0,0), wall hit at (8,0,0), 1 by 1 bounds, padding 2: offset 1 + 2 + 0.5 + 2 = 5.5,
        // result (4.5,0,0).
        Vector3 lOrigin = GetControlledKnight().transform.position;
        Ray lRay = new Ray(lOrigin, aPos - lOrigin);
        float lRayLenth = Vector3.Distance(aPos, lOrigin);
        RaycastHit hit;
        int lMask = 1 << (int)ELayer.Wall;

        // With no wall in the way, aPos is returned unchanged.
        if (Physics.Raycast(lRay, out hit, lRayLenth, lMask))
        {
            float lOffset = 0.0f;

            // A null collider adds no size term.
            if (aObjectCollider != null)
            {
                Bounds colliderBounds = aObjectCollider.bounds;
                lOffset += Mathf.Max(colliderBounds.size.x, colliderBounds.size.z);
            }
            
            // Heights are zeroed so only horizontal distance counts in the offset.
            var hitPos = hit.point;
            hitPos.y = 0.0f;
            Vector3 flattenedPos = aPos;
            flattenedPos.y = 0.0f;
            lOffset += Vector3.Distance(hitPos, flattenedPos);
            lOffset += 0.5f;
            // Add argument padding if wanted
            lOffset += aPadding;

            // The pull direction runs from the hit point back to the knight and keeps any height
            // difference between them.
            Vector3 lDirection = lOrigin - hitPos;
            lDirection.Normalize();

            return (aPos + (lDirection * lOffset));
        }
		
        return aPos;
    }
    
    /// <summary>
    /// Probes a 1-unit sphere at height 0.1 under aPos on the Wall layer. On any hit it shifts aPos
    /// 2 units in Z toward the other side of Z=0; for example (3,0,-5) becomes (3,0,-3) and (3,0,4)
    /// becomes (3,0,2). Otherwise aPos is returned unchanged.
    /// </summary>
    public Vector3 MoveIfOverWall(Collider aObjectCollider, Vector3 aPos)
    {
        Vector3 lActionFlattenPos = new Vector3(aPos.x, 0.1f, aPos.z);
        Vector3 lMouveDirection = Vector3.zero;

        Collider[] collidersInArea = Physics.OverlapSphere(lActionFlattenPos, 1f, 1 << (int)ELayer.Wall);
        if (collidersInArea.Length >= 1)
        {
            if (aPos.z < 0)
            {
                lMouveDirection.z = 2f;
            }
            else
            {
                lMouveDirection.z = -2f;
            }
        }

        return (aPos + lMouveDirection);
    }
	#endregion // UtilsSection


	#region GetTargetSection

	/// <summary>
	/// The lists are returned as read-only views: callers see later additions, but not a list
	/// PrepareForScene replaces.
	/// </summary>
	public ReadOnlyCollection<HitableObject> GetDecoyList()
	{
		return mDecoyList.AsReadOnly();
	}
	
	public ReadOnlyCollection<KnightController> GetKnightList()
	{
		return mKnightList.AsReadOnly();
	}

    public ReadOnlyCollection<CharacterController> GetEnemyList()
	{
		return mCombatZoneEnemyList.AsReadOnly();
	}

    public ReadOnlyCollection<CharacterController> GetGlobalEnemyList()
	{
		return mGlobalEnemyList.AsReadOnly();
	}

    public ReadOnlyCollection<CharacterController> GetAllyList()
	{
		return m_AllyList.AsReadOnly();
	}

	public CombatHUD GetCombatHUD()
	{
		return mCombatHUD;
	}

    public PauseScreen GetPauseScreen()
    {
        return m_PauseScreen;
    }

	#endregion // GetTargetSection

	#region RelatedToGameFlowSection
	/// <summary>
	/// Game pause is tracked apart from battle pause; OnGamePaused and OnGameResumed set it.
	/// </summary>
	public bool IsGamePaused()
	{
		return mGameIsPaused;
	}
	
	public bool IsBattlePaused()
	{
		return mBattleIsPaused;
	}

    /// <summary>
    /// Sets the pause flag, pauses the "SFX" audio category, then raises GamePaused.
    /// </summary>
    public void OnGamePaused()
    {
		mGameIsPaused = true;
        // Only the SFX category is paused; other categories keep playing.
        MonoSingleton<BelmeZa.AudioManager>.Instance.PauseCategory("SFX", 0.0f);
        if (GamePaused != null)
        {
            GamePaused();
        }
	}

    /// <summary>
    /// Mirror of OnGamePaused: clears the flag, resumes "SFX" and raises GameResumed.
    /// </summary>
    public void OnGameResumed()
    {
		mGameIsPaused = false;
        MonoSingleton<BelmeZa.AudioManager>.Instance.UnPauseCategory("SFX", 0.0f);
		if (GameResumed != null)
		{
			GameResumed();
		}
	}
	
	/// <summary>
	/// Pauses combat-zone enemies and all knights. Enemies only in the global list are not paused.
	/// Spawning is paused only when asked.
	/// </summary>
	public void PauseBattle(bool aPauseEnemySpawn = false)
	{
		mBattleIsPaused = true;
		
		foreach (CharacterController aChar in mCombatZoneEnemyList)
		{
			aChar.SetPaused(true);
		}
		
		foreach (KnightController aChar in mKnightList)
		{
			aChar.SetPaused(true);
		}
		
		//Stop spawning when after killing object in the transition after a wave
		if (aPauseEnemySpawn)
		{
			MonoSingleton<EnemySpawnManager>.Instance.PauseEnemySpawning();
		}
	}
	
	/// <summary>
	/// Unpauses the same two groups. It always resumes enemy spawning, whether or not PauseBattle
	/// paused it.
	/// </summary>
	public void ResumeBattle()
	{
		mBattleIsPaused = false;
		
		foreach (CharacterController aChar in mCombatZoneEnemyList)
		{
			aChar.SetPaused(false);
		}
		
		foreach (KnightController aChar in mKnightList)
		{
			aChar.SetPaused(false);
		}
		
		MonoSingleton<EnemySpawnManager>.Instance.ResumeEnemySpawning();
	}

	/// <summary>
	/// Enemies come from the global list, so enemies outside the current zone are hidden too.
	/// Enemies always pass false for the marker argument; knights pass IsHidingKnightMarker.
	/// </summary>
	public void SetCharactersVisible(bool aValueEnemy, bool aValueKnight, bool IsHidingKnightMarker = true)
	{
		foreach (CharacterController aChar in mGlobalEnemyList)
		{
			aChar.SetVisible(aValueEnemy, false);
		}
		
		foreach (KnightController aChar in mKnightList)
		{
            aChar.SetVisible(aValueKnight, IsHidingKnightMarker);
		}


	}
	
	/// <summary>
	/// Loops until the global list is empty, always taking the first entry. This ends only if
	/// ReturnToPool removes the enemy from mGlobalEnemyList, for example through
	/// UnregisterGlobalEnemy.
	/// </summary>
	public void ReturnEnemiesToPool()
	{
		while(mGlobalEnemyList.Count > 0)
		{
			CharacterController lChar = mGlobalEnemyList[0];
			lChar.GetEnemyController().ReturnToPool(true);
		}
	}
	#endregion RelatedToGameFlowSection

	#region Register/Unregister
    
	/// <summary>
	/// Decoys are recorded only while EnemySpawnManager reports an ongoing fight; outside a fight
	/// the call does nothing.
	/// </summary>
	public void RegisterDecoy(HitableObject aDecoy)
	{
		if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
		{
			mDecoyList.Add(aDecoy);

			Power lPower = GetControlledKnight().GetComponent<Power>();

			for (int lIterator = CombatEnemyUtil.GetTargetableEnemyList().Count - 1; lIterator >= 0; --lIterator)
			{
				if (lPower != null && !mCombatZoneEnemyList[lIterator].IsImmuneToColor(lPower.GetPowerData().PowerColor))
				{
                    (mCombatZoneEnemyList[lIterator] as EnemyController).UpdateTarget();
				}
			}
		}
    }
    
    /// <summary>
    /// Removes the decoy; an unknown decoy leaves the list unchanged.
    /// </summary>
    public void UnregisterDecoy(HitableObject aDecoy)
    {
        mDecoyList.Remove(aDecoy);
    }

    /// <summary>
    /// Registering an enemy already in the list does nothing, so the list holds no duplicates.
    /// </summary>
    public void RegisterGlobalEnemy(CharacterController aEnemy)
    {
        if (mGlobalEnemyList.Contains(aEnemy))
            return;

        mGlobalEnemyList.Add(aEnemy);
    }
    
    /// <summary>
    /// Removing an enemy that is not present leaves the list unchanged.
    /// </summary>
    public void UnregisterGlobalEnemy(CharacterController aEnemy)
    {
        mGlobalEnemyList.Remove(aEnemy);
    }

    /// <summary>
    /// Same duplicate guard for the current combat-zone list.
    /// </summary>
    public void RegisterEnemy(CharacterController aEnemy)
    {
        if (mCombatZoneEnemyList.Contains(aEnemy))
            return;

        mCombatZoneEnemyList.Add(aEnemy);
    }
    
    /// <summary>
    /// Moves a character from the enemy side to the ally side. It is dropped from the zone enemy
    /// list only when aWantUnregister is true. Every remaining zone enemy then retargets, using the
    /// arena retarget method for arena allies.
    /// </summary>
    public void RegisterEnemyAsAlly(CharacterController aEnemy, bool aWantUnregister = true, bool aIsArenaAlly = false)
    {
		if (mCombatZoneEnemyList.Contains(aEnemy) && aWantUnregister)
		{
			UnregisterEnemy(aEnemy);
		}

		m_AllyList.Add(aEnemy);

		// Runs after the ally is added, so the retargeting can already see the new ally.
		for (int lIterator = mCombatZoneEnemyList.Count - 1; lIterator >= 0; --lIterator)
		{
			if (aIsArenaAlly) // Arena Ally has no GetPower, so use UpdateArenaTarget() to refresh target
			{
				(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateArenaTarget();
			}
			else
			{
				(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateTarget();
			}
		}
    }
    
    /// <summary>
    /// Removes from the current-zone list only; the global list keeps the enemy.
    /// </summary>
    public void UnregisterEnemy(CharacterController aEnemy)
    {
        mCombatZoneEnemyList.Remove(aEnemy);
    }
    
    /// <summary>
    /// Drops the ally, then makes every zone enemy retarget so none keeps aiming at it.
    /// </summary>
    public void UnregisterEnemyAsAlly(CharacterController aEnemy, bool aIsArenaAlly = false)
    {
		m_AllyList.Remove(aEnemy);
		
		for (int lIterator = mCombatZoneEnemyList.Count - 1; lIterator >= 0; --lIterator)
		{
			if (aIsArenaAlly) // Arena Ally has no GetPower, so use UpdateArenaTarget() to refresh target
			{
				(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateArenaTarget();
			}
			else
			{
				(mCombatZoneEnemyList[lIterator] as EnemyController).UpdateTarget();
			}
		}
	}

	#endregion // Register/Unregister

	#region ForbiddenPower
	/// <summary>
	/// Determines if this instance is a Forbidden battle.
	/// </summary>
	/// <returns><c>true</c> if this instance is a Forbidden battle; otherwise, <c>false</c>.</returns>
	public bool IsMissionForbidden()
	{
		// False when no mission data is set; Unity's object test also counts a destroyed asset as
		// absent.
		return mMissionData && mMissionData.BattleType == EBattleType.MECH_FORBIDDEN;
	}

    /// <summary>
    /// One-shot handler for the spawn manager's UnloadFortrex event, hooked in PreBattleSequence.
    /// </summary>
    private void ReachFirstBattle()
    {
        MonoSingleton<EnemySpawnManager>.Instance.UnloadFortrex -= ReachFirstBattle;
        // In the TryPower scene the intro object is kept; UnloadFight still destroys it later.
        if(MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel != EScene.TryPower)
        {
            DestroyIntroFortrexGameObject();
        }
    }

    /// <summary>
    /// Safe to call repeatedly: the reference is nulled after the first destroy.
    /// </summary>
    void DestroyIntroFortrexGameObject()
    {
        if(m_IntroFortrexGO != null)
        {
            Destroy(m_IntroFortrexGO);
            m_IntroFortrexGO = null;
        }
    }

	#endregion // ForbiddenPower
    
	#region OutOfCombatSection

    /// <summary>
    /// Locks powers and the pause button at once, then ends the fight after aDelayTime seconds (5
    /// by default). A random battle has its mission timer cleared right away.
    /// </summary>
    public void OnFightWon(float aDelayTime = 5.0f)
    {
        if(MonoSingleton<CombatManager>.Instance.CombatHUD != null)
        {
            MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true);
            MonoSingleton<CombatManager>.Instance.CombatHUD.PauseButton.interactable = false;
        }

		// The delay lets the fight's final moments play before the win flow.
		StartCoroutine(DelayFightWon(aDelayTime));

        // The timer is cleared only if RandomMissionTimerManager already exists and the mission is
        // a random battle.
        if (MonoSingleton<RandomMissionTimerManager>.IsInstantiated && MissionData != null && MissionData.m_IsRandomBattle)
        {
            MonoSingleton<RandomMissionTimerManager>.Instance.ClearRandomMission();
        }
    }

    /// <summary>
    /// Arena loss uses the same lock-and-delay pattern as OnFightWon but ends on the world map.
    /// </summary>
    public void OnArenaFightLost(float aDelayTime = 5.0f)
    {
        if (MonoSingleton<CombatManager>.Instance.CombatHUD != null)
        {
            MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true);
            MonoSingleton<CombatManager>.Instance.CombatHUD.PauseButton.interactable = false;
        }

        StartCoroutine(DelayArenaFightLost(aDelayTime));
    }

    /// <summary>
    /// After the delay it records the loss with the controlled knight's HP, cancels powers,
    /// broadcasts combat end, hides the HUD and joystick, and changes to the world map.
    /// </summary>
    IEnumerator DelayArenaFightLost(float aDelayTime)
    {
        yield return new WaitForSeconds(aDelayTime);

        AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Lose, GetControlledKnight().HP, MissionData);

        MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
        Messenger.Broadcast(EventConstants.ON_COMBAT_END);

        // The HUD is hidden only if it is still an active screen.
        if (MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen))
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
        }
        
        if (MonoSingleton<OptionsManager>.Instance.VirtualJoystickActivated())
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.VirtualJoystick].m_Screen);
        }

        MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true, null, false, false, true);
    }
	
	/// <summary>
	/// After the delay it raises OnCombatWin, records the win and cancels powers. It then either
	/// completes an onboarding step, or starts an ending mission event that later reaches
	/// ShowWinScreen, before showing the win screen.
	/// </summary>
	IEnumerator DelayFightWon(float aDelayTime)
    {
		yield return new WaitForSeconds(aDelayTime);

        if (OnCombatWin != null) OnCombatWin();
        AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Win, GetControlledKnight().HP, MissionData);

        MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();

        // At DialogMerlokMission1Wave2, the win screen waits for the MerlokFortrex mission event,
        // which calls ShowWinScreen when done.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokMission1Wave2)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            StartMissionEvent(EMissionEvent.MerlokFortrex);
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventFindLance)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            ShowWinScreen();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.CutSceneKnightsUnite)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            ShowWinScreen();
        }
        else
        {
            ShowWinScreen();
        }
	}

    /// <summary>
    /// Completes at most one onboarding step, chosen by matching both the current step and the
    /// mission order. It then records the win and mission progress and moves to the result screen.
    /// For example, WinMission_2_2 completes only on mission order 5; on order 4 it stays pending.
    /// </summary>
    public void ShowWinScreen()
    {
        m_IsComingFromBattle = true;

        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_1_1 && mMissionData.MissionOrder == 0)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.PlayJestroIntro && mMissionData.MissionOrder == 3)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_2 && mMissionData.MissionOrder == 5)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_3 && mMissionData.MissionOrder == 6)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_4 && mMissionData.MissionOrder == 7)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_5 && mMissionData.MissionOrder == 8)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_6 && mMissionData.MissionOrder == 9)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_8 && mMissionData.MissionOrder == 11)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_10 && mMissionData.MissionOrder == 13)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_11 && mMissionData.MissionOrder == 14)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_3_1 && mMissionData.MissionOrder == 15)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }

        // Records the outcome for CombatWon; OnFightLost writes false.
        m_CombatWon = true;

        // Boss gauntlet wins advance gauntlet progress by the mission's index in its zone; other
        // wins complete the mission by its order.
        if (mMissionData.BattleType == EBattleType.BOSS_GAUNTLET)
        {
            MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.CompleteBossGauntlet(mMissionData.m_IndexInZone);
        }
        else
        {
            MonoSingleton<ProgressionManager>.Instance.CompleteMission(mMissionData.MissionOrder);
        }

        // The first-gem step completes only when crafting onboarding is inactive, challenge
        // onboarding is active, and the mission has a challenge id other than -1.
        if (!MonoSingleton<OnboardingManager>.Instance.IsCraftingActive && MonoSingleton<OnboardingManager>.Instance.IsChallengeActive && mMissionData.MissionChallengeId != -1)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.AcquiredFirstGem);
        }

        EndToWinScreen();
    }

    /// <summary>
    /// Looks up the event's RData and runs it after the win.
    /// </summary>
    void StartMissionEvent(EMissionEvent aMissionEvent)
    {
        RData lMissonEventData = EMissionEventMap.GetValue(aMissionEvent);
        StartCoroutine(RunEndingBattleMissionEvent(lMissonEventData));
    }

    /// <summary>
    /// Waits 2 s, loads the event asset, cancels active powers, then instantiates and launches the
    /// event with OnEndingBattleMissionEvent as its done handler.
    /// </summary>
    IEnumerator RunEndingBattleMissionEvent(RData aMissionEvent)
    {
        yield return new WaitForSeconds(2f);

        yield return aMissionEvent.Load();

        MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();

        // Storing the data makes IsInBattleEvent true. OnEndingBattleMissionEvent disposes the
        // data but leaves the field set until PrepareForScene.
        mBattleEventData = aMissionEvent;
        var missionEvent = Instantiate(aMissionEvent.target) as GameObject;
        mCurrentBattleEvent = missionEvent.GetComponent<MissionEvent>();
        mCurrentBattleEvent.OnEventDone += OnEndingBattleMissionEvent;
        mCurrentBattleEvent.Launch();
    }
    
    /// <summary>
    /// Unhooks the event and clears mCurrentBattleEvent, so UpdateKnightSpawn would give input back
    /// again. It then disposes the asset and continues to the win screen.
    /// </summary>
    void OnEndingBattleMissionEvent()
    {
        mCurrentBattleEvent.OnEventDone -= OnEndingBattleMissionEvent;
        mCurrentBattleEvent = null;
        mBattleEventData.Dispose();

        ShowWinScreen();
    }

    /// <summary>
    /// Broadcasts combat end, hides the combat HUD and joystick, ends combat without a transition,
    /// and loads the result screen.
    /// </summary>
    void EndToWinScreen()
    {
        Messenger.Broadcast(EventConstants.ON_COMBAT_END);

        // The HUD is hidden only if it is still active, for example not already hidden by another
        // path.
        if (MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen))
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
        }

        if (MonoSingleton<OptionsManager>.Instance.VirtualJoystickActivated())
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.VirtualJoystick].m_Screen);
        }

        MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Resultscreen, true, null, false, false, true);
    }

    /// <summary>
    /// Marks the fight lost, broadcasts combat end, and locks every knight with a max-priority
    /// crowd control. It waits for the controlled knight's despawn, then starts the lose-screen
    /// flow without waiting for it.
    /// </summary>
    public IEnumerator OnFightLost()
	{
        MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
        m_CombatWon = false;

        Messenger.Broadcast(EventConstants.ON_COMBAT_END);

		// MAX priority crowd control on each knight stops them acting while the ending plays.
		for (int lIterator = 0; lIterator < mKnightList.Count; ++lIterator)
		{
			mKnightList[lIterator].GetCrowdControlled(new CrowdControlledInfo(EShieldLockedString.FightEnd, null, ECrowdControlPriority.MAX, EPowerColor.NONE));
		}

		// The despawn needs a controlled knight. After it, the knight object is pooled but still
		// in mKnightList, so its HP is still readable below.
		yield return StartCoroutine(DeSpawnCurrentKnight());
        if (OnTutorialBattleFightLost != null)
		{
            OnTutorialBattleFightLost();
		}
        AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Lose, GetControlledKnight().HP, MissionData);
		
		// Started as its own coroutine; OnFightLost returns without waiting for the screen change.
		StartCoroutine(EndToLoseScreen());
	}
	
	/// <summary>
	/// Hides the combat HUD without checking it is active, unlike the win path. It then waits 3 s
	/// and ends combat: TryPower scenes go to the power collection screen, all others to the result
	/// screen.
	/// </summary>
	IEnumerator EndToLoseScreen()
	{
		ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
		
		if (MonoSingleton<OptionsManager>.Instance.VirtualJoystickActivated())
		{
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.VirtualJoystick].m_Screen);
		}
		
		yield return new WaitForSeconds(3f);

        MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();

        // The TryPower path goes through CombatTransitionManager.EndCombat with a screen to open
        // on arrival, not through ChangeLevel.
        if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
        {
            ScreenInfo lScreenInfo = new ScreenInfo(EScreen.PowerCollectionScreen, null);
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.PowerCollection, true, lScreenInfo);
        }
        else
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Resultscreen, true, null, false, false, true);
        }
	}

	#endregion // OutOfCombatSection

	#region BattleEventSection
	
    /// <summary>
    /// Pauses the battle, including enemy spawning, before the event loads, so nothing moves while
    /// the event asset loads.
    /// </summary>
    public void RunBattleEvent(RData aBattleEvent)
    {
        PauseBattle(true);
        StartCoroutine(LoadAndLaunchBattleEvent(aBattleEvent));
    }
    
    IEnumerator LoadAndLaunchBattleEvent(RData aBattleEvent)
    {
        // Loose loot is collected before the event starts.
        MonoSingleton<LootManager>.Instance.VacuumLootableObject();

        // An already-loaded asset is reused without a second Load.
        if (!aBattleEvent.IsLoaded)
        {
            yield return aBattleEvent.Load();
        }
        
        MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();

        mBattleEventData = aBattleEvent;
        var missionEvent = Instantiate(aBattleEvent.target) as GameObject;
        mCurrentBattleEvent = missionEvent.GetComponent<MissionEvent>();
        mCurrentBattleEvent.OnEventDone += OnBattleEventCompleted;
        mCurrentBattleEvent.Launch();
    }

    /// <summary>
    /// Unhooks the event, disposes and nulls its data so IsInBattleEvent turns false, raises
    /// OnBattleEventDone, then resumes the battle. Listeners therefore run while the battle is
    /// still paused.
    /// </summary>
    void OnBattleEventCompleted()
    {
        mCurrentBattleEvent.OnEventDone -= OnBattleEventCompleted;
        mCurrentBattleEvent = null;

        mBattleEventData.Dispose();
        mBattleEventData = null;
        
        if (OnBattleEventDone != null)
        {
            OnBattleEventDone();
        }

        ResumeBattle();
    }

	#endregion // BattleEventSection

	#region CallBySceneFlow
	/// <summary>
	/// Stops the mission's ambient sound and destroys the intro object. It clears the per-fight
	/// lists and HUD references in place, so views handed out earlier now show empty lists.
	/// </summary>
	public void UnloadFight()
	{
        if (mMissionData != null)
        {
            StartCoroutine(MonoSingleton<GameAudioManager>.Instance.StopAndUnloadAmbientSound(mMissionData.m_AmbientSound));
        }

        // Inverse scenes get their level content scale set back to one.
        if (mMissionData != null
            && mMissionData.m_IsInverseScene && m_LevelContent != null && m_LevelContent.transform != null)
        {
			m_LevelContent.transform.localScale = Vector3.one;
        }

        // Intro cleanup runs here as well, for fights left before the first battle was reached.
        DestroyIntroFortrexGameObject();
        mCombatZoneEnemyList.Clear();
        m_AllyList.Clear();
		MonoSingleton<InventoryManager>.Instance.UnloadSpecificPowersDatas();
		mKnightList.Clear();
		mDecoyList.Clear();
        mCombatZoneList.Clear();

        mControlledKnightIndex = 0;

		mCombatHUD = null;
        mMechCombatHUD = null;
		m_VirtualJoystickScreen = null;
		m_PauseScreen = null;
        m_SwitchKnightFlowCoroutine = null;

        m_LevelContent = null;
	}
	
	#endregion // CallBySceneFlow

	#region Getters/Setters
	/// <summary>
	/// Returns the type in the slot not under control: slot 0 gives slot 1 and slot 1 gives slot 0.
	/// With a party of one or none it returns None.
	/// </summary>
	public EKnightType GetReserveKnightType()
	{
		if (MonoSingleton<ProgressionManager>.Instance.GetPartyCount() <= 1)
		{
			return EKnightType.None;
		}
		
		return mPlayerSpawnOrder[(mControlledKnightIndex + 1) % 2];
	}
	
	/// <summary>
	/// Must be called before LoadingCompleted, which subscribes to and plays this sequence.
	/// </summary>
	public void SetIntroSequence(AbstractIntroSequence aIntroSequence)
	{
		mIntroSequence = aIntroSequence;
	}
	
	public CombatCamera GetCombatCamera
	{
		get { return m_CombatCamera; }
	}
	
	public Camera GetCamera
	{
		get { return m_Camera; }
	}
	
	public CombatHUD CombatHUD
	{
		get { return mCombatHUD; }
	}

	public MechCombatHUD MechCombatHUD
	{
		get { return mMechCombatHUD; }
	}

	/// <summary>
	/// Gets the combat zone index which represents its sequence order.
	/// </summary>
	/// <returns>The combat zone index.</returns>
	public int GetCombatZoneIndex(CombatZone aCombatZone)
	{
		// Linear search by component; the index is the zone's position in the list given to
		// SetCombatZoneList.
		for (int lIterator = 0; lIterator < mCombatZoneList.Count; ++lIterator)
		{
			if (mCombatZoneList[lIterator].GetComponent<CombatZone>() == aCombatZone)
			{
				return lIterator;
			}
		}

		// -1 means the zone is not in the current list.
		return -1;
	}
	
	/// <summary>
	/// Stores the mission and adds one to mFightLeft per combat-zone config that has a fight.
	/// Starting from PrepareForScene's -1, three such zones give 2.
	/// </summary>
	public void SetMissionData(MissionData aMissionData)
	{
		mMissionData = aMissionData;
		
		for (int lIterator = mMissionData.m_CombatZoneConfigList.Count - 1; lIterator >= 0; --lIterator)
		{
			if (mMissionData.m_CombatZoneConfigList[lIterator].HasFight())
			{
				++mFightLeft;
			}
		}
	}
	
	public MissionData MissionData
	{
		get { return mMissionData; }
	}
	
	/// <summary>
	/// Replaces the camera reference that LoadingCompleted set from the combat camera.
	/// </summary>
	public void SetCamera(Camera aCam)
	{
		m_Camera = aCam;
	}
	
	/// <summary>
	/// Each preset shake goes through AddCameraShake, so all are ignored before the combat camera
	/// exists.
	/// </summary>
	public void SmallCameraShake()
	{
		AddCameraShake(m_SmallCamShake);
	}
	
	public void MediumCameraShake()
	{
		AddCameraShake(m_MediumCamShake);
	}
	
	public void BigCameraShake()
	{
		AddCameraShake(m_BigCamShake);
	}

	/// <summary>
	/// Does nothing until LoadingCompleted has created the combat camera.
	/// </summary>
	public void AddCameraShake(CamShake aCamShake)
	{
		if (m_CombatCamera != null)
		{
			m_CombatCamera.AddCameraShake(aCamShake);
		}
	}
	
	/// <summary>
	/// Stores the given list itself, not a copy, so changes the caller makes show up here.
	/// </summary>
	public void SetCombatZoneList(List<GameObject> aCombatZoneList)
	{
		mCombatZoneList = aCombatZoneList;
	}
	
	/// <summary>
	/// Gets the combat zone at given index.
	/// </summary>
	/// <returns>The combat zone at given index.</returns>
	/// <param name="aIndex">The index of the combat zone asked.</param>
	public CombatZone GetCombatZoneAtIndex(int aIndex)
	{
		// Indexes at or past the end give null; a negative index throws from the list indexer.
		if (mCombatZoneList.Count <= aIndex)
		{
			return null;
		}

		return mCombatZoneList[aIndex].GetComponent<CombatZone>();
	}
	
	/// <summary>
	/// Without an Entrance set, the world origin is used; PlayFortrexIntro passes this position to
	/// the cutscene.
	/// </summary>
	public Vector3 GetPlayerSpawnPoint()
	{
		if (Entrance == null)
		{
			return Vector3.zero;
		}

		return Entrance.m_CharacterSpawnPoint.transform.position;
	}

	#endregion // Getters/Setters


	#region Cheat
	
	/// <summary>
	/// Sends every living zone enemy to KO after detaching it from its parent, then empties the
	/// zone list. The global list is left as it is.
	/// </summary>
	public void KillAllEnemies()
	{
		for (int lIterator = 0; lIterator < mCombatZoneEnemyList.Count; ++lIterator)
		{
			// Null and already-dead entries are skipped.
			if (mCombatZoneEnemyList[lIterator] != null && !mCombatZoneEnemyList[lIterator].IsDead())
			{
				mCombatZoneEnemyList[lIterator].transform.SetParent(null);
				mCombatZoneEnemyList[lIterator].GoKO();
			}
		}
		// Cleared after the loop, so KO handlers that unregister during the loop cannot shift
		// indexes mid-walk.
		mCombatZoneEnemyList.Clear();
	}

	/// <summary>
	/// Detaches and KOs every non-null ally, walking backward, then empties the ally list.
	/// </summary>
	public void KillAllAllies()
	{
		for (int lIterator = m_AllyList.Count - 1; lIterator >= 0; --lIterator)
		{
			if (m_AllyList[lIterator] != null)
			{
				m_AllyList[lIterator].transform.SetParent(null);
				m_AllyList[lIterator].GoKO();
			}
		}
		
		m_AllyList.Clear();
	}
	
	/// <summary>
	/// Heals every knight in mKnightList, including ones not in the scene.
	/// </summary>
	public void HealCheat()
	{
		foreach(KnightController knight in GetKnightList())
			knight.Heal(214748364);
	}

	#endregion // Cheat

    #region BossRush
    
    /// <summary>
    /// True once any knight has gone KO in a knight mission since the last PrepareForScene.
    /// </summary>
    public bool HasOneKnigthKO
    {
        get { return m_HasOneKnigthKO; }
    }

    public bool CombatWon
    {
        get { return m_CombatWon; }
    }

	/// <summary>
	/// True from SwapKnights until the spawn-in finishes or stops early.
	/// </summary>
	public bool IsSwitchingKnight
	{
		get { return (m_SwitchKnightFlowCoroutine != null); }
	}

    /// <summary>
    /// Read-only view of the counter kept by InitCurrentBossPhase and SwitchBossPhase.
    /// </summary>
    public int CurrentBossPhase
    {
        get { return m_CurrentBossPhase; }
    }

    /// <summary>
    /// True only in a boss gauntlet battle while LegoIdManager reports the token as retrieved.
    /// </summary>
    public bool GauntletDoubleReward
    {
        get { return MissionData != null && MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.BOSS_GAUNTLET && MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved; }
    }

    /// <summary>
    /// The weekly boss fight is the gauntlet's current boss (the first once all are beaten).
    /// </summary>
    public MissionData WeeklyBossMissionData
    {
        // Uses the gauntlet state as the boss index when it is below ALL_BOSSES_DONE, and 0
        // otherwise. Returns null when the world map HUD does not exist.
        get
        {
            int lState = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GauntletState;
            return MonoSingleton<WorldMapManager>.Instance.WorldMapHud != null ? MonoSingleton<WorldMapManager>.Instance.WorldMapHud.GetCurrentGauntletMissionData(lState < (int)BossProgressionManager.EGauntletState.ALL_BOSSES_DONE ? lState : 0) : null;
        }
    }

    // The gauntlet is fought from where the Fortrex stands.
    public Vector3 m_WeeklyBossNodePosition { get { return MonoSingleton<ProgressionManager>.Instance.m_FortrexPos; } }
    
    #endregion // BossRush

#endregion Code
}
