/*
 * Runs the combo scan flow: it places the player mech in front of the scanner, reads three shield
 * powers into m_Powers, applies and saves them, then moves the scanner into fight mode and back.
 * Init must run first, because it builds the mech and registers the fight-mode and transition
 * handlers on the scanner's state machine; OnDestroy removes the same handlers. m_Powers is shared
 * by scanning, applying, FX and UI code, and those methods index entries 0 to 2 directly. Handlers
 * on the mech's dash-done event and on the camera's animation-completed event are added before a
 * step and removed by the handler itself, so each fires once per step. The floor coroutine runs on
 * the CoroutineManager singleton and is tracked in m_TransitionCoroutine, so starting a new one
 * first stops the previous one.
 */
#define ENABLE_ANALYTICS

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using Vuforia;


public class ComboScanFlowController : ScanFlowController
{
	/// <summary>
	/// Shields that dropped out of tracking, each with a countdown (5 seconds from
	/// AddToRecentlyLostShields), so they still count toward the three-shield total in
	/// UpdateReadyToScanState until their time runs out.
	/// </summary>
	public List<NexShields> m_RecentlyLostShieldsList;
	/// <summary>
	/// Scanned or restored powers; once filled it is read by index 0, 1 and 2, so it must hold
	/// three entries before ApplyScannedCombo, StartScanningState or IsForbiddenPowers run.
	/// </summary>
	public List<GenericPowerData> m_Powers = new List<GenericPowerData>();
	/// <summary>
	/// Set in ApplyScannedCombo from IsForbiddenPowers and read through IsForbidden to choose the
	/// forbidden variant of each scan FX.
	/// </summary>
	bool m_Forbidden;

	protected MechController m_Mech;

	protected KnightVisualReference m_MechVisualReference;
	protected Animator m_MechAnimationController;

	/// <summary>
	/// Handle to a coroutine owned by CoroutineManager rather than this component, so
	/// StopAllCoroutines here does not end it; StopTransitionCoroutine stops it explicitly.
	/// </summary>
	protected Coroutine m_TransitionCoroutine;

	public override EScanFlowType FlowType { get { return EScanFlowType.COMBO; } }

