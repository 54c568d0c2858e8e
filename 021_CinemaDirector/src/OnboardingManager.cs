using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

#if ENABLE_ANALYTICS
#endif

public class OnboardingManager : BelmeZa.MonoSingleton<OnboardingManager>, ISavedGameDataApplicator
{
	public const EPower FIRST_POWER_UNLOCKED = EPower.STRONGHOLD_OF_RESOLUTION;
	public const EPower SECOND_POWER_UNLOCKED = EPower.RUSHING_STRIKE;
	public const EPower THIRD_POWER_UNLOCKED = EPower.POISON_BURST;

	public const EPower FIRST_COMBO_POWER_1 = EPower.STRONGHOLD_OF_RESOLUTION;
	public const EPower FIRST_COMBO_POWER_2 = EPower.RUSHING_STRIKE;
	public const EPower FIRST_COMBO_POWER_3 = EPower.LONG_GONG;

	public const EPower SECOND_COMBO_POWER_1 = EPower.POISON_BURST;
	public const EPower SECOND_COMBO_POWER_2 = EPower.RUSHING_STRIKE;
	public const EPower SECOND_COMBO_POWER_3 = EPower.LONG_GONG;

	public const EPower DEFAULT_MERLOK_COMBO_POWER_1 = EPower.THE_STAFF_OF_MERLOK;
	public const EPower DEFAULT_MERLOK_COMBO_POWER_2 = EPower.RUSHING_STRIKE;
	public const EPower DEFAULT_MERLOK_COMBO_POWER_3 = EPower.LONG_GONG;
	
	public Action OnOnboardingStepCompleted;
	public Action OnOnboardingSingleSubStepCompleted;

	[HideInInspector]
	public bool m_ShowPopupTransitionKnighton;
	[HideInInspector]
	public bool m_ShowPopupTransitionAxl;
	[HideInInspector]
	public bool m_SkipSingleTutorial;

	#region Editor_Variables
	[SerializeField]
	private EOnboardingStepSelector m_CurrentOnboardingStepEditor;
	#endregion

	// The mission the onboarding plays after its intro video
	[SerializeField]
	private RData m_FirstMissionData;
	
	private bool m_ShowOnboardingLogs;

	[SerializeField][ReadOnlyAttribute]
	private List<ESingleOnboardingStep> m_CompletedSingleOnboardingStep;
	[SerializeField][ReadOnlyAttribute]
	private int m_CurrentSingleOnboardingSubStep;

	//stock the last saved step to revert it if in a crash
	private EOnboardingStep m_CurrentOnboardingStepSaved;

	public const int MIN_KNIGHT_REQUIREMENT = 5;
	public const int MIN_MECH_REQUIREMENT = 2;
	public const int MIN_POWER_REQUIREMENT = 4;
	public const int MIN_BASIC_POWER_REQUIREMENT = 2;

