/*
 * Runs an AR shield-scanning scene through a state machine whose entry handlers pass each phase
 * (presentation, intro, ready, scanning, evaluation) to the current flow controller.
 * InitReferences picks that controller from the scan type read in Awake, so it must run before any
 * state change, because the handlers call m_CurrentFlowController. Camera-animation and
 * background-dissolve events link the phases. The finished intro camera starts the device camera,
 * the dissolve then enters ReadyToScan, and Scanning starts a coroutine chain that ends by showing
 * the shield and power name. Update ticks the state machine and retriggers autofocus every ten
 * seconds while the device camera is active.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class Scanner : MonoBehaviour
{

	//========================================================================================================================================
    
	#region Tweaks
	public Color               m_TrackingShieldColor             = new Color(0.0f, 0.0f, 1.0f);
	public Color               m_NearScanningShieldColor         = new Color(0.0f, 1.0f, 0.0f);

	public ShieldScanningCamera m_WorldCamera;
	public Camera m_VuforiaCamera;
	public GameObject m_KnightPodium;
	public GameObject m_EnemyPodium;
	public GameObject m_FortrexFloor;
	public GameObject m_MerlokPowerFX;
	public ScanScreensController m_ScreensController;

	//Error Message Localizations
	public LocalizationID      m_PowerShare_TimeDifference_Title;       // : ID_POWERSHARE_TIMEDIFFERENCE_TITLE
	public LocalizationID      m_PowerShare_TimeDifference_Desc;        // : ID_POWERSHARE_TIMEDIFFERENCE_DESC
	public LocalizationID      m_PowerShare_CodeExpired_Title;          // : ID_POWERSHARE_CODE_EXPIRED_TITLE
	public LocalizationID      m_PowerShare_CodeExpired_Desc;           // : ID_POWERSHARE_CODE_EXPIRED_DESC
	public LocalizationID      m_PowerShareError_InvalidCode_Title;     // : ID_POWERSHAREERROR_INVALID_CODE_TITLE
	public LocalizationID      m_PowerShareError_InvalidCode_Desc;      // : ID_POWERSHAREERROR_INVALID_CODE_DESC
	public LocalizationID      m_PowerShare_TimeZoneError_Title;        // : ID_POWERSHARE_TIMEZONE_TITLE
	public LocalizationID      m_PowerShare_TimeZoneError_Desc;         // : ID_POWERSHARE_TIMEZONE_DESC
	public LocalizationID      m_InvalidCamera_Title;                   // : ID_POWERSHARE_INVALID_CAMERA_TITLE
	public LocalizationID      m_InvalidCamera_Desc;                    // : ID_POWERSHARE_INVALID_CAMERA_DESC

	
	#endregion
	//========================================================================================================================================
	
	#region Attributes

	public StateMachineGame m_StateMachine = new StateMachineGame();

	/// <summary>
	/// Activated in Awake and cleared in OnDestroy.
	/// </summary>
	public List<GameObject> m_GameObjectsToEnable;

	[SerializeField]
	private ShieldScannerVirtualWorldBackground m_Background;

	/// Managers for the different flows.
	public ScanFlowController m_CurrentFlowController;		// Can be set by the tutorial
	/// <summary>
	/// Created only in the non-intro branch of InitReferences, so it stays null for
	/// MechMissionIntro; EnterShieldNotAvailableState, SetComboScanMode and the single-flow checks
	/// in the scanning path dereference it.
	/// </summary>
	private SingleScanFlowController m_SingleScanFlowController;
	public ComboScanFlowController m_ComboScanFlowController;

	public bool m_FakeScanRequired;

	private ShieldDetection m_ShieldDetection;
	/// <summary>
	/// Time.time of the last autofocus trigger. Starting at 0 means the first trigger fires once
	/// Time.time reaches 10 s with the camera active.
	/// </summary>
	private float mLastAutoFocusTimeDone = 0.0f;
	private const float AUTO_FOCUS_TRIGGER_TIMER_IN_SEC = 10.0f;

	public float m_FlourishActivationDelay = 0.7f;		// Delay before the mech appears
	public float m_ScanDuration = 10.0f;				// The duration of being scanned

	public EPowerSelector m_DebugNexScannedPower = new EPowerSelector(EPower.NEXO_BLADE);

	[HideInInspector]
	public bool	m_IsAnalyzingCode = false;

	private	Texture2D m_LightTexture;

	/// <summary>
	/// The same format is registered in OnIntroCameraAnimationCompleted and requested in
	/// CheckLighting; Vuforia returns a camera image only for a format registered with
	/// SetFrameFormat.
	/// </summary>
	public const Vuforia.Image.PIXEL_FORMAT CAM_PIXEL_FORMAT = Vuforia.Image.PIXEL_FORMAT.GRAYSCALE;

	// for luminosity handling
	private float m_LightDetectionTimer = 8.0f;
	/// <summary>
	/// The timer starts equal to the interval, so the first ReadyToScan frame pushes it past 8 s
	/// and lighting is analysed at once.
	/// </summary>
	const float LIGHTING_DETECTION_INTERVAL = 8.0f;

	//dyn create
	private FXScanDetected		m_ScanFX;
	/// <summary>
	/// Taken from the screens controller in LoadingDone; OnEnterScanningState and SetComboScanMode
	/// use it without a null check.
	/// </summary>
	private ParticleSystem		m_StartScanFX;
	private ComboScanIconSetter m_ComboIconSetter;
	/// <summary>
	/// Holds the last frame fetched in CheckLighting, which runs on every unblocked ReadyToScan
	/// update.
	/// </summary>
	private Vuforia.Image		m_FriendScanImage;

	const float WAITING_SETTING_DURATION = 1.0f;
	private const float IDLE_DURATION_AFTER_SCAN = 0.6f;
	/// <summary>
	/// True from entering Scanning until WaitAndPlayEnding starts the shield launch. While set,
	/// re-entering ReadyToScan only returns to the virtual world, and app pause leaves the world
	/// camera disabled.
	/// </summary>
	private bool m_CurrentlyScanning = false;

	public float initialShieldScanTime = 6.0f; //duration for the shield scan when we scan a regular combo or a single power
	public float merlokShieldScanTime = 0.1f; // duration for the shield scan when we scan marlok (need to be fast)

	/// <summary>
	/// Default only; Awake overwrites it, and afterwards only SetComboScanMode changes it.
	/// </summary>
	private EScanType m_ScanType = EScanType.ScanOnlyCombo;

	private Color FORBIDDEN_COLOR = new Color (0.1764f, 0.05882f, 0.2862f, 0.1294f);

	private bool m_FirstScan = true;		// Set to false when you enter a scan state other than the intro.

	public float m_FortrexAppearDelay = 0.05f;
	public float m_FortrexDisappearDelay = 0.58f;

	#endregion
	//========================================================================================================================================

	#region Init & Destroy

	private void Awake()
	{
		// Built first so that ChangeState and the Update ticks have registered handlers.
		InitStateMachine();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Read once per scene; it decides the FX in LoadingDone and the flow controllers in
		// InitReferences.
		m_ScanType = MonoSingleton<CombatTransitionManager>.Instance.NextScanType;
		bool communityScan = true;
		if (communityScan)
			foreach (GameObject toEnable in m_GameObjectsToEnable)
				toEnable.SetActive(true);
		// References to the UI are set later in InitReferences, not here.
		m_ShieldDetection = new ShieldDetection();
		m_ShieldDetection.m_ComboScanner = this;
	}

	void OnDestroy()
	{
		// Turns off the torch and restores the device sleep setting that Awake overrode.
		CameraDevice.Instance.SetFlashTorchMode (false);
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		m_ShieldDetection = null;

		Object.Destroy (m_ComboIconSetter);
		m_ComboIconSetter = null;

		m_VuforiaCamera = null;
		m_KnightPodium = null;
		m_EnemyPodium = null;
		m_Background = null;
		m_FortrexFloor = null;
		m_ScreensController = null;
		m_StartScanFX = null;
		
		m_GameObjectsToEnable.Clear ();
		m_ShieldDetection = null;
		m_CurrentFlowController = null;
		m_SingleScanFlowController = null;
		m_ComboScanFlowController = null;
		m_LightTexture = null;
		m_FriendScanImage = null;

		// The device camera is deinitialised and the code reader stopped only after all references
		// are dropped.
		CameraDevice.Instance.Deinit();
		QRCodeHandler.StopCodeReader();
	}

	public void LoadingDone()
	{
		// MechMissionIntro and ScanOnlyCombo use the combo-detection FX; any other type, such as
		// ScanOnlyPower, uses the single-scan FX.
		bool combo = m_ScanType == EScanType.MechMissionIntro || m_ScanType == EScanType.ScanOnlyCombo;
		SetScanDetectedFX(combo);
		m_StartScanFX = m_ScreensController.FXStartScan;
		// Stopped here so it plays only when SetComboScanMode switches to single mode and restarts
		// it.
		if(m_StartScanFX)
			m_StartScanFX.Stop ();
	}

	void SetScanDetectedFX(bool aCombo)
	{
		// If the chosen FX is missing, m_ComboIconSetter keeps its previous value.
		m_ScanFX = (aCombo) ? m_ScreensController.FXComboScan : m_ScreensController.FXSingleScan;
		if (m_ScanFX) 
			m_ComboIconSetter = m_ScanFX.GetComponent<ComboScanIconSetter> ();
	}

	public void CheckForbiddenColor()
	{
		if (MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatForbidden) 
		{
			// Snaps the background back first so the forbidden tint is applied to the virtual
			// world view.
			GetBackToVirtualWorldSuperInstant ();
			SetBackgroundColor (FORBIDDEN_COLOR);
		}
	}

	public void InitReferences ()
	{
		m_ShieldDetection.SetupReferences(m_ScreensController.ComboScanUI, this);

		// For the mission intro, any existing intro controller has its coroutines stopped and its
		// mech deleted before it is destroyed, so a repeated call leaves no orphan mech.
		if (m_ScanType == EScanType.MechMissionIntro) 
		{
			if (m_ComboScanFlowController != null && m_ComboScanFlowController.GetComponent<MechIntroScanFlowController>() != null)
			{
				MechIntroScanFlowController aScanFlow = gameObject.GetComponent<MechIntroScanFlowController>();
				aScanFlow.StopSpecificCoroutines();
				aScanFlow.DeleteCurrentMech();
				Destroy(aScanFlow);
			}
			m_ComboScanFlowController = gameObject.AddComponent<MechIntroScanFlowController>();
			(m_ComboScanFlowController as MechIntroScanFlowController).Init(this);
			m_CurrentFlowController = m_ComboScanFlowController;
		    } else {	
			// Both controllers are added so SetComboScanMode can later switch between them;
			// ScanOnlyCombo starts on combo and any other type starts on single.
			m_ComboScanFlowController = gameObject.AddComponent<ComboScanFlowController> ();
			m_ComboScanFlowController.Init (this);
			m_SingleScanFlowController = gameObject.AddComponent<SingleScanFlowController> ();
			m_SingleScanFlowController.Init (this);
			
			if (m_ScanType == EScanType.ScanOnlyCombo) {
				m_CurrentFlowController = m_ComboScanFlowController;
			} else {
				m_CurrentFlowController = m_SingleScanFlowController;
			}
		}

		// Resets the background instantly and hands the world camera to CombatManager.
		GetBackToVirtualWorldSuperInstant();
		MonoSingleton<CombatManager>.Instance.SetCamera(m_WorldCamera.GetComponent<Camera>());
    }

	public void SetKnightColorBG()
	{
		// Skipped for forbidden combats so the tint from CheckForbiddenColor is kept.
		if (!MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatForbidden) 
		{
			SetBackgroundColorFromKnightType(ProgressionManager.Instance.GetLastFirstUsedKnight());
		}
	}

	#endregion
	//========================================================================================================================================

	#region Public Event
	
	public void StartMissionPresentation()
	{
		ChangeState(COMBO_SCAN_STATE.Presentation);
	}

	public void StartIntro()
	{
		ChangeState(COMBO_SCAN_STATE.IntroAnimation);
	}

	// Called when starting the scan fight
	public void FightToScanTransition()
	{
		m_CurrentFlowController.StartScanFX();
		// OnIntroCameraAnimationCompleted starts the device camera, unsubscribes itself a second
		// later and begins the dissolve that leads to ReadyToScan.
		m_WorldCamera.OnAnimationCompleted += OnIntroCameraAnimationCompleted;
		m_WorldCamera.PlayFightToScanAnim();
		m_ScreensController.StartScan();
	}

	public void FinishScanningState()
	{
		m_ComboScanFlowController.InstantFinishScan();
	}

	public void StartCameraTransitionToFightMode()
	{
		m_ComboScanFlowController.StartCameraTransitionToFightMode();
	}

	public void OnTryRoomDone()
	{
		m_ComboScanFlowController.ExitFightMode();
	}

	#endregion
	//========================================================================================================================================

	#region State Machine

	private void InitStateMachine()
	{
		// Each state gets an OnEnter handler; ReadyToScan is the only one that also has an Update
		// handler, run each frame through SMUpdate.
		m_StateMachine.AddState(COMBO_SCAN_STATE.Presentation, StateMachineGame.TypeActionState.OnEnter, OnEnterPresentationState);
		
		m_StateMachine.AddState(COMBO_SCAN_STATE.IntroAnimation, StateMachineGame.TypeActionState.OnEnter, OnEnterIntroAnimationState);

		m_StateMachine.AddState(COMBO_SCAN_STATE.ReadyToScan, StateMachineGame.TypeActionState.OnEnter, OnEnterReadyToScan);
		
		m_StateMachine.AddState(COMBO_SCAN_STATE.ReadyToScan, StateMachineGame.TypeActionState.Update, UpdateReadyToScanState);

		m_StateMachine.AddState(COMBO_SCAN_STATE.SingleScanFinished, StateMachineGame.TypeActionState.OnEnter, OnEnterSingleScanFinished);
		
		m_StateMachine.AddState(COMBO_SCAN_STATE.Scanning, StateMachineGame.TypeActionState.OnEnter, OnEnterScanningState);

		m_StateMachine.AddState(COMBO_SCAN_STATE.Evaluation, StateMachineGame.TypeActionState.OnEnter, EnterEvaluationState);

		m_StateMachine.AddState(COMBO_SCAN_STATE.Empty, StateMachineGame.TypeActionState.OnEnter, OnEnterEmpty);
    }

	public void ChangeState(System.Enum aState)
	{
		// Asking for the current state does nothing, so OnEnter does not rerun; RestartState
		// passes through Empty to force a re-entry.
		if(	m_StateMachine != null && !m_StateMachine.CompareState(aState))
			m_StateMachine.SetState(aState);
	}

	public bool IsState(System.Enum aState)
	{
		return m_StateMachine.CompareState(aState);
	}

	protected virtual void Update()
	{
		if(m_StateMachine != null)
			m_StateMachine.SMUpdate();
		
		// Autofocus runs only while the Vuforia camera is active; the state machine still ticks
		// otherwise.
		if (!CameraDevice.Instance.IsActive())
			return;

		// Example: last trigger at 3 s and Time.time at 13 s gives 10 ≥ 10, so autofocus fires.
		float myTimerUDT = Time.time - mLastAutoFocusTimeDone;
		
		if( myTimerUDT >= AUTO_FOCUS_TRIGGER_TIMER_IN_SEC )
		{
			AutoFocus ();
		}
	}

	void AutoFocus()
	{
		// The timestamp is set before the coroutine starts, so the next frames don't start another
		// one.
		mLastAutoFocusTimeDone = Time.time;
		StartCoroutine (TriggerAutoFocus());
	}

	IEnumerator TriggerAutoFocus()
	{
		// Triggers a single focus pass, waits one second, then returns to continuous autofocus;
		// the returned success flags change nothing.
		if (!CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO)) {
		}

		yield return new WaitForSeconds (WAITING_SETTING_DURATION);

		if (!CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO)) {
		}
	}

	private void FixedUpdate()
	{
		if(m_StateMachine != null)
			m_StateMachine.SMFixedUpdate();
	}

	private void LateUpdate()
	{
		if(m_StateMachine != null)
			m_StateMachine.SMLateUpdate();
	}

	private void OnEnterPresentationState()
	{
		m_CurrentFlowController.OnEnterPresentationState();
    }

	private void OnEnterIntroAnimationState()
	{
		m_CurrentFlowController.OnEnterIntroState();
		// The floor is hidden as the intro starts; the scan FX and rise animation follow 0.2 s
		// later.
		m_FortrexFloor.SetActive(false);
		StartCoroutine (DelayScanFX ());
	}

	IEnumerator DelayScanFX()
	{
		yield return new WaitForSeconds (0.2f);
		m_CurrentFlowController.StartScanFX ();
		m_CurrentFlowController.PlayGoUpAnim();
		// The intro path reaches the same completion handler as FightToScanTransition, so both
		// lead to the dissolve and ReadyToScan.
		m_WorldCamera.OnAnimationCompleted += OnIntroCameraAnimationCompleted;
	}

	public void OnEnterReadyToScan()
	{
		// Reached again during a scan (for example through focus-in), it skips the scan UI and
		// only returns to the virtual world after 2 s.
		if (!m_CurrentlyScanning) {
			
			m_ScreensController.ShowScanUIScreen ();
			m_CurrentFlowController.OnEnterReadyToScanState ();
			StartCoroutine (EnterReadyToScanState ());
		} 
		else {
			StartCoroutine (GetBackToVirtualWorldDelayed ());
		}
	}

	IEnumerator GetBackToVirtualWorldDelayed()
	{
		yield return new WaitForSeconds (2.0f);
		GetBackToVirtualWorld ();
	}

	IEnumerator EnterReadyToScanState()
	{
		// The object tracker starts one second after entering the state, not right away.
		yield return new WaitForSeconds(1.0f);
		Vuforia.ObjectTracker myTracker = TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
		if(myTracker != null)
		{
			myTracker.Start();
		}
	}

	public void UpdateReadyToScanState()
    {
		// Scanning and lighting checks pause while a power popup is shown, a video plays or a code
		// is being analysed.
		if (ProgressionManager.PowerProgressionManager.IsPopupPoppedUp || MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying || m_IsAnalyzingCode) 
		{
            return;
        }

		CheckLighting();

		m_CurrentFlowController.UpdateReadyToScanState();
	}

	void CheckLighting()
	{
		// The image is fetched every unblocked frame but analysed only once the timer passes 8 s.
		// Example: at 60 fps, about 480 frames pass between analyses.
		m_LightDetectionTimer += Time.deltaTime;

		m_FriendScanImage = CameraDevice.Instance.GetCameraImage (CAM_PIXEL_FORMAT);

		if (m_FriendScanImage != null) {
			if (m_LightDetectionTimer > LIGHTING_DETECTION_INTERVAL) {
				m_LightDetectionTimer = 0.0f;

				// The texture is reallocated only when the camera image size changes; otherwise
				// the buffer is reused.
				if (m_LightTexture == null || m_LightTexture.width != m_FriendScanImage.Width || m_LightTexture.height != m_FriendScanImage.Height)
					m_LightTexture = new Texture2D (m_FriendScanImage.Width, m_FriendScanImage.Height);
				m_FriendScanImage.CopyToTexture (m_LightTexture);

				QRCodeHandler.AnalyseLighting (m_LightTexture);
			}
		}
	}

	public void OnEnterSingleScanFinished()
	{
		m_ScreensController.ShowScanFinishedUIScreen ();
	}

	private void OnEnterScanningState()
	{
		// Order matters: the flag and the disabled world camera guard the pause and re-entry
		// handlers before the flow controller starts and the shake runs for m_ScanDuration.
		m_CurrentlyScanning = true;
		m_WorldCamera.enabled = false;
		m_ScreensController.HideScanScreen();
		GetBackToVirtualWorld();
		m_CurrentFlowController.StartScanningState();
		m_WorldCamera.PlayShakingAnimation(m_ScanDuration);

		if (m_CurrentFlowController.FlowType == EScanFlowType.SINGLE) {
			string myShieldScanningSound;
			// In single flow a Merlok power takes precedence over a forbidden one when picking the
			// scanning sound.
			if (m_SingleScanFlowController.CurrentScannedPower.m_IsMerlokPower)
				myShieldScanningSound = EShieldScanningSound.MERLOK_SHIELD_SCANNING;
			else if (m_SingleScanFlowController.CurrentScannedPower.m_IsForbiddenPower)
				myShieldScanningSound = EShieldScanningSound.FORBIDDEN_SHIELD_SCANNING;
			else
				myShieldScanningSound = EShieldScanningSound.SHIELD_SCANNING;

			PlaySound (myShieldScanningSound);
		} 
		else if (m_CurrentFlowController.FlowType == EScanFlowType.COMBO)
			PlaySound (m_ComboScanFlowController.IsForbidden ? EShieldScanningSound.FORBIDDEN_SHIELD_SCANNING : EShieldScanningSound.SHIELD_SCANNING);

		m_StartScanFX.Stop ();
		m_StartScanFX.Clear ();

		// The device camera stops here; it is started again only in OnIntroCameraAnimationEnding.
		CameraDevice.Instance.Stop();

		StartCoroutine (WaitAndPlayEnding());
    }

	IEnumerator WaitAndPlayEnding()
	{
		// A single-scan Merlok power waits 0.1 s, and every other case waits 6 s. Non-intro
		// example: 6 + 4 = 10 s before launch, or 0.1 + 4 = 4.1 s for Merlok. The intro adds 0.8 s
		// instead of the download FX.
		float initialWaitDuration = (m_CurrentFlowController.FlowType == EScanFlowType.SINGLE && m_SingleScanFlowController.CurrentScannedPower.m_IsMerlokPower) ? merlokShieldScanTime : initialShieldScanTime;

		yield return new WaitForSeconds (initialWaitDuration);

		if (m_ScanType != EScanType.MechMissionIntro)
			m_ScanFX.SetActive(FXScanDetected.ScanFXName.SCAN_COMPLETED, true, m_ComboScanFlowController.IsForbidden);	

		yield return new WaitForSeconds (4.0f);

		if (m_ScanType != EScanType.MechMissionIntro)
			m_ScanFX.SetActive(FXScanDetected.ScanFXName.DOWNLOAD, true, m_ComboScanFlowController.IsForbidden);
		else
			yield return new WaitForSeconds(0.8f);

		StartCoroutine (LaunchComboOnMechShield ());
		// Cleared right after the launch coroutine starts, not when it finishes.
		m_CurrentlyScanning = false;
	}
	
    public IEnumerator LaunchComboOnMechShield()
    {
		m_CurrentFlowController.ShowShield();
		bool goldenMechEnabled = false;
		// Golden mech is set when any combo power is Merlok and the controlled mech is a ClayMech;
		// the result is stored in progression and applied to the mech visuals.
		for(int i = 0; i < m_ComboScanFlowController.m_Powers.Count; ++i)
		{
			if(m_ComboScanFlowController.m_Powers[i].m_IsMerlokPower && MonoSingleton<CombatManager>.Instance.GetControlledMech().GetKnightType() == EKnightType.ClayMech)
			{
				goldenMechEnabled = true;
			}
		}
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_GoldenClayMechEnabled = goldenMechEnabled;
		MonoSingleton<CombatManager>.Instance.GetControlledMech().VisualController.SetVisualFromProgression(goldenMechEnabled);

		// First scan waits for the camera-down event (OnCameraDownAnimationCompleted). Later scans
		// outside Evaluation play the go-down animation directly. In Evaluation the mech
		// flourishes in place and the evaluation screen is hidden.
		if (m_FirstScan) 
		{
			m_CurrentFlowController.PlayGoDownFromScanAnim ();
			m_WorldCamera.OnAnimationCompleted += OnCameraDownAnimationCompleted;
		} 
		else if (!m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation)) 
		{
			m_CurrentFlowController.PlayGoDownFromScanAnim();
		}
		else 
		{
			m_ComboScanFlowController.MechAnimController.SetTrigger("FlourishIn");
			m_ScreensController.HideEvaluation();
		}
		yield return StartCoroutine(WaitForImpactPacticleToComplete());

		// On a first scan the camera-down event handler does the follow-up. In Evaluation, the
		// state is re-entered so its OnEnter runs again. Otherwise the ending camera animation
		// starts.
		if (m_FirstScan) {
		} else if (m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation)) {
			m_CurrentFlowController.CameraDownAnimCompleted ();
			yield return StartCoroutine (RestartState (COMBO_SCAN_STATE.Evaluation));
		} else {
			m_CurrentFlowController.CameraDownAnimCompleted ();
			StartCoroutine (WaitForEndingCameraAnimation ());
		}

		// The power name is shown last, after the branch above.
		yield return StartCoroutine (m_CurrentFlowController.ShowPowerName ());
    }

	public IEnumerator RestartState(COMBO_SCAN_STATE aState)
	{
		// Passing through Empty and waiting to the end of the frame gets past ChangeState's
		// same-state guard, so aState's OnEnter runs again.
		ChangeState (COMBO_SCAN_STATE.Empty);
		yield return new WaitForEndOfFrame();
		ChangeState (aState);
	}

	/// <summary>
	/// Entering Empty runs nothing; RestartState uses it as the state in between.
	/// </summary>
	private void OnEnterEmpty()
	{

	}

	private void EnterEvaluationState()
	{
		m_CurrentFlowController.OnEnterEvalState ();

		m_KnightPodium.SetActive (true);
		// The mech-intro flow gets the podium but no evaluation screen.
		if (!(m_CurrentFlowController is MechIntroScanFlowController))
			m_ScreensController.ShowEvaluationScreen();
	}

	private void OnIntroCameraAnimationCompleted()
	{
		// The frame format is registered before the camera starts so CheckLighting can fetch
		// grayscale images.
		CameraDevice.Instance.SetFrameFormat(CAM_PIXEL_FORMAT, true);
		StartCoroutine (OnIntroCameraAnimationEnding ());
	}

	IEnumerator OnIntroCameraAnimationEnding()
	{
		CameraDevice.Instance.Start();
		yield return new WaitForSeconds (1.0f);

		// The handler unsubscribes itself only after the one-second delay; the dissolve listener
		// is attached after the dissolve starts.
		m_WorldCamera.OnAnimationCompleted -= OnIntroCameraAnimationCompleted;
		DisolveVirtualWorld();
		m_Background.OnDisolveAnimationCompleted += OnDeviceCameraCompletlyVisible;
	}

	private void OnDeviceCameraCompletlyVisible()
	{
		// A one-shot handler: it unsubscribes before moving to ReadyToScan.
		m_Background.OnDisolveAnimationCompleted -= OnDeviceCameraCompletlyVisible;
		ChangeState(COMBO_SCAN_STATE.ReadyToScan);
	}

	IEnumerator WaitForImpactPacticleToComplete()
	{
		m_CurrentFlowController.PlayFlourishAnim();
        yield return new WaitForSeconds(IDLE_DURATION_AFTER_SCAN);
	}	
	
	#endregion
	//========================================================================================================================================

	#region Other Events

	public void OnShieldOnMechFocusOut ()
	{
		// Ignored during Evaluation so the evaluation screen is not replaced.
		if(!m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation))
			ChangeState(COMBO_SCAN_STATE.SingleScanFinished);
	}
	
	public void OnShieldOnMechFocusIn()
	{
		// Single flow never returns to ReadyToScan on focus-in, and Evaluation blocks it for every
		// flow.
		if(m_CurrentFlowController.FlowType != EScanFlowType.SINGLE && !m_StateMachine.CompareState(COMBO_SCAN_STATE.Evaluation))
			ChangeState(COMBO_SCAN_STATE.ReadyToScan);
	}

	private void OnCameraDownAnimationCompleted()
	{
		// One-shot handler for the first-scan path in LaunchComboOnMechShield.
		m_WorldCamera.OnAnimationCompleted -= OnCameraDownAnimationCompleted;
		m_CurrentFlowController.CameraDownAnimCompleted ();
		StartCoroutine(WaitForEndingCameraAnimation());
	}

	IEnumerator WaitForEndingCameraAnimation()
	{
		yield return null; // smooths the camera's return by removing a frame freeze caused by the particle effect.
		// Subscribes before the shake starts so the completion after the shake reaches
		// OnCameraDownForReal.
		m_WorldCamera.OnAnimationCompleted += OnCameraDownForReal;
		m_WorldCamera.PlayImpactShakingAnimation(1.0f);
		m_WorldCamera.CompleteEndingAnimAfterShake();
	}

	private void OnCameraDownForReal()
	{
		m_WorldCamera.OnAnimationCompleted -= OnCameraDownForReal;
		m_CurrentFlowController.OnCameraDownFromScanForReal();
	}

	private void OnApplicationPause(bool aPauseStatus)
	{
		// While scanning, the world camera stays disabled as OnEnterScanningState set it, whatever
		// the pause state.
		if (!m_CurrentlyScanning)
			m_WorldCamera.enabled = !aPauseStatus;
	}

	private void OnApplicationFocus(bool state)
	{
    }

	#endregion
	//========================================================================================================================================

	#region Utils

	public void PlaySound(string aSoundName)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound (aSoundName);
	}

	#endregion
	//========================================================================================================================================
	
	#region Shield Detection

	// on a shield found
	public bool OnShieldFound(GameObject aShield)
	{
		m_ShieldDetection.OnShieldFound(aShield);
		// Returns true in every case, whatever ShieldDetection decides.
		return true;
	}

	// on a tracking on a shield lost
	public void OnShieldLost(GameObject aShieldLost)
	{
		// Checked because OnDestroy nulls the detector while tracking callbacks may still arrive.
		if (m_ShieldDetection != null)
			m_ShieldDetection.RemoveShield (aShieldLost);
	}

	#endregion
	//========================================================================================================================================

	#region Important Shield Problems

	public void EnterShieldNotAvailableState(GameObject aShield, uint aInvalidShieldBorderId)
	{
		// Shows the scanned power, tints the shield red, then after 3 s clears the power and
		// returns to ReadyToScan.
		ChangeState (COMBO_SCAN_STATE.ShieldNotAvailable);
		m_ScreensController.ComboScanUI.SetPower (m_SingleScanFlowController.CurrentScannedPower);

		PlaySound (EShieldScanningSound.SHIELD_LOST);

		aShield.GetComponent<ImageIgloo> ().color = Color.red;
		StartCoroutine (WaitForShieldNotAvailableMessage ());
	}

	IEnumerator WaitForShieldNotAvailableMessage()
	{
		yield return new WaitForSeconds (3.0f);
		m_ScreensController.ComboScanUI.SetPower (null);
		ChangeState (COMBO_SCAN_STATE.ReadyToScan);
	}

	#endregion
	//========================================================================================================================================


	//========================================================================================================================================

	#region Getters & setters

	public Transform MechTransform
	{
		get 
		{
			// Returns null without a combo controller; a missing mech is recreated through
			// ResetMech before its transform is returned.
			if(m_ComboScanFlowController == null)
			{
				return null;
			}
			if(m_ComboScanFlowController.Mech == null)
			{
				m_ComboScanFlowController.ResetMech();
			}
			return m_ComboScanFlowController.Mech.transform;
		}
	}
	
	public Transform EnemyTransform
	{
		get 
		{
			// Works only when the combo controller's object carries a MechIntroScanFlowController,
			// which InitReferences adds only for MechMissionIntro.
			return m_ComboScanFlowController.GetComponent<MechIntroScanFlowController>().Enemy.transform;
		}
	}


	public ShieldDetection ShieldDetection
	{
		get
		{
			return m_ShieldDetection;
		}
	}

	public SingleScanFlowController GetSingleFlowControler()
	{		
		return m_SingleScanFlowController;
	}

	public EScanType ScanType
	{
		get
		{
			return m_ScanType;
		}
	}

	public bool FirstScan
	{
		get
		{
			return m_FirstScan;
		}
		set
		{
			m_FirstScan = value;
		}
	}
	
	public void SetComboScanMode(bool aValue)
	{
		// The FX are reset and reselected even when the mode does not change.
		m_ScanFX.SetActiveAll (false,false);
		SetScanDetectedFX (aValue);
		
		// Example: ScanOnlyCombo with aValue true returns here, and so does ScanOnlyPower with
		// false; only a real switch goes on to update progression and objects.
		if((m_ScanType == EScanType.ScanOnlyCombo && aValue) || (m_ScanType == EScanType.ScanOnlyPower && !aValue))
			return;
		m_ScanType = (aValue) ? EScanType.ScanOnlyCombo : EScanType.ScanOnlyPower;
		
		MonoSingleton<ProgressionManager>.Instance.LastScanType = m_ScanType;
		
		// Exactly one of knight and mech stays visible, matching the new mode.
		m_SingleScanFlowController.KnightGO.SetActive(!aValue);
		m_ComboScanFlowController.Mech.gameObject.SetActive(aValue);

		if (aValue) {
			m_ScanFX.SetActive(FXScanDetected.ScanFXName.START_AND_IDLE, true, false);
			// first custom
			m_StartScanFX.Stop();
			
			m_CurrentFlowController = m_ComboScanFlowController;
			
			m_ComboScanFlowController.MechAnimController.SetTrigger("FlourishIn"); 
		}
		else {
			// Single mode blocks screen buttons, restarts the start FX at the knight's position
			// and makes the single controller current.
			m_ScreensController.ComboScanUI.EnableScreenButtonBlocker();
			m_ScanFX.SetActive(FXScanDetected.ScanFXName.START_AND_IDLE, false, false);
			// first custom
			m_StartScanFX.Simulate(-0.1f);
			m_StartScanFX.Play();
			m_StartScanFX.transform.parent.position = m_SingleScanFlowController.m_KnightPos;
			m_CurrentFlowController = m_SingleScanFlowController;
			
			m_SingleScanFlowController.KnightAnimController.SetTrigger("StartPower");
		}
		// The podium moves under whichever model the new mode shows.
		m_KnightPodium.transform.position = (aValue) ? m_ComboScanFlowController.MechPodiumPos : m_SingleScanFlowController.m_KnightPos;
	}

	/// <summary>
	/// These wrappers forward to the background component and hold no state of their own.
	/// </summary>
	public void GetBackToVirtualWorldInstant()
	{	
		m_Background.GetBackToVirtualWorldInstant ();
	}

	public void GetBackToVirtualWorldSuperInstant()
	{	
		m_Background.GetBackToVirtualWorldSuperInstant ();
	}

	public void GetBackToVirtualWorld()
	{	
		m_Background.GetBackToVirtualWorld ();
	}

	public void SetBackgroundColorFromKnightType(EKnightType aType)
	{	
		m_Background.SetBackgroundColorFromKnightType (aType);
	}

	public void SetBackgroundColor(Color aType)
	{	
		m_Background.SetBackgroundColor(aType);
	}

	public void DisolveVirtualWorld()
	{
		m_Background.DisolveVirtualWorld();
	}

	public FXScanDetected GetCurrentScanFX()
	{
		return m_ScanFX;
	}
	public FXScanDetected GetComboScanFX()
	{
		// Returns the combo FX whatever the mode, unlike GetCurrentScanFX.
		return m_ScreensController.FXComboScan;
	}

	public ParticleSystem GetSingleScanFX()
	{
		return m_StartScanFX;
	}

	public ComboScanIconSetter GetIconSetter()
	{
		return m_ComboIconSetter;
	}

	#endregion
}