	/// <summary>
	/// Order matters: the knight is selected in CombatManager before CreateMech fetches the
	/// controlled mech, and CreateMech sets the animator that the next line uses.
	/// </summary>
	public override void Init(Scanner aScanner)
	{
		m_RecentlyLostShieldsList = new List<NexShields>();
		
		m_Scanner = aScanner;

		MonoSingleton<CombatManager>.Instance.SetupSelectedKnightWithoutPooling(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedMech());
		CreateMech();
		m_MechAnimationController.SetBool("ScanOut", true);
		
		m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.FightMode, StateMachineGame.TypeActionState.OnEnter, OnEnterFightMode);
		m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.FightMode, StateMachineGame.TypeActionState.OnExit, OnExitFightMode);
		m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.TransitionToFight, StateMachineGame.TypeActionState.OnEnter, OnEnterTransitionToFight);
	}
	/// <summary>
	/// Mirrors Init: deletes the mech and unregisters the same three state handlers, so m_Scanner
	/// must already be set by Init.
	/// </summary>
	protected virtual void OnDestroy()
	{
		DeleteCurrentMech();

		m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.FightMode, StateMachineGame.TypeActionState.OnEnter, OnEnterFightMode);
		m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.FightMode, StateMachineGame.TypeActionState.OnExit, OnExitFightMode);
		m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.TransitionToFight, StateMachineGame.TypeActionState.OnEnter, OnEnterTransitionToFight);
	}

	/// <summary>
	/// Unsubscribes OnMechBackFromTry before destroying the mech, and nulls the fields so that
	/// OnEnterFightMode sees no mech and builds a new one.
	/// </summary>
	public override void DeleteCurrentMech()
	{
		if (m_Mech == null) { return; }

		m_Mech.OnDashDone -= OnMechBackFromTry;
		Destroy(m_Mech.gameObject);
		m_Mech = null;
		m_MechAnimationController = null;
	}

	/// <summary>
	/// The transition coroutine runs on CoroutineManager, so it needs its own stop besides
	/// StopAllCoroutines.
	/// </summary>
	public override void StopSpecificCoroutines()
	{
		StopTransitionCoroutine();
		StopAllCoroutines();

		base.StopSpecificCoroutines();
	}

	/// <summary>
	/// With a_IsOut true, the mech starts halfway between the out and in positions, turned 180
	/// degrees, ready for the entrance dash. For example, out x = 4 and in x = 0 gives x = 2. With
	/// false, it stands at MechInPos facing forward. The START_AND_IDLE FX is moved to 0.75 left of
	/// the podium's x, keeping its y and z.
	/// </summary>
	protected void CreateMech(bool a_IsOut = true)
	{
		m_Mech = MonoSingleton<CombatManager>.Instance.GetControlledMech();
		m_Mech.gameObject.transform.position = a_IsOut ? (m_MechOutPos + MechInPos) / 2f : MechInPos;
		m_MechVisualReference = m_Mech.gameObject.GetComponent<KnightVisualReference>();
		
		m_Mech.gameObject.GetComponent<PlayerMechController>().SetCurrentCamera(m_Scanner.m_WorldCamera.GetComponent<Camera>());
		m_Mech.gameObject.GetComponent<PlayerMechController>().CancelFirstMove();

		m_Mech.gameObject.transform.localEulerAngles = a_IsOut ? new Vector3(0, 180, 0) : Vector3.zero;
		
		m_MechAnimationController = m_Mech.gameObject.GetComponent<Animator>();
		m_Mech.IsInvincible = true;		
		
		Transform t = m_Scanner.GetComboScanFX().GetTransform(FXScanDetected.ScanFXName.START_AND_IDLE);
		t.transform.position = new Vector3(MechPodiumPos.x - 0.75f, t.transform.position.y, t.transform.position.z);
	}

	/// <summary>
	/// Dashes from wherever CreateMech placed the mech to MechInPos; OnMechEntered runs when the
	/// dash completes.
	/// </summary>
	public override void StartPlayerCharacterEntrance()
	{
		m_Mech.gameObject.SetActive(true);
		m_Mech.gameObject.GetComponent<PlayerMechController>().FakeDash(m_Mech.gameObject.transform.position, MechInPos);
		m_Mech.OnDashDone += OnMechEntered;
	}

	/// <summary>
	/// Unsubscribes first so that later dashes, such as the return dash in ExitFightMode, do not
	/// replay the presentation.
	/// </summary>
	void OnMechEntered()
	{
		m_Mech.OnDashDone -= OnMechEntered;
		m_Mech.gameObject.GetComponent<PlayerMechController>().FakeStopDash();
		SetMechReceivePowerPosition();
		m_Scanner.m_ScreensController.ShowVSText();
		StartCoroutine(DelayPresentationDone());
	}
	
	public void SetMechReceivePowerPosition()
	{
		m_Mech.gameObject.transform.position = MechInPos;
		m_Mech.VisualTransform.LookAt(m_Mech.transform.position + Vector3.back);
		m_Scanner.m_KnightPodium.SetActive(true);
	}

	/// <summary>
	/// Waits 0.5 seconds after the VS text before telling the screens that the presentation is
	/// done.
	/// </summary>
	IEnumerator DelayPresentationDone()
	{
		yield return new WaitForSeconds(0.5f);
		m_Scanner.m_ScreensController.OnPresentationDone();
	}

	public override void OnEnterPresentationState()
	{
		StartPlayerCharacterEntrance();
	}

	public override void OnEnterIntroState()
	{
		m_Scanner.GetCurrentScanFX().SetActiveAll(false, IsForbidden);
		MechAnimController.SetTrigger("FlourishIn");
	}

	public override void StartScanFX()
	{
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.START_AND_IDLE, true, IsForbidden);
	}
	
	public override void PlayGoUpAnim()
	{
		m_Scanner.m_WorldCamera.PlayGoUpScanOnly();
	}
	
	/// <summary>
	/// Expects m_Powers to hold three entries, which ApplyScannedCombo has used just before the
	/// change to Scanning. Passing null clears the elite weakness display, and the idle FX is
	/// swapped for the detected FX.
	/// </summary>
	public override void StartScanningState()
	{
		m_Scanner.m_ScreensController.ComboScanUI.DisplayEliteElementWeakness(null);

		m_Mech.gameObject.transform.position = MechInPos;
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.START_AND_IDLE, false, m_Forbidden);
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.SCAN_DETECTED, true, m_Forbidden);
		m_Scanner.GetCurrentScanFX().SetComboForbidden(m_Powers[0].m_IsForbiddenPower, m_Powers[1].m_IsForbiddenPower, m_Powers[2].m_IsForbiddenPower);
		m_Scanner.GetIconSetter().SetPowerTexture(m_Powers[0].m_IsForbiddenPower, m_Powers[1].m_IsForbiddenPower, m_Powers[2].m_IsForbiddenPower,
			m_Powers[0].m_IsMerlokPower, m_Powers[1].m_IsMerlokPower, m_Powers[2].m_IsMerlokPower);
	}

	/// <summary>
	/// Skips the camera scan: it reloads the three saved powers from ComboPowerManager and applies
	/// them as a non-camera scan, which gives no mastery progress and logs "SavedComboSelected",
	/// then jumps straight back to the virtual world.
	/// </summary>
	public void InstantFinishScan()
	{
		m_Powers.Clear();
		// Get the fake power in the comboPowerManager
		m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1));
		m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2));
		m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3));
		

		ApplyScannedCombo(false);
		m_Mech.gameObject.transform.position = MechInPos;
		m_Scanner.m_ScreensController.HideScanScreen();
		m_Scanner.GetBackToVirtualWorldSuperInstant();
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.DOWNLOAD, false, IsForbidden);
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.DOWNLOAD, true, IsForbidden);
		StartCoroutine(m_Scanner.LaunchComboOnMechShield());
	}

	/// <summary>
	/// Progression is checked against m_Powers before the IDs are written to ComboPowerManager.
	/// m_Forbidden is recomputed only after the textures are set, and the Vuforia object tracker is
	/// stopped so no further shields are detected.
	/// </summary>
	void ApplyScannedCombo(bool aIsCameraScan)
	{
		CameraDevice.Instance.SetFlashTorchMode(false);

		AnalyticsManager.ProgressionAnalytics.m_NbOfTimesPlayerChangePower++;

		CheckSinglePowerUpgrade(aIsCameraScan);
		
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1 = m_Powers[0].PowerID;
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2 = m_Powers[1].PowerID;
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3 = m_Powers[2].PowerID;
		m_Scanner.m_ScreensController.StartLoadComboPower(m_Powers);

		
		m_Scanner.GetIconSetter().m_PowerTexture1 = PowerUtil.GetPowerShieldTexture(m_Powers[0].PowerID);
		m_Scanner.GetIconSetter().m_PowerTexture2 = PowerUtil.GetPowerShieldTexture(m_Powers[1].PowerID);
		m_Scanner.GetIconSetter().m_PowerTexture3 = PowerUtil.GetPowerShieldTexture(m_Powers[2].PowerID);

		m_Forbidden = IsForbiddenPowers();
		
		m_Scanner.m_ScreensController.SetLastUsedComboPower();
		
		ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		if (objectTracker != null)
		{
			objectTracker.Stop();
		}

		// Walks backwards and skips null entries, hiding each detected shield object before the
		// list is cleared.
		for (int i = m_Scanner.ShieldDetection.m_DetectedShields.Count - 1; i >= 0; i--)
		{
			if (m_Scanner.ShieldDetection.m_DetectedShields[i] != null)
			{
				m_Scanner.ShieldDetection.m_DetectedShields[i].SetActive(false);
			}
		}
		
		AnalyticsManager.ScreenAnalytics.EndLogScanScreenEvent( (aIsCameraScan)?"ComboScanCompleted":"SavedComboSelected", 
			m_Powers[0].PowerID, m_Powers[1].PowerID, m_Powers[2].PowerID, -1 );

		// Both shield lists are emptied, so the next ReadyToScan starts with no live or lost
		// shields.
		m_Scanner.ShieldDetection.m_DetectedShields.Clear();
		m_RecentlyLostShieldsList.Clear();
		
	}
	
	/// <summary>
	/// Clears the powers and lost shields for a new scan. When the next combat is a mech fight that
	/// is not forbidden, it shows the elemental weaknesses of the mission's last elite, or an empty
	/// list if there is no elite or no enemy data.
	/// </summary>
	public override void OnEnterReadyToScanState()
	{
		m_Powers.Clear();
		m_RecentlyLostShieldsList.Clear();
		if (MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatMech && !MonoSingleton<CombatTransitionManager>.Instance.IsCombatForbidden ) 
		{
			List< EElement > aFightingTypes = new List< EElement >();
			List<EEnemy> currentsMissionEnemies = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.GetAllElite();
			if ( currentsMissionEnemies != null && currentsMissionEnemies.Count > 0 )
			{
				EnemyData champData = EEnemyMap.GetEnemyData( currentsMissionEnemies[ currentsMissionEnemies.Count - 1 ] );
				if ( champData )
				{
					aFightingTypes = champData.m_EliteElementalWeakness;
				}
			}
			
			m_Scanner.m_ScreensController.ComboScanUI.DisplayEliteElementWeakness( aFightingTypes );
		}
	}

	/// <summary>
	/// Runs each frame and has three paths. If live plus lost shields exceed 2 (for example 2 live
	/// + 1 lost = 3), ValidateConfiguration must pass. If the fake-scan flag is set, the saved
	/// powers load once and the flag is cleared. Otherwise the lost-shield timers tick down and the
	/// method returns. The first two paths then apply the combo if all three powers are non-null,
	/// or clear m_Powers so the next frame retries.
	/// </summary>
	public override void UpdateReadyToScanState()
	{
		if (m_Scanner != null && !m_Scanner.IsState(COMBO_SCAN_STATE.ReadyToScan))
		{
			return;
		}
		
		if (m_Scanner.ShieldDetection.ShieldCount + m_RecentlyLostShieldsList.Count > 2)
		{
			if (!m_Scanner.ShieldDetection.ValidateConfiguration())
			{
				return;
			}
		}
		else if (m_Scanner.m_FakeScanRequired) 
		{
			m_Powers.Clear();
			m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1));
			m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2));
			m_Powers.Add(PowerUtil.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3));
			m_Scanner.m_FakeScanRequired = false;
		}
		else
		{
			// Iterates backwards so RemoveAt does not skip entries; a shield starting at 5 is
			// dropped after about 5 seconds of frames spent in this branch.
			for (int i = m_RecentlyLostShieldsList.Count - 1; i >= 0; --i)
			{
				m_RecentlyLostShieldsList[i].m_Time -= Time.deltaTime;
				if (m_RecentlyLostShieldsList[i].m_Time <= 0f)
				{
					m_RecentlyLostShieldsList.RemoveAt(i);
				}
			}
			return;
		}

		if (m_Powers[0] != null && m_Powers[1] != null && m_Powers[2] != null)
		{
			ApplyScannedCombo(true);
			m_Scanner.ChangeState(COMBO_SCAN_STATE.Scanning);
		}
		else
		{
			m_Powers.Clear();
		}
	}

	/// <summary>
	/// Only markers that map to a released power are remembered, each with a 5-second grace period.
	/// </summary>
	public void AddToRecentlyLostShields(GameObject aShield)
	{
		if (ValidatePower(aShield))
		{
			NexShields nex = m_Scanner.ShieldDetection.CreateNexShield(aShield);
			nex.m_Time = 5f;
			m_RecentlyLostShieldsList.Add(nex);
		}
	}

	/// <summary>
	/// When a shield with the same marker ID reappears, its lost entry is dropped only if the y
	/// rotation is close to the stored one. The squared difference must be under 1600 (40 degrees)
	/// or over 102400 (320 degrees, near the 360 wrap). For example, stored 350 against 5 gives
	/// 345, squared 119025, so the entry is removed; 100 against 150 gives 2500, so it is kept.
	/// </summary>
	public void RemoveFromRecentlyLostShields(GameObject aShield)
	{
		for (int i = m_RecentlyLostShieldsList.Count - 1; i >= 0; --i)
		{
			if (m_RecentlyLostShieldsList[i].m_ID == aShield.GetComponent<VuMarkEventHandler>().MarkerID)
			{
				float SquareDifAngle = (m_RecentlyLostShieldsList[i].m_Orientation.y - aShield.transform.rotation.eulerAngles.y) *
									   (m_RecentlyLostShieldsList[i].m_Orientation.y - aShield.transform.rotation.eulerAngles.y);
				if (SquareDifAngle > 102400 || SquareDifAngle < 1600)
				{
					m_RecentlyLostShieldsList.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// For camera scans, each power not yet ready to master is scanned; placing ScanPower before ||
	/// makes it run even after an earlier upgrade. givenPower ends as the last such power. Any
	/// still-locked power is then scanned whatever the scan type. A notification and a save happen
	/// only if the first block scanned something.
	/// </summary>
	bool CheckSinglePowerUpgrade(bool aIsCameraScan)
	{
		bool upgradeHappened = false;
		EPower givenPower = EPower.NONE;
		if (!ProgressionManager.PowerProgressionManager.IsPowerReadyToMaster(m_Powers[0].PowerID) && aIsCameraScan)
		{
			givenPower = m_Powers[0].PowerID;
			upgradeHappened = ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[0].PowerID) || upgradeHappened;
		}
		if (!ProgressionManager.PowerProgressionManager.IsPowerReadyToMaster(m_Powers[1].PowerID) && aIsCameraScan)
		{
			givenPower = m_Powers[1].PowerID;
			upgradeHappened = ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[1].PowerID) || upgradeHappened;
		}
		if (!ProgressionManager.PowerProgressionManager.IsPowerReadyToMaster(m_Powers[2].PowerID) && aIsCameraScan)
		{
			givenPower = m_Powers[2].PowerID;
			upgradeHappened = ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[2].PowerID) || upgradeHappened;
		}
		
		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_Powers[0].PowerID))
		{
			ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[0].PowerID);
		}
		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_Powers[1].PowerID))
		{
			ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[1].PowerID);
		}
		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_Powers[2].PowerID))
		{
			ProgressionManager.PowerProgressionManager.ScanPower(m_Powers[2].PowerID);
		}

		if (givenPower != EPower.NONE)
		{
			MonoSingleton<NotifIconManager>.Instance.AddFlow(ENotifIconFlow.PowerUnlocked);
			MonoSingleton<SaveManager>.Instance.SaveGameData();
		}

		if (aIsCameraScan)
		{
			AnalyticsManager.ScreenAnalytics.LogComboScanEvent(upgradeHappened);
		}

		return upgradeHappened;
	}

	/// <summary>
	/// Looks the power up by the marker ID in decimal text; returns null if there is no mapping or
	/// the power is not released.
	/// </summary>
	public GenericPowerData ValidatePower(GameObject aValidShield)
	{
		uint borderID = aValidShield.GetComponent<VuMarkEventHandler>().MarkerID;
		GenericPowerData powerData = PowerUtil.GetByShieldBorderID(borderID.ToString());

		if (powerData != null && PowerUtil.IsPowerReleased(powerData.PowerID))
		{
			return powerData;
		}

		return null;
	}

	public override void CameraDownAnimCompleted()
	{
		m_Scanner.GetCurrentScanFX().SetActive(FXScanDetected.ScanFXName.DATA_IMPACT, true, IsForbidden);
		m_Mech.PlayFlourishSound();
		m_MechAnimationController.SetTrigger("FlourishOut");
	}

	/// <summary>
	/// Subscribes OnCameraFightTransitionDone before changing state; entering TransitionToFight
	/// runs OnEnterTransitionToFight through the handler registered in Init.
	/// </summary>
	public override void OnCameraDownFromScanForReal()
	{

		m_MechAnimationController.SetTrigger("VsScreenOut");
		m_Scanner.m_WorldCamera.PlayGoToFightScanOnlyAnim();
		m_Scanner.m_WorldCamera.OnAnimationCompleted += OnCameraFightTransitionDone;

		m_Scanner.ChangeState(COMBO_SCAN_STATE.TransitionToFight);
	}

	/// <summary>
	/// Applies the three shield textures that ApplyScannedCombo stored on the icon setter.
	/// </summary>
	public override void ShowShield()
	{
		MechVisualController mechVisualController = m_MechVisualReference.GetComponent<MechVisualController>();
		mechVisualController.ChangeShieldTexture(m_Scanner.GetIconSetter().m_PowerTexture1, m_Scanner.GetIconSetter().m_PowerTexture2, m_Scanner.GetIconSetter().m_PowerTexture3);
		m_MechAnimationController.SetTrigger("PowerDownload");
	}

	public override void PlayFlourishAnim()
	{
		m_MechAnimationController.SetTrigger("PowerCanceled");
		m_Scanner.PlaySound(EShieldScanningSound.POWER_ACTIVATED);
	}

	/// <summary>
	/// Shows the combo power name for 3 seconds, then hides it.
	/// </summary>
	public override IEnumerator ShowPowerName()
	{
		m_Scanner.m_ScreensController.ComboScanUI.ShowComboPowerName(true);
		m_Scanner.m_ScreensController.ComboScanUI.SetComboPower(m_Powers);
		yield return new WaitForSeconds(3f);
		m_Scanner.m_ScreensController.ComboScanUI.ShowComboPowerName(false);
	}

	void StopTransitionCoroutine()
	{
		if (m_TransitionCoroutine != null)
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_TransitionCoroutine);
			m_TransitionCoroutine = null;
		}
	}

	/// <summary>
	/// Stops the device camera, dissolves the virtual world and hides the podium; the floor appears
	/// after m_FortrexAppearDelay.
	/// </summary>
	protected virtual void OnEnterTransitionToFight()
	{
		CameraDevice.Instance.Stop();

		m_Scanner.DisolveVirtualWorld();
		m_Scanner.m_KnightPodium.SetActive(false);
		StopTransitionCoroutine();
		m_TransitionCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowFortrexFloor(true, m_Scanner.m_FortrexAppearDelay));
	}

	/// <summary>
	/// A path into fight mode that does not come through OnCameraDownFromScanForReal; any pending
	/// floor coroutine is stopped first.
	/// </summary>
	public void StartCameraTransitionToFightMode()
	{
		StopTransitionCoroutine();
		MechAnimController.SetTrigger("VsScreenOut");
		m_Scanner.ChangeState(COMBO_SCAN_STATE.TransitionToFight);
		
		PlayGoToFightAnim();
		m_Scanner.m_WorldCamera.OnAnimationCompleted += OnCameraFightTransitionDone;
	}

	/// <summary>
	/// Unsubscribes itself so that later camera animations do not re-enter FightMode.
	/// </summary>
	protected void OnCameraFightTransitionDone()
	{
		m_Scanner.m_WorldCamera.OnAnimationCompleted -= OnCameraFightTransitionDone;
		m_Scanner.ChangeState(COMBO_SCAN_STATE.FightMode);
	}

	/// <summary>
	/// If DeleteCurrentMech has cleared the mech, it is rebuilt at MechInPos facing forward before
	/// input is enabled.
	/// </summary>
	void OnEnterFightMode()
	{
		if (m_Mech != null)
		{
			m_Mech.gameObject.SetActive(true);
		}
		else
		{
			// when choosing directly on select screen (no scan)
			CreateMech(false);
		}

		m_Mech.IsListeningInput = true;
		m_Scanner.m_ScreensController.StartFight();
	}

	/// <summary>
	/// Clears pending triggers so they do not fire after the return, disables input, and dashes
	/// back to MechInPos; OnMechBackFromTry runs when the dash completes.
	/// </summary>
	public void ExitFightMode()
	{
		m_Scanner.m_ScreensController.HideTryRoomScreen();
		m_MechAnimationController.ResetTrigger("StartPower");
		m_MechAnimationController.ResetTrigger("VsScreenOut");
		m_MechAnimationController.ResetTrigger("DashOut");

		m_Mech.IsListeningInput = false;
		m_Mech.gameObject.GetComponent<PlayerMechController>().FakeDash(m_Mech.gameObject.transform.position, MechInPos);
		m_Mech.OnDashDone += OnMechBackFromTry;
	}

	/// <summary>
	/// The floor hides after m_FortrexDisappearDelay, powers are cancelled, and enemies go back to
	/// the pool.
	/// </summary>
	void OnExitFightMode()
	{
		StopTransitionCoroutine();
		m_TransitionCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowFortrexFloor(false, m_Scanner.m_FortrexDisappearDelay));

		MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(SetVsScreenInAnim());

		m_Scanner.GetBackToVirtualWorldInstant();

		MonoSingleton<CombatManager>.Instance.ReturnEnemiesToPool();
	}

	/// <summary>
	/// VsScreenIn is set only after WaitForEndOfFrame, a frame boundary after DashOut and
	/// PowerCanceled are reset.
	/// </summary>
	IEnumerator SetVsScreenInAnim()
	{
		m_MechAnimationController.ResetTrigger("DashOut");
		m_MechAnimationController.ResetTrigger("PowerCanceled");
		yield return new WaitForEndOfFrame();
		m_MechAnimationController.SetTrigger("VsScreenIn");
	}

	/// <summary>
	/// Ends by clearing m_TransitionCoroutine, so a later StopTransitionCoroutine finds nothing to
	/// stop.
	/// </summary>
	IEnumerator ShowFortrexFloor(bool aValue, float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		m_Scanner.m_FortrexFloor.SetActive(aValue);
		StopTransitionCoroutine();
	}

	/// <summary>
	/// Places the mech half a unit left of MechInPos, turned 180 degrees. The back button returns
	/// to scan with an animator sequence, a mission intro goes to Evaluation, and otherwise the
	/// combo is saved if needed before returning; the back-button flag is always reset.
	/// </summary>
	protected void OnMechBackFromTry()
	{
		m_Mech.OnDashDone -= OnMechBackFromTry;
		m_Mech.gameObject.GetComponent<PlayerMechController>().FakeStopDash();
		m_Mech.gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
		m_Mech.transform.position = MechInPos + Vector3.left * 0.5f;

		if (m_Scanner.m_ScreensController.BackButtonFromTry)
		{
			StartCoroutine(BackFromTryRoomTriggerAnimator());
			m_Scanner.FightToScanTransition();
		}
		else if (m_Scanner.ScanType == EScanType.MechMissionIntro)
		{
			m_Scanner.ChangeState(COMBO_SCAN_STATE.Evaluation);
			PlayGoBackFromFightAnim();
		}
		else
		{
			if (!m_Scanner.m_ScreensController.BackButtonFromTry && MonoSingleton<InventoryManager>.Instance.IsComboPowerNeedToBeSaved())
			{
				m_Scanner.m_ScreensController.OnSaveCurrentCombo();
			}
			m_Scanner.FightToScanTransition();
		}
		m_Scanner.m_ScreensController.BackButtonFromTry = false;
	}

	/// <summary>
	/// Resets the triggers after 1 second, then sets FlourishIn 0.5 seconds later, 1.5 seconds in
	/// all.
	/// </summary>
	IEnumerator BackFromTryRoomTriggerAnimator(){
		yield return new WaitForSeconds(1f);

		m_MechAnimationController.ResetTrigger("VsScreenOut");
		m_MechAnimationController.ResetTrigger("DashOut");
		
		yield return new WaitForSeconds(0.5f);
		m_MechAnimationController.SetTrigger("FlourishIn");
	}

	/// <summary>
	/// True when at least two of the three powers are forbidden: forbidden, forbidden, normal gives
	/// 2 and true; forbidden, normal, normal gives 1 and false.
	/// </summary>
	private bool IsForbiddenPowers()
	{
		int count = 0;
		count += m_Powers[0].m_IsForbiddenPower ? 1 : 0;
		count += m_Powers[1].m_IsForbiddenPower ? 1 : 0;
		count += m_Powers[2].m_IsForbiddenPower ? 1 : 0;
		return count > 1;
	}

	public bool IsForbidden { get { return m_Forbidden; } }
	public MechController Mech { get { return m_Mech; } }
	/// <summary>
	/// Only reassigns m_Mech; the animator and visual reference fields keep their earlier values.
	/// </summary>
	public void ResetMech()
	{
		m_Mech = MonoSingleton<CombatManager>.Instance.GetControlledMech();
	}

	public Animator MechAnimController { get { return m_MechAnimationController; } }
}