	List<EOnboardingStep> m_StepToSave;
	public OnboardingManager()
	{
		m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>();

		m_StepToSave = new List<EOnboardingStep>();

		m_StepToSave.Add(EOnboardingStep.PlayIntroVideo);

		m_StepToSave.Add(EOnboardingStep.ClickPower);

		m_StepToSave.Add(EOnboardingStep.LoadMainMenu);
		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_1_2);
		m_StepToSave.Add(EOnboardingStep.DialogAvaRealScan);

		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_1_3);
		m_StepToSave.Add(EOnboardingStep.DialogMerlokThirdPower);
		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_1_4);

		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_2_1);
		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_2_2);

		m_StepToSave.Add(EOnboardingStep.PopupMechUpgrade);

		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_2_3);
		m_StepToSave.Add(EOnboardingStep.ShowArrowOnMission_2_4);
		m_StepToSave.Add(EOnboardingStep.PopupQuest);
		m_StepToSave.Add(EOnboardingStep.WinMission_2_5);
		m_StepToSave.Add(EOnboardingStep.PopupChallenge);

		m_StepToSave.Add(EOnboardingStep.WinMission_2_6);
		m_StepToSave.Add(EOnboardingStep.PopupMacyMechUnlock);
		m_StepToSave.Add(EOnboardingStep.ExplainSonar);
		m_StepToSave.Add(EOnboardingStep.WinMission_2_8);

		m_StepToSave.Add(EOnboardingStep.WinMission_2_10);
		m_StepToSave.Add(EOnboardingStep.PopupAaronMechUnlock);
		
		m_StepToSave.Add(EOnboardingStep.WinMission_2_11);

		m_StepToSave.Add(EOnboardingStep.PopupShop);

		m_StepToSave.Add(EOnboardingStep.WinMission_3_1);
		m_StepToSave.Add(EOnboardingStep.PopupLanceMechUnlock);

		m_StepToSave.Add(EOnboardingStep.ExplainDashGPI);
		m_StepToSave.Add(EOnboardingStep.OnboadingFinished);
	}

	protected override void Init()
	{
		m_ShowOnboardingLogs = EDebugProperty.ONBOARDING_LOG_ACTIVE.BoolValue;

		// Check the console if the developer wants to start at a specific step
		string lStepToStart = EDebugProperty.MINIMUM_ONBOARDING_STEP.StringValue;
		if (!string.IsNullOrEmpty(lStepToStart))
		{
			foreach (EOnboardingStep lStep in Enum.GetValues(typeof(EOnboardingStep)))
			{
				if (lStep.ToString() == lStepToStart)
				{
					m_CurrentOnboardingStep = lStep;
					break;
				}
			}
		}
	}

	public void Initialize()
	{
		// Do some fail safe
		UnlockInitialPowers();
		if (m_CurrentOnboardingStep > EOnboardingStep.PlayIntroVideo)
		{
			ManageLoadedStep();
		}
	}

	private EOnboardingStep m_CurrentOnboardingStep
	{
		get { return m_CurrentOnboardingStepEditor.m_EnumValue; }
		set { m_CurrentOnboardingStepEditor.m_EnumValue = value; }
	}

	public void CompleteCurrentStep()
	{
		if (m_ShowOnboardingLogs)
		{
			Debug.Log("[ONBOARDING] Complete Onboarding step" + ((m_CurrentOnboardingStep)).ToString() );
		}
#if ENABLE_ANALYTICS
	    AnalyticsManager.ProgressionAnalytics.LogSubTutorialProgressionStepCompleted(m_CurrentOnboardingStep);
#endif

        m_CurrentOnboardingStep = m_CurrentOnboardingStep + 1;

		if (m_StepToSave.Contains(m_CurrentOnboardingStep))
		{
			m_CurrentOnboardingStepSaved = m_CurrentOnboardingStep;

			BelmeZa.MonoSingleton<SaveManager>.Instance.SaveGameData();
			if (m_ShowOnboardingLogs)
			{
				Debug.Log("[ONBOARDING] Saved Onboarding step");
			}
		}

		if (OnOnboardingStepCompleted != null)
		{
			OnOnboardingStepCompleted();
		}
	}

	public EOnboardingStep CurrentOnboardingStep
	{
		get
		{ 
			if (m_ShowOnboardingLogs)
			{
				Debug.Log("[ONBOARDING] Current Onboarding step" + ((m_CurrentOnboardingStep)).ToString() );
			}
			return m_CurrentOnboardingStep;
		}
	}

	public void CompleteOnboarding()
	{
		m_CurrentOnboardingStep = EOnboardingStep.OnboadingFinished;
		m_CurrentOnboardingStepSaved = m_CurrentOnboardingStep;
	}

	public void SetOnboardingStep(EOnboardingStep aOnboardingStep)
	{
		m_CurrentOnboardingStep = aOnboardingStep;
		if (m_ShowOnboardingLogs)
		{
			Debug.Log("[ONBOARDING] Set Onboarding step to " + ((m_CurrentOnboardingStep)).ToString() );
		}
	}

	//Adding a basic button disabler on a gameobject
	public void AddButtonDisabler(GameObject aGameObject)
	{
		if (aGameObject.GetComponent<OnboardingButtonDisabler>() == null)
		{
			aGameObject.AddComponent<OnboardingButtonDisabler>();
		}
	}

	//Removing the basic button disabler on a gameobject
	public void RemoveButtonDisabler(GameObject aGameObject)
	{
		OnboardingButtonDisabler lOnboardingButtonDisabler = aGameObject.GetComponent<OnboardingButtonDisabler>();
		if (lOnboardingButtonDisabler != null)
		{
			lOnboardingButtonDisabler.ActivateButton();
			Destroy(lOnboardingButtonDisabler);
		}
		else
		{
			Debug.LogError("[ONBOARDING] Trying to remove a button disabler on a gameobject that has no button disabler!");
		}
	}

	public bool IsOnboardingActive
	{
		get 
		{
			return m_CurrentOnboardingStep < EOnboardingStep.OnboadingFinished;
		}
	}

	public bool IsKnightUpgradeUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.PopupMechUpgrade;
		}
	}

	public bool IsChallengeActive
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.PopupChallenge;
		}
	}

	public bool IsCraftingActive
	{
		get
		{
			return m_CompletedSingleOnboardingStep.Contains(ESingleOnboardingStep.AcquiredFirstGem);
		}
	}

	public bool IsMechUpgradeActive
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.PopupMechUpgrade;
		}
	}

	public bool IsIpHubActive
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.PlayJestroIntro;
		}
	}

	public bool IsElitePowerModifierActive
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_4;
		}
	}

	public bool IsChargeAttackUnlocked
	{
		get
		{
			return BelmeZa.MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep >= EOnboardingStep.ShowArrowOnMission_1_2;
		}
	}

	public bool IsDashUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.ShowArrowOnMission_2_2;
		}
	}

	public bool IsSonarUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep >= EOnboardingStep.ExplainSonar;
		}
	}

	public bool IsQuestUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep >= EOnboardingStep.PopupQuest;
		}
	}

	public bool IsShopUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep >= EOnboardingStep.PopupShop;
		}
	}

	public bool IsGemTutorialFinish
	{
		get
		{
			return m_CompletedSingleOnboardingStep.Contains(ESingleOnboardingStep.DoneCraftingTutorial);
		}
	}

	public bool IsEquipmentTutorialFinished
	{
		get
		{
			return m_CompletedSingleOnboardingStep.Contains(ESingleOnboardingStep.DoneEquipGemTutorial);
		}
	}

	public bool IsBossGauntletUnlocked
	{
		get
		{
			return m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_8;
		}
	}

	public bool IsSingleOnboardingStepCompleted(ESingleOnboardingStep aSingleStep)
	{
		bool lToReturn = m_CompletedSingleOnboardingStep.Contains(aSingleStep);
		if (m_SkipSingleTutorial)
		{
			lToReturn = true;
		}

		if (m_ShowOnboardingLogs)
		{
			Debug.Log("[ONBOARDING] SingleStep " + aSingleStep.ToString() + " IsCompleted[" + lToReturn + "]");
		}
		return lToReturn;
	}

	public void CompleteSingleOnboardingStep(ESingleOnboardingStep aSingleStep, bool aIsSaveTrigger = true)
	{
		if (!m_CompletedSingleOnboardingStep.Contains(aSingleStep))
		{
			if (m_ShowOnboardingLogs)
			{
				Debug.Log("[ONBOARDING] SingleStep " + aSingleStep.ToString() + " Completed");
			}
			m_CompletedSingleOnboardingStep.Add(aSingleStep);

			// Reset The Single Onboarding substep
			CurrentSingleOnboardingSubStep = 0;

			if (aIsSaveTrigger)
			{
				BelmeZa.MonoSingleton<SaveManager>.Instance.SaveGameData();
			}
		}
	}

	public int CurrentSingleOnboardingSubStep
	{
		get
		{
			if (m_ShowOnboardingLogs)
			{
				Debug.Log("[ONBOARDING] Single Onboarding Sub Step [" + m_CurrentSingleOnboardingSubStep + "]");
			}
			return m_CurrentSingleOnboardingSubStep;
		}

		set
		{
			m_CurrentSingleOnboardingSubStep = value;
			if (m_ShowOnboardingLogs)
			{
				Debug.Log("[ONBOARDING] Set Single Onboarding Sub Step [" + m_CurrentSingleOnboardingSubStep + "]");
			}
		}
	}

	public void CompleteSingleOnboardingSubStep()
	{
		if (m_ShowOnboardingLogs)
		{
			Debug.Log("[ONBOARDING] Complete Single Onboarding Sub Step [" + m_CurrentSingleOnboardingSubStep + "]");
		}
		m_CurrentSingleOnboardingSubStep++;

		if (OnOnboardingSingleSubStepCompleted != null)
		{
			OnOnboardingSingleSubStepCompleted();
		}
	}

	public void PlayFakeVideoScan()
	{
		VideoPlaybackManager lVideoManager = BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance;

		// add listener for the video
		lVideoManager.OnVideoPlaybackCompleted += OnVideoCompleted;
		lVideoManager.OnVideoPlaybackError += OnVideoError;
		lVideoManager.OnVideoPlaybackStop += OnVideoStopped;

		// play the video
		lVideoManager.PlayVideo(FAKE_SCAN_VIDEO_PATH);
	}

	// Called by the video player once the video has end
	private void OnVideoCompleted(string aVideoPath)
	{
		if (aVideoPath.IndexOf(FAKE_SCAN_VIDEO_PATH) != -1)
		{
			ClearListeners();
			ValidateCompletion();
		}
	}

	private void OnVideoError(string aVideoPath, int aStopPercent)
	{
		if (aVideoPath.IndexOf(FAKE_SCAN_VIDEO_PATH) != -1)
		{
			// Clear listeners
			ClearListeners();

			string lErrorTitle = I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_ERROR_TITLE);
			string lErrorDescription = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_ERROR_DESC), 4);
			PopupManagerGame.Instance.ShowInfoPopup(lErrorTitle, lErrorDescription + " " + FAKE_SCAN_VIDEO_PATH + "", OnVideoErrorPopupClosed);
		}
	}

	private void OnVideoErrorPopupClosed()
	{
		ValidateCompletion();
	}

	private void OnVideoStopped(int aStopPercent)
	{
		// Clear listeners
		ClearListeners();
		ValidateCompletion();
	}

	private void ClearListeners()
	{
		VideoPlaybackManager lVideoManager = BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance;
		lVideoManager.OnVideoPlaybackCompleted -= OnVideoCompleted;
		lVideoManager.OnVideoPlaybackError -= OnVideoError;
		lVideoManager.OnVideoPlaybackStop -= OnVideoStopped;	
	}

	private void ValidateCompletion()
	{
		// We might have enough powers to finish the game or not and the end is soft lock but we consider The rushing strick
		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RUSHING_STRIKE))
		{
			ProgressionManager.PowerProgressionManager.ScanPower(EPower.RUSHING_STRIKE, 0);
		}

		CompleteCurrentStep();

		ScreenInfo lDataScreenInfo = new ScreenInfo(EScreen.PowerCollectionScreen);
		UnityScreenManagerGame.Instance.ChangeLevel(EScene.PowerCollection, true, lDataScreenInfo);
	}

	public void PlayIntroVideo()
	{
		VideoPlaybackManager lVideoManager = BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance;

		// add listener for the video
		lVideoManager.OnVideoPlaybackCompleted += OnIntroVideoCompleted;
		lVideoManager.OnVideoPlaybackError += OnIntroVideoError;
		lVideoManager.OnVideoPlaybackStop += OnIntroVideoStopped;

		// play the video the caching manager downloaded
		lVideoManager.PlayVideoFromDeviceCache(INTRO_VIDEO_PATH);
	}

	private void OnIntroVideoCompleted(string aVideoPath)
	{
		ClearIntroListeners();
		StartCoroutine(StartFirstMission());
	}

	// A video that can't be played doesn't hold the onboarding back
	private void OnIntroVideoError(string aVideoPath, int aStopPercent)
	{
		OnIntroVideoCompleted(aVideoPath);
	}

	private void OnIntroVideoStopped(int aStopPercent)
	{
		OnIntroVideoCompleted(INTRO_VIDEO_PATH);
	}

	private void ClearIntroListeners()
	{
		VideoPlaybackManager lVideoManager = BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance;
		lVideoManager.OnVideoPlaybackCompleted -= OnIntroVideoCompleted;
		lVideoManager.OnVideoPlaybackError -= OnIntroVideoError;
		lVideoManager.OnVideoPlaybackStop -= OnIntroVideoStopped;
	}

	private IEnumerator StartFirstMission()
	{
		CompleteCurrentStep();

		yield return m_FirstMissionData.Load();
		MissionData lMissionData = m_FirstMissionData.target as MissionData;
		Debug.Log("[ONBOARDING] Intro video done, step " + m_CurrentOnboardingStep + ": first mission " + lMissionData.name);
		BelmeZa.MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(lMissionData);
	}

	#region Tutorial Arrow

	public void LoadTutorialArrowScreen()
	{
		StartCoroutine(LoadTutorialArrow());
	}

	private IEnumerator LoadTutorialArrow()
	{
		BelmeZa.Coroutine<BelmeZa.UIScreen> tutorialArrowLoadCoroutine = BelmeZa.ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.TutorialArrow].m_Screen);
		yield return tutorialArrowLoadCoroutine.coroutine;
		m_TutorialArrow = tutorialArrowLoadCoroutine.Value as TutorialArrowScreen;

		m_TutorialArrow.Hide();
		m_IsTutorialArrowVisible = false;
	}

	public TutorialArrowScreen GetTutorialArrow() 
	{
		return m_TutorialArrow;
	}

	public void ShowTutorialArrow(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0f)
	{
		m_TutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		m_TutorialArrow.ShowOnlyArrow();
		m_IsTutorialArrowVisible = true;
	}

	public void ShowTutorialArrowAndTouchScreenMarker(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0f)
	{
		m_TutorialArrow.SetTargetAndShow(aObject, aObjectCamera, aOrientation, aOffset);
		m_IsTutorialArrowVisible = true;
	}

	public void HideTutorialArrow()
	{
		if (m_IsTutorialArrowVisible)
		{
			m_TutorialArrow.Hide();
		}
		m_IsTutorialArrowVisible = false;
	}

	public void QuickHideTutorialArrow()
	{
		if (m_IsTutorialArrowVisible)
		{
			m_TutorialArrow.QuickHide();
		}
	}

	public void QuickShowTutorialArrow()
	{
		if (m_IsTutorialArrowVisible)
		{
			m_TutorialArrow.QuickShow();
		}
	}

	#endregion // Tutorial Arrow

	#region Save
	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		m_CurrentOnboardingStep = (EOnboardingStep)aSaveData.m_TutorialData.m_CurrentOnboardingStep;
		if (aSaveData.m_TutorialData.m_CompletedSingleOnboardingStep != null && aSaveData.m_TutorialData.m_CompletedSingleOnboardingStep.Count > 0)
		{
			m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>(aSaveData.m_TutorialData.m_CompletedSingleOnboardingStep);
		}
		else
		{
			m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>();
		}

		ManageLoadedStep();
	}

	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		aSaveData.m_TutorialData.m_CurrentOnboardingStep = (int)m_CurrentOnboardingStepSaved;
		aSaveData.m_TutorialData.m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>(m_CompletedSingleOnboardingStep);
	}

	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		// Merge with the highest onboarding step
		if (aLocalSaveData.m_TutorialData.m_CurrentOnboardingStep > aCloudSaveData.m_TutorialData.m_CurrentOnboardingStep)
		{
			aMergedSaveData.m_TutorialData.m_CurrentOnboardingStep = aLocalSaveData.m_TutorialData.m_CurrentOnboardingStep;
		}
		else
		{
			aMergedSaveData.m_TutorialData.m_CurrentOnboardingStep = aCloudSaveData.m_TutorialData.m_CurrentOnboardingStep;
		}

		if (aLocalSaveData.m_TutorialData.m_CompletedSingleOnboardingStep != null)
		{
			// The local is stocked in the merged file
			aMergedSaveData.m_TutorialData.m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>(aLocalSaveData.m_TutorialData.m_CompletedSingleOnboardingStep);
			// Check and add datas missing in the merged file
			if (aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep != null)
			{
				for (int lIndex = 0; lIndex < aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep.Count; lIndex++)
				{
					if (!aMergedSaveData.m_TutorialData.m_CompletedSingleOnboardingStep.Contains(aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep[lIndex]))
					{
						aMergedSaveData.m_TutorialData.m_CompletedSingleOnboardingStep.Add(aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep[lIndex]);
					}
				}
			}
		}
		else if (aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep != null)
		{
			// The cloud is stocked in the merged file
			aMergedSaveData.m_TutorialData.m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>(aCloudSaveData.m_TutorialData.m_CompletedSingleOnboardingStep);
		}
		else
		{
			aMergedSaveData.m_TutorialData.m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>();
		}
	}
	#endregion // Save

	private void UnlockInitialPowers()
	{
		EPower[,] lCurrentComboPower = BelmeZa.MonoSingleton<InventoryManager>.Instance.GetSavedComboPowers();

		if (lCurrentComboPower[1,0] == EPower.NONE)
		{
			EPower[] lTemp = new EPower[]{FIRST_COMBO_POWER_1, FIRST_COMBO_POWER_2, FIRST_COMBO_POWER_3};
			BelmeZa.MonoSingleton<InventoryManager>.Instance.SetComboPowerSaved(1, lTemp);
		}

		if (lCurrentComboPower[2,0] == EPower.NONE)
		{
			EPower[] lTemp = new EPower[]{SECOND_COMBO_POWER_1, SECOND_COMBO_POWER_2, SECOND_COMBO_POWER_3};
			BelmeZa.MonoSingleton<InventoryManager>.Instance.SetComboPowerSaved(2, lTemp);
		}

		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(FIRST_POWER_UNLOCKED))
		{
			ProgressionManager.PowerProgressionManager.ScanPower(FIRST_POWER_UNLOCKED, 0);
		}
	}

	public void ManageLoadedStep()
	{
		m_CurrentOnboardingStep = ValidateSaveStep(m_CurrentOnboardingStep);
		m_CurrentOnboardingStepSaved = m_CurrentOnboardingStep;
		
		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_1_1)
		{
			UnlockMissionFailSafe((int)EAdventureMission.MechMonsters);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.DialogAvaRealScan)
		{
			if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(SECOND_POWER_UNLOCKED))
			{
				ProgressionManager.PowerProgressionManager.ScanPower(SECOND_POWER_UNLOCKED, 0);
			}
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.ShowArrowGoRight)
		{
			UnlockMissionFailSafe((int)EAdventureMission.MechMonsters2);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.DialogMerlokThirdPower)
		{
			if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(THIRD_POWER_UNLOCKED))
			{
				ProgressionManager.PowerProgressionManager.ScanPower(THIRD_POWER_UNLOCKED, 0);
			}
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.PlayJestroIntro)
		{
			UnlockMissionFailSafe((int)EAdventureMission.MingleWithMonsters);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.CutSceneKnightsUnite)
		{
			UnlockMissionFailSafe((int)EAdventureMission.MonsterBuffet);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_2)
		{
			UnlockMissionFailSafe((int)EAdventureMission.FinalPreparations);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_3)
		{
			UnlockMissionFailSafe((int)EAdventureMission.HordeCamp);
		}
		
		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_4)
		{
			UnlockMissionFailSafe((int)EAdventureMission.RiddleCity);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_5)
		{
			UnlockMissionFailSafe((int)EAdventureMission.HiddenPath);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.PopupMacyMechUnlock)
		{
			if (!BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.MacyMech))
			{
				BelmeZa.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.MacyMech);
			}
		}
		
		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_6)
		{
			UnlockMissionFailSafe((int)EAdventureMission.RobotMonsterCrush);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_8)
		{
			UnlockMissionFailSafe((int)EAdventureMission.DogKing);
			UnlockMissionFailSafe((int)EAdventureMission.PlantKing);
		}
		
		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_10)
		{
			UnlockMissionFailSafe((int)EAdventureMission.TheCauldron);
			UnlockMissionFailSafe((int)EAdventureMission.PowerDance);
		}
		
		if (m_CurrentOnboardingStep > EOnboardingStep.PopupAaronMechUnlock)
		{
			if (!BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AaronMech))
			{
				BelmeZa.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.AaronMech);
			}
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_2_11)
		{
			UnlockMissionFailSafe((int)EAdventureMission.BearingMonster);
		}

		if (m_CurrentOnboardingStep > EOnboardingStep.WinMission_3_1)
		{
			UnlockMissionFailSafe((int)EAdventureMission.TheDragonBehindTheChurch);
		}
		
		if (m_CurrentOnboardingStep > EOnboardingStep.PopupLanceMechUnlock)
		{
			if (!BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.LanceMech))
			{
				BelmeZa.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.LanceMech);
			}
		}

		// The knight is selected default wether is required
		if (!IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			BelmeZa.MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
		}

		if (m_ShowOnboardingLogs)
		{
			Debug.Log("[ONBOARDING][LOAD]" + m_CurrentOnboardingStep);
		}
	}

	private void UnlockMissionFailSafe(int aIndex)
	{
		if (!BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(aIndex))
		{
			BelmeZa.MonoSingleton<ProgressionManager>.Instance.CompleteMission(aIndex);
		}
	}

	/// <summary>
	/// Gives the forbidden failsafe, mean the 4 powers that only appear at the last mission
	/// </summary>
	public void GiveForbiddenFailSafe()
	{
		// last mission
		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RAVAGING_ROT))
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(EPower.RAVAGING_ROT);
		}

		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.BLAZING_BURN))
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(EPower.BLAZING_BURN);
		}

		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.COLLAPSING_CRUMBLE))
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(EPower.COLLAPSING_CRUMBLE);
		}

		if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RELENTLESS_RUST))
		{
			ProgressionManager.PowerProgressionManager.UnlockPower(EPower.RELENTLESS_RUST);
		}
	}

	private EOnboardingStep ValidateSaveStep(EOnboardingStep aCurrentStep)
	{
		if (m_StepToSave.Contains(aCurrentStep))
		{
			return aCurrentStep;
		}
		int lHigher = 0;
		for (int lIndex = 0; lIndex < m_StepToSave.Count; lIndex++)
		{
			if (m_StepToSave[lIndex] < aCurrentStep && (int)m_StepToSave[lIndex] > lHigher)
			{
				lHigher = (int)m_StepToSave[lIndex];
			}
		}
		return (EOnboardingStep)lHigher;
	}

	#region UNSORTED
	private bool m_IsTutorialArrowVisible;

	private TutorialArrowScreen m_TutorialArrow;

	private const string FAKE_SCAN_VIDEO_PATH = "Touchpoint_3";
	private const string INTRO_VIDEO_PATH = "NexoKnights_2018";
	
	private const string VIDEO_ERROR_TITLE = ("Error/VideoPlayBack/Title");
	private const string VIDEO_ERROR_DESC = ("Error/VideoPlayBack/Desc");
	#endregion // UNSORTED
}
