/*
 * Runs a linear tutorial plus a set of independent one-off tutorial steps. The linear path works
 * through TutorialStepList by index. StartTutorial prepares power and inventory state, then
 * LoadAndStartCurrentTutorialStep loads the current step and hooks its Initialized and Completed
 * handlers. Each completion advances the index, saves, and loads the next step until the list runs
 * out and OnTutorialCompleted fires. One-off steps are looked up by their ETutorialStep in a
 * dictionary built at Init, started on demand, and recorded in a completed list that save data can
 * also fill. StartTutorial does nothing until the arrow screen has loaded and the dialog manager
 * has reported ready.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class TutorialManager : MonoSingleton<TutorialManager>
{
	/// <summary>
	/// Number of readiness signals (arrow screen loaded, dialog ready) that OnInitStepDone must
	/// count before StartTutorial is allowed to run.
	/// </summary>
	private const int INIT_STEP_COUNT = 2;

	/// <summary>
	/// Power granted when the tutorial starts below index 4, or by SetInitialPower when a debug
	/// start index above 0 is set.
	/// </summary>
	public static EPower INITIAL_POWER = EPower.STRONGHOLD_OF_RESOLUTION;

	public event Action OnTutorialCompleted;
	public event Action<ETutorialStep> OnTutorialStepCompleted;
	public event Action OnSingleTutorialStepStart;
	public event Action<ETutorialStep> OnSingleTutorialStepCompleted;

	//general tutorial logic
	public RData[] TutorialStepList;
	private bool mIsTutorialActive;
	/// <summary>
	/// Debug start index, where -1 means unset. With cheats active StartTutorial jumps to it, and
	/// any value above 0 also makes IsInDevelopmentMode true.
	/// </summary>
	public int StartDebugNexIndex = -1;
	private bool mCanStartTutorial;
	private TutorialArrowScreen mTutorialArrow;
	private int mInitStepDone;

	//tutorial step logic
	private int mCurrentTutorialStepIndex = -1;
	private bool m_FirstTimeScanVideo;
	/// <summary>
	/// Cleared by the restart and cancel paths so that the next loaded step runs even if it is
	/// flagged SkipInNormalProgression. LoadAndStartCurrentTutorialStep sets it back to true after
	/// that one step.
	/// </summary>
	private bool mIsNormalProgression = true;
	private const string WORLD_MAP_LEVEL = "WorldMap";
	private const string MISSION_CUBE_GAME_OBJECT_TAG = "MissionWorldMapMarker";

	
	//single tutorial step logic
	public RData[] m_SingleTutorialStepList;

	private AbstractTutorialStep mCurrentTutorialStep;
	/// <summary>
	/// Maps each one-off step's ETutorialStep to its RData. Dictionary.Add throws on a duplicate
	/// key, so two entries sharing a step stop the preparation coroutine.
	/// </summary>
	private Dictionary<ETutorialStep, RData> m_SingleTutorialStepByTutorialStep = new Dictionary<ETutorialStep, RData>();
	private RData mCurrentSingleTutorialStepData;
	private AbstractTutorialStep mCurrentSingleTutorialStep;
	/// <summary>
	/// Holds steps completed in play or restored from save. StartSingleTutorialStep refuses any
	/// step already in this list.
	/// </summary>
	private List<ETutorialStep> m_CompletedSingleTutorialStep;

	/// <summary>
	/// Read-only wrapper over the live list, so later completions show through an already obtained
	/// wrapper.
	/// </summary>
	public ReadOnlyCollection<ETutorialStep> CompletedSingleTutorialStep { get { return m_CompletedSingleTutorialStep.AsReadOnly(); } }

	public bool IsTutorialActive { get { return mIsTutorialActive; } }

	public bool IsTutorialSkipped { get; set; }

	/// <summary>
	/// A one-off step counts as active as soon as StartSingleTutorialStep picks its data, even
	/// before the load coroutine has produced the step itself.
	/// </summary>
	public bool HasSingleTutorialActive { get { return mCurrentSingleTutorialStepData != null; } }

	/// <summary>
	/// The dictionary fills asynchronously. A StartSingleTutorialStep call made before the
	/// coroutine finishes finds no entry and returns false.
	/// </summary>
	protected override void Init()
	{
		m_CompletedSingleTutorialStep = new List<ETutorialStep>();
		StartCoroutine(PrepareSingleTutorialStepByTutorialStep());
	}

	/// <summary>
	/// For each one-off RData: loads it if needed, reads the step key from the loaded target, then
	/// disposes the data. Only the RData is kept in the map, and it is loaded again when the step
	/// starts.
	/// </summary>
	protected IEnumerator PrepareSingleTutorialStepByTutorialStep()
	{
		foreach (RData tutorialStepData in m_SingleTutorialStepList)
		{
			if (!tutorialStepData.IsLoaded)
			{
				yield return tutorialStepData.Load();
			}
			AbstractTutorialStep tutorialStep = tutorialStepData.target as AbstractTutorialStep;
			m_SingleTutorialStepByTutorialStep.Add(tutorialStep.TutorialStep, tutorialStepData);
			tutorialStepData.Dispose();
		}
	}

	/// <summary>
	/// Supplies both readiness signals: one from the arrow-loading coroutine, the other from
	/// DialogManager's OnDialogReady event.
	/// </summary>
	public void LoadTutorialScreen()
	{
		StartCoroutine(LoadTutorialArrow());
		DialogManager.Instance.OnDialogReady += OnInitStepDone;
	}

	IEnumerator LoadTutorialArrow()
	{
		Coroutine<UIScreen> tutorialArrowLoadCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.TutorialArrow].m_Screen);
		yield return tutorialArrowLoadCoroutine.coroutine;
		
		mTutorialArrow = tutorialArrowLoadCoroutine.Value as TutorialArrowScreen;
		// The arrow starts hidden; the Show helpers below reveal it as each step needs.
		mTutorialArrow.Hide();
		
		OnInitStepDone();
	}

	void OnInitStepDone()
	{
		// Only an exact count of INIT_STEP_COUNT sets the flag, and nothing here clears it again.
		mInitStepDone++;
		if (mInitStepDone == INIT_STEP_COUNT)
		{
			mCanStartTutorial = true;
		}
	}

	/// <summary>
	/// Skips the readiness count entirely and forces a start attempt.
	/// </summary>
	public void RestartTutorial()
	{
		mCanStartTutorial = true;
		StartTutorial();
	}

	/// <summary>
	/// Returns false only when the index is already past the end of the list. If starting is not
	/// yet allowed, it does nothing and still returns true.
	/// </summary>
	public bool StartTutorial()
	{
		if (mCanStartTutorial)
		{
			mIsTutorialActive = true;
			// Debug jump: with cheats on and a start index set, the index is overwritten, power is
			// reset and the inventory is cleared.
			if (CheatManagerNex.IsCheatActive && StartDebugNexIndex != -1)
			{
				mCurrentTutorialStepIndex = StartDebugNexIndex;
				SetInitialPower();
				MonoSingleton<InventoryManager>.Instance.Clear();
			}
			// A stored index equal to the list length means every step is done, so the tutorial
			// stays inactive.
			if (mCurrentTutorialStepIndex >= TutorialStepList.Length)
			{
				mIsTutorialActive = false;
				return false;
			}

			// A fresh index of -1 becomes 0, and the inventory is emptied for a clean start.
			if (mCurrentTutorialStepIndex < 0)
			{
				mCurrentTutorialStepIndex = 0;
				MonoSingleton<InventoryManager>.Instance.Clear();
			}
			// The following thresholds set up starting state for steps the player skipped into.
			// For example, starting at index 3 unlocks INITIAL_POWER.
			if (mCurrentTutorialStepIndex < 1)
			{
				// At index 0, power progression is wiped first. SetInitialPower re-unlocks a power
				// only when a debug index above 0 is set.
				SetInitialPower();
			}
			// Indices 0 through 3 always get INITIAL_POWER unlocked; from index 4 on, power state
			// is left as it is.
			if (mCurrentTutorialStepIndex < 4)
			{
				PowerSelectorManager.PowerUnlocked = INITIAL_POWER;
				ProgressionManager.PowerProgressionManager.UnlockPower(INITIAL_POWER, 0);
			}

			// Runs on the CoroutineManager singleton rather than on this object.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadAndStartCurrentTutorialStep());
		}
		return true;
	}

	/// <summary>
	/// Unhooks and disposes the current linear step and returns the index to -1, so the next
	/// StartTutorial begins at 0. Completed one-off steps are cleared whether or not the tutorial
	/// was active.
	/// </summary>
	public void ResetTutorial()
	{
		if (mIsTutorialActive)
		{
			mCurrentTutorialStep.OnTutorialStepCompleted -= OnTutorialStepComplete;
			mCurrentTutorialStep.Dispose();
			mCurrentTutorialStep = null;
			mIsTutorialActive = false;
			mCurrentTutorialStepIndex = -1;
		}

		m_CompletedSingleTutorialStep.Clear();
	}

	public TutorialArrowScreen GetTutorialArrow()
	{
		return mTutorialArrow;
	}

	/// <summary>
	/// These arrow helpers all use mTutorialArrow, which is set only after LoadTutorialArrow has
	/// finished.
	/// </summary>
	public void ShowTutorialArrow(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down , float aOffset = 0)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		mTutorialArrow.ShowOnlyArrow();
	}

	public void ShowTutorialArrowAndTouchScreenMarker(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0)
	{
		mTutorialArrow.SetTargetAndShow(aObject, aObjectCamera, aOrientation, aOffset);
	}

	public void SetTutorialArrowTarget(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
	}

	//doesn't show the arrow, just the screen touch
	public void ShowTutorialScreenTouchMarker(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		mTutorialArrow.ShowOnlyScreenTouch(false);
	}

	public void ShowTutorialScreenTouchMarkerWithHand(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Down, float aOffset = 0)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		mTutorialArrow.ShowOnlyScreenTouch(true);
	}
	
	public void HideTutorialMarker()
	{
		mTutorialArrow.Hide();
	}
	
		
	/// <summary>
	/// Loads the RData at the current index, takes its step object and disposes the data.
	/// </summary>
	IEnumerator LoadAndStartCurrentTutorialStep()
	{
		RData tutorialStepData = TutorialStepList[mCurrentTutorialStepIndex];
		if (!tutorialStepData.IsLoaded)
		{
			yield return tutorialStepData.Load();
		}
		mCurrentTutorialStep = tutorialStepData.target as AbstractTutorialStep;
		tutorialStepData.Dispose();

		// During normal progression, a step flagged SkipInNormalProgression completes at once.
		// That completion starts the coroutine for the following step, so several flagged steps in
		// a row are passed through.
		if (mCurrentTutorialStep.SkipInNormalProgression && mIsNormalProgression)
		{
			OnTutorialStepComplete();
		}
		else
		{
			mCurrentTutorialStep.OnTutorialStepInitialized += OnTutorialStepInitialized;
			mCurrentTutorialStep.OnTutorialStepCompleted += OnTutorialStepComplete;
			mCurrentTutorialStep.Init();
		}
		// The non-normal flag only ever affects the single step just loaded.
		mIsNormalProgression = true;

		DebugNex.Log("TUTORIAL::currentTutorialStep : " + mCurrentTutorialStep.GetCurrentSubStep().ToString());
	}

	/// <summary>
	/// Once the step reports it is initialized, it is begun. For battle steps the manager then
	/// waits for a level change before listening for a lost fight.
	/// </summary>
	void OnTutorialStepInitialized()
	{
		mCurrentTutorialStep.OnTutorialStepInitialized -= OnTutorialStepInitialized;
		mCurrentTutorialStep.Begin(false);

		if(mCurrentTutorialStep is BattleTutorialStep)
		{
			ScreenManager.OnLevelChanged += OnBattleLoaded;
		}
	}

	void OnBattleLoaded(string aLevelName)
	{
		// Level changes into the empty scene are ignored. The first change into a real level swaps
		// the level listener for the lost-fight listener.
		if (aLevelName != EScene.EmptyScene.ToString())
		{
			ScreenManager.OnLevelChanged -= OnBattleLoaded;
			MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost += OnTutorialBattleFightLost;
		}
	}

	/// <summary>
	/// A lost fight only hides the marker; the tutorial index does not move here.
	/// </summary>
	void OnTutorialBattleFightLost()
	{
		MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost -= OnTutorialBattleFightLost;
		HideTutorialMarker();
	}

	/// <summary>
	/// Advances the linear tutorial. It reports the finished sub-step, drops the lost-fight
	/// listener, and increments the index. It then either ends the tutorial or loads the next step,
	/// and saves in both cases.
	/// </summary>
	void OnTutorialStepComplete()
	{
		mCurrentTutorialStep.OnTutorialStepCompleted -= OnTutorialStepComplete;
		if (OnTutorialStepCompleted != null)
		{
			// Raised before the index moves, so listeners see the sub-step that just finished.
			// One-off steps raise this same event.
			OnTutorialStepCompleted(mCurrentTutorialStep.GetCurrentSubStep());
		}

		//special case for battle step in which fight was lost
		if (mCurrentTutorialStep is BattleTutorialStep)
		{
			MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost -= OnTutorialBattleFightLost;
		}

		mCurrentTutorialStepIndex++;
		if (mCurrentTutorialStepIndex >= TutorialStepList.Length)
		{
			mIsTutorialActive = false;
			if (OnTutorialCompleted != null)
			{
				OnTutorialCompleted();
			}
		}
		else
		{
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadAndStartCurrentTutorialStep());
		}

		// The index is already incremented here, so the save records the next step rather than the
		// finished one.
		MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);
	}


	//special function to give tuto the power it needs
	void SetInitialPower()
	{
		// Wipes all power progression. Only a debug start index above 0 makes it unlock
		// INITIAL_POWER again.
		PowerProgressionManager powerProgressionManager = ProgressionManager.PowerProgressionManager;
		powerProgressionManager.ClearProgression();
		if(StartDebugNexIndex > 0)
		{
			PowerSelectorManager.PowerUnlocked = INITIAL_POWER;
			powerProgressionManager.UnlockPower(INITIAL_POWER, 0);
		}
	}

	/// <summary>
	/// Acts only when the world map manager exists. Resources.FindObjectsOfTypeAll also returns
	/// inactive objects, so hidden mission cubes are found too.
	/// </summary>
	public void UnlockAllMissionOnMap()
	{
		if(MonoSingleton<WorldMapManager>.IsInstantiated)
		{
			UnityEngine.Object[] combatCubes = Resources.FindObjectsOfTypeAll(typeof(CombatCube));
			foreach (CombatCube combatCube in combatCubes)
			{
				GameObject combatCubeGameObject = combatCube.gameObject;
				if (combatCubeGameObject.tag == MISSION_CUBE_GAME_OBJECT_TAG)
				{
					if (combatCube.FightData != null)
					{
						// Marks the mission complete by its order, then makes the cube visible and
						// clickable by activating its parent and enabling its collider.
						MonoSingleton<ProgressionManager>.Instance.CompleteMission(combatCube.FightData.MissionOrder);
						if (combatCubeGameObject.transform.parent != null)
						{
							combatCubeGameObject.transform.parent.gameObject.SetActive(true);
						}
						combatCubeGameObject.GetComponent<Collider>().enabled = true;
					}
					else
					{
						DebugNex.LogWarning("Invalid fight data set on Combat Cube with " + combatCubeGameObject.name);
					}
				}
			}

			// Zones are refreshed only after every mission has been completed, so each zone sees
			// the final progression.
			WorldZone[] worldZoneArray = Resources.FindObjectsOfTypeAll<WorldZone>();
			foreach (WorldZone worldZoneComponent in worldZoneArray)
			{
				worldZoneComponent.UpdateZone();
			}
		}
	}
	
	/// <summary>
	/// Works only with cheats active.
	/// </summary>
	public void SetTutorialStep(int aTutorialIndex)
	{
		if (CheatManagerNex.IsCheatActive)
		{
			// The new index comes from the previous StartDebugNexIndex, not from aTutorialIndex.
			// For example, an old value of -1 gives 0, and an old value of 5 with ten steps gives
			// 5. aTutorialIndex is then stored for StartTutorial's debug jump.
			mCurrentTutorialStepIndex = StartDebugNexIndex != -1 && StartDebugNexIndex < TutorialStepList.Length ? StartDebugNexIndex : 0;
			mCanStartTutorial = true;
			StartDebugNexIndex = aTutorialIndex;
		}
	}
	
	/// <summary>
	/// These step queries return None when no step is loaded.
	/// </summary>
	public ETutorialStep GetCurrentSubStep()
	{
		return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentSubStep() : ETutorialStep.None;
	}
	
	public ETutorialStep GetCurrentMainStep()
	{
		return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentMainStep() : ETutorialStep.None;
	}

	public ETutorialStep GetCurrentSingleMainStep()
	{
		return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.GetCurrentMainStep() : ETutorialStep.None;
	}

	public ETutorialStep GetCurrentSingleSubStep()
	{
		return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.GetCurrentSubStep() : ETutorialStep.None;
	}
	
	public AbstractTutorialStep GetCurrentTutorielStepScript()
	{
		return mCurrentTutorialStep;
	}
	
	public AbstractTutorialStep GetCurrentTutorielSubStepScript()
	{
		return mCurrentTutorialStep != null ? mCurrentTutorialStep.CurrentSubStep : null;
	}
	
	/// <summary>
	/// Delegates to the step's own Reset; does nothing when no linear step is loaded.
	/// </summary>
	public void ResetCurrentTutorialStep(bool aIsBackToPowerSelection = false)
	{
		if (mCurrentTutorialStep != null)
		{
			mCurrentTutorialStep.Reset();
		}
	}
	
	/// <summary>
	/// Ends the current combat. With more than 3 unlocked powers, it steps back to the previous
	/// step's wait-for-mission sub-step and prepares the combat again. Otherwise it resets and
	/// re-inits the battle step in place, and OnTutorialStepInitialized begins it again.
	/// </summary>
	public void RestartBattleTutorialStep(MissionData aMissionData)
	{
		if (mCurrentTutorialStep != null && mCurrentTutorialStep is BattleTutorialStep)
		{
			MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
			
			if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.UnlockedPowerCount > 3)
			{
				StartCoroutine(BackToWaitStartMissionTutorialStep());

				MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(aMissionData, false);
			}
			else
			{
				mCurrentTutorialStep.Reset();
				mCurrentTutorialStep.OnTutorialStepInitialized += OnTutorialStepInitialized;
				mCurrentTutorialStep.Init();
			}
		}
	}
	
	/// <summary>
	/// Unhooks the current step, moves the index back one, reloads that earlier step, and positions
	/// it at its WaitStartMissionTutorialStep sub-step.
	/// </summary>
	public IEnumerator BackToWaitStartMissionTutorialStep()
	{
		mCurrentTutorialStep.OnTutorialStepCompleted -= OnTutorialStepComplete;
		if (mCurrentTutorialStep is BattleTutorialStep)
		{
			ScreenManager.OnLevelChanged -= OnBattleLoaded;
			(mCurrentTutorialStep as BattleTutorialStep).Reset();
		}
		mIsNormalProgression = false;
		mCurrentTutorialStepIndex--;
		RData tutorialStepData = TutorialStepList[mCurrentTutorialStepIndex];
		// Load is always yielded here, unlike the other loaders, which first check IsLoaded.
		yield return tutorialStepData.Load();
		mCurrentTutorialStep = tutorialStepData.target as AbstractTutorialStep;
		tutorialStepData.Dispose();
		mCurrentTutorialStep.OnTutorialStepCompleted += OnTutorialStepComplete;
		mCurrentTutorialStep.Init();
		// mNextSubStepIndex is set to one before the matching sub-step; for example, a match at
		// index 3 gives 2. If several sub-steps match, the last one wins.
		for (int stepIndex = 0; stepIndex < mCurrentTutorialStep.SubStepList.Length; stepIndex++)
		{
			if (mCurrentTutorialStep.SubStepList[stepIndex].target is WaitStartMissionTutorialStep)
			{
				mCurrentTutorialStep.mNextSubStepIndex = stepIndex - 1;
			}
		}

		mIsNormalProgression = false;
		mCurrentTutorialStep.PlayNextSubStep();
		// Waits frame by frame until the sub-step exists, because the cast and restart call below
		// need it.
		while  (mCurrentTutorialStep.CurrentSubStep == null)
		{
			yield return null;
		}
		(mCurrentTutorialStep.CurrentSubStep as WaitStartMissionTutorialStep).PrepareFromBattleTutorialStepRestart();
	}
	
	public MissionData GetCurrentTutorialMission()
	{
		return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentMissionData() : null;
	}
	
	/// <summary>
	/// The index drops by 2 and OnTutorialStepComplete then adds 1, for a net step back of one. For
	/// example, a battle at index 6 reloads step 5, which runs even if flagged as skippable.
	/// </summary>
	public void CancelBattleTutorialStep()
	{
		if (mCurrentTutorialStep is BattleTutorialStep)
		{
			ScreenManager.OnLevelChanged -= OnBattleLoaded;
			(mCurrentTutorialStep as BattleTutorialStep).Reset();
			mCurrentTutorialStepIndex -= 2;
			mIsNormalProgression = false;
			MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
			OnTutorialStepComplete();
		}
	}

	public bool IsInDevelopmentMode
	{
		get
		{
			return StartDebugNexIndex > 0;
		}
	}

	/// <summary>
	/// Needs a loaded linear step.
	/// </summary>
	public EScreen CurrentMonitoredScreen
	{
		get
		{
			return mCurrentTutorialStep.CurrentMonitoredScreen;
		}
	}
	
	public bool IsFortrexMovementTutorial
	{
		get { return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentSubStep() == ETutorialStep.FortrexMovementExplaination : false; }
	}
	
	/// <summary>
	/// True only for the four scan-related sub-steps of the linear tutorial.
	/// </summary>
	public bool IsPowerScanTutorial
	{
		get
		{
			ETutorialStep tutorialStep = mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentSubStep() : ETutorialStep.None;

			return mCurrentTutorialStep != null ? tutorialStep == ETutorialStep.PowerScan1 || tutorialStep == ETutorialStep.VideoPowerScan2 || tutorialStep == ETutorialStep.ScanButtonClick|| tutorialStep == ETutorialStep.ScanFromWorldMap : false;
		}
	}
	
	public bool IsNormalProgression
	{
		get { return mIsNormalProgression; }
	}
	
	/// <summary>
	/// The setter applies no range check; StartTutorial treats values past the list as a finished
	/// tutorial.
	/// </summary>
	public int CurrentTutorialStepIndex
	{
		get { return mCurrentTutorialStepIndex; }
		set { mCurrentTutorialStepIndex = value; }
	}
	
	public bool FirstTimeScanVideoPlayed
	{
		get { return m_FirstTimeScanVideo; }
		set { m_FirstTimeScanVideo = value; }
	}
	
	public bool IsBattleTutorialStep
	{
		get { return mCurrentTutorialStep != null ? mCurrentTutorialStep is BattleTutorialStep : false; }
	}

	public ETutorialStep CurrentSingleTutorialStep { get { return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.GetCurrentSubStep() : ETutorialStep.None; } }

	#region Single Tutorial Step

	/// <summary>
	/// Returns true once loading has been scheduled. Returns false when the tutorial is skipped, or
	/// when the step is already completed or unknown.
	/// </summary>
	public bool StartSingleTutorialStep(ETutorialStep aTutorialStep)
	{
		if (IsTutorialSkipped)
		{
			return false;
		}

		// Fires before the completion and existence checks, so listeners also hear about starts
		// that are then refused.
		if (OnSingleTutorialStepStart != null)
		{
			OnSingleTutorialStepStart();
		}

		if (m_CompletedSingleTutorialStep.Contains(aTutorialStep))
		{
			DebugNex.LogWarning("TutorialManager::StartSingleTutorialStep You are trying to start a tutorial that is already completed: " + aTutorialStep);
			return false;
		}
		if (!m_SingleTutorialStepByTutorialStep.ContainsKey(aTutorialStep))
		{
			DebugNex.LogWarning("TutorialManager::StartSingleTutorialStep You are trying to start a toturial that does not exist.");
			return false;
		}
		mCurrentSingleTutorialStepData = m_SingleTutorialStepByTutorialStep[aTutorialStep];
		StartCoroutine(LoadCurrentSingleTutorialStep());
		return true;
	}

	public bool IsSingleTutorialComplete(ETutorialStep aTutorialStep)
	{
		return m_CompletedSingleTutorialStep.Contains(aTutorialStep);
	}

	public bool IsSingleTutorialActive(ETutorialStep aTutorialStep)
	{
		return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.TutorialStep == aTutorialStep : false;
	}

	/// <summary>
	/// Acts only on the current one-off step with a matching key. It completes and records the
	/// step, then clears the current references; a different key logs a warning, and nothing
	/// happens when no step is active.
	/// </summary>
	public void CompleteSingleTutorial(ETutorialStep aTutorialStep)
	{
		if (mCurrentSingleTutorialStepData != null)
		{
			if (mCurrentSingleTutorialStep.TutorialStep == aTutorialStep)
			{
				if (!mCurrentSingleTutorialStep.IsCompleted && !m_CompletedSingleTutorialStep.Contains(mCurrentSingleTutorialStep.TutorialStep))
				{
					mCurrentSingleTutorialStep.Complete();
					m_CompletedSingleTutorialStep.Add(mCurrentSingleTutorialStep.TutorialStep);
					mCurrentSingleTutorialStepData = null;
					mCurrentSingleTutorialStep = null;
				}
			}
			else
			{
				DebugNex.LogWarning("Trying to complete a single tutorial step that isn't ongoing: " + aTutorialStep);
			}
		}
	}

	/// <summary>
	/// For restoring from save: a duplicate is only warned about, so the list never holds the same
	/// step twice.
	/// </summary>
	public void SetCompletedSingleTutorialFromSaveGame(ETutorialStep aTutorialStep)
	{
		if (m_CompletedSingleTutorialStep.Contains(aTutorialStep))
		{
			DebugNex.LogWarning("TutorialManager::SetCompletedSingleTutorialFromSaveGame You are trying to set a single tutorial step has completed but it is already set has completed! aTutorialStep: " + aTutorialStep);
		}
		else
		{
			m_CompletedSingleTutorialStep.Add(aTutorialStep);
		}
	}

	/// <summary>
	/// Loads the data if needed and takes its step. One frame passes before the handlers are hooked
	/// and Init runs.
	/// </summary>
	IEnumerator LoadCurrentSingleTutorialStep()
	{
		if (!mCurrentSingleTutorialStepData.IsLoaded)
		{
			yield return mCurrentSingleTutorialStepData.Load();
		}
		mCurrentSingleTutorialStep = mCurrentSingleTutorialStepData.target as AbstractTutorialStep;
		yield return null;
		mCurrentSingleTutorialStep.OnTutorialStepInitialized += OnSingleTutorialStepInitialized;
		mCurrentSingleTutorialStep.OnTutorialStepCompleted += OnTutorialSingleStepComplete;
		mCurrentSingleTutorialStep.OnTutorialStepReset += OnSingleTutorialStepReset;
		mCurrentSingleTutorialStep.Init();

		DebugNex.Log("TUTORIAL::currentSingleTutorialStep : " + mCurrentSingleTutorialStep.GetCurrentSubStep().ToString());
	}

	void OnSingleTutorialStepInitialized()
	{
		mCurrentSingleTutorialStep.OnTutorialStepInitialized -= OnSingleTutorialStepInitialized;
		mCurrentSingleTutorialStep.Begin(false);
	}

	/// <summary>
	/// Records the step, raises the shared OnTutorialStepCompleted event and saves. Unlike
	/// CompleteSingleTutorial, it leaves the current step references set.
	/// </summary>
	void OnTutorialSingleStepComplete()
	{
		mCurrentSingleTutorialStep.OnTutorialStepCompleted -= OnTutorialSingleStepComplete;
		mCurrentSingleTutorialStep.OnTutorialStepReset -= OnSingleTutorialStepReset;
		if (!m_CompletedSingleTutorialStep.Contains(mCurrentSingleTutorialStep.TutorialStep))
		{
			m_CompletedSingleTutorialStep.Add(mCurrentSingleTutorialStep.TutorialStep);
		}

		if (OnTutorialStepCompleted != null)
		{
			OnTutorialStepCompleted(mCurrentSingleTutorialStep.GetCurrentSubStep());
		}

		MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);
	}

	/// <summary>
	/// Full teardown: unhooks all three handlers, disposes both step and data, and clears the
	/// references so HasSingleTutorialActive becomes false.
	/// </summary>
	void OnSingleTutorialStepReset()
	{
		mCurrentSingleTutorialStep.OnTutorialStepInitialized -= OnSingleTutorialStepInitialized;
		mCurrentSingleTutorialStep.OnTutorialStepCompleted -= OnTutorialSingleStepComplete;
		mCurrentSingleTutorialStep.OnTutorialStepReset -= OnSingleTutorialStepReset;
		mCurrentSingleTutorialStep.Dispose();
		mCurrentSingleTutorialStepData.Dispose();
		mCurrentSingleTutorialStep = null;
		mCurrentSingleTutorialStepData = null;
	}

	/// <summary>
	/// Relies on the per-power click steps sitting two enum values apart. Index 0 gives
	/// PowerSelectorClickFirstPower, and index 1 gives that value plus 2.
	/// </summary>
	public ETutorialStep GetSelectPowerButtonClickTutorialStepByUnlockedPowerIndex(int aUnlockedPowerIndex)
	{
		return ETutorialStep.PowerSelectorClickFirstPower + aUnlockedPowerIndex * 2;
	}

	/// <summary>
	/// Always disables the main selector and both slot clicks. Index 0 also disables the second
	/// power, index 1 the first power, and index 2 both. Any other index adds only the three fixed
	/// entries.
	/// </summary>
	public void SetSelectPowerButtonClickDisabledTutorialStepByUnlockedPowerIndex(int aUnlockedPowerIndex, ref List<ETutorialStep> aDisabledStepList)
	{
		aDisabledStepList.Add(ETutorialStep.PowerSelectorMain);
		aDisabledStepList.Add(ETutorialStep.PowerSelectorClickSecondSlot);
		aDisabledStepList.Add(ETutorialStep.PowerSelectorClickThirdSlot);
		if (aUnlockedPowerIndex == 0 || aUnlockedPowerIndex == 2)
		{
			aDisabledStepList.Add(ETutorialStep.PowerSelectorClickSecondPower);
		}
		if (aUnlockedPowerIndex == 1 || aUnlockedPowerIndex == 2)
		{
			aDisabledStepList.Add(ETutorialStep.PowerSelectorClickFirstPower);
		}
	}

	public bool IsTutorialPowerScan()
	{
		return GetCurrentSubStep() == ETutorialStep.ScanButtonClick;
	}

	/// <summary>
	/// True only during the listed sub-steps of the EquipmentImprovement or EquipmentUpgrade main
	/// steps.
	/// </summary>
	public bool IsKnightUpgradeEquipmentTutorialActive()
	{
		bool result = false;
		if (GetCurrentMainStep() == ETutorialStep.EquipmentImprovement)
		{
			ETutorialStep currentSubStep = GetCurrentSubStep();
			result = currentSubStep == ETutorialStep.EquipmentHelmetImprovement || currentSubStep == ETutorialStep.EquipmentUpgradeBackButton || currentSubStep == ETutorialStep.EquipmentImprovementGiveMemoryBit;
		}
		else if (GetCurrentMainStep() == ETutorialStep.EquipmentUpgrade)
		{
			ETutorialStep currentSubStep = GetCurrentSubStep();
			result = currentSubStep == ETutorialStep.EquipmentWeaponUpgrade || currentSubStep == ETutorialStep.MacyUpgradeBackButton || currentSubStep == ETutorialStep.EquipmentImprovementGiveMemoryBit || currentSubStep == ETutorialStep.EquipmentSwitchKnightToMacy;
		}
		return result;
	}

	#endregion
}
