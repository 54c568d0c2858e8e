/*
 * Runs a scripted tutorial inside one combat mission. It loads the mission data, starts the
 * combat, and waits for the arena level and its intro animation; then it plays SubStepList entries
 * in order, one BattleTutorialSubStep at a time. For each sub-step it subscribes handlers to
 * CombatManager and EnemySpawnManager events, chosen by the sub-step's start and end trigger
 * types, and those handlers call Begin or Complete on it. A finished sub-step clears every trigger
 * handler and advances to the next entry; after the last one the win screen is shown, and the step
 * completes when that screen's continue fires. Begin hands over mMissionData, which is set only
 * once the asynchronous load started by Init has run.
 */
using System;
using System.Collections;
using UnityEngine;

using BelmeZa;

public class BattleTutorialStep : AbstractTutorialStep
{
	/// <summary>
	/// Loaded in LoadBattleData, and its target is read as the MissionData. Complete disposes it.
	/// </summary>
	public RData TutorialMissionData;

	/// <summary>
	/// When this is not the enum's zero value, Complete ends the combat by loading this scene and
	/// reports completion only after the load is done. Zero skips the transition.
	/// </summary>
	public EScene LevelToLoadUponCompletion;

	protected CombatTransitionManager mCombatTransitionManager;

	/// <summary>
	/// Null until LoadBattleData has run. GetCurrentMissionData returns it.
	/// </summary>
	protected MissionData mMissionData;

	/// <summary>
	/// Typed reference to the playing sub-step, also stored in mCurrentSubStep. It is null between
	/// sub-steps. Most trigger handlers dereference it without a null check.
	/// </summary>
	protected BattleTutorialSubStep mCurrentCombatSubStep;

	// Combat trigger
	protected int mLastWaveIndexCompleted = -1;
	
	public BattleTutorialStep ()
	{
	}

	public override void Init ()
	{
		// Starts at -1 so the first PlayNextSubStep increments it to index 0.
		mNextSubStepIndex = -1;

		mTotalSubStep = SubStepList.Length;

		mCombatTransitionManager = MonoSingleton<CombatTransitionManager>.Instance;

		// Loading is asynchronous, so mMissionData is still null when Init returns.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine (LoadBattleData ());
	}

	public override void Dispose ()
	{
		// Removes handlers that are still attached if the arena never loaded or its intro never
		// finished.
		ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;

		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnBattleIntroAnimCompleted;

		ClearTriggerListener ();

		base.Dispose ();
	}

	private IEnumerator LoadBattleData ()
	{
		if (!TutorialMissionData.IsLoaded)
		{
			yield return TutorialMissionData.Load ();
		}

		mMissionData = TutorialMissionData.target as MissionData;

		// Either loads all sub-step data up front, or reports initialization now and loads each
		// sub-step lazily in LoadCurrentSubStep.
		if (PreloadAllSubsteps)
		{
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine (LoadAllTutorialSubStep ());
		}
		else
		{
			OnInitializationCompleted ();
		}
	}

	public override void Begin (bool aReset = false)
	{
		// The aReset argument is ignored; the base always receives false.
		base.Begin (false);

		MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat (mMissionData, false);

		ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
	}

	public void Restart ()
	{
		// Rewinds the sequence so the first sub-step replays, and unhooks the current sub-step so
		// its completion cannot advance the old run. It then waits for the restarted arena to load
		// again.
		mNextSubStepIndex = -1;
		mLastWaveIndexCompleted = -1;
		if (mCurrentCombatSubStep != null)
		{
			mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
		}
		ClearTriggerListener ();
		MonoSingleton<CombatTransitionManager>.Instance.RestartCombat ();
		ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
	}

	private void OnBattleArenaLoaded (string aLevelName)
	{
		// A change to EmptyScene is only an intermediate load. The handler stays subscribed until
		// a real scene arrives.
		if (aLevelName != EScene.EmptyScene.ToString ())
		{
			ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;

			// The end of the intro animation plays the first sub-step.
			MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted += OnBattleIntroAnimCompleted;
			// Tracks wave progress for the whole battle, whichever sub-step is active, so a
			// sub-step loaded late can tell that its wave is already done.
			MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompletedCounter;
			// If the combat is won while no sub-step has claimed OnCombatWin, this handler skips
			// directly to the result screen.
			MonoSingleton<CombatManager>.Instance.OnCombatWin += OnHandleCompleteCombatCheat;
		}
	}

	private void OnBattleIntroAnimCompleted ()
	{
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnBattleIntroAnimCompleted;
		PlayNextSubStep ();
	}

	public override void PlayNextSubStep ()
	{
		ClearLastSubStep ();

		// With 3 entries the index moves -1→0→1→2; at 2, the test 2 < 2 fails and the result
		// screen is shown instead.
		if (mNextSubStepIndex < mTotalSubStep - 1)
		{
			mNextSubStepIndex = mNextSubStepIndex + 1;
			mCurrentSubStepData = SubStepList [mNextSubStepIndex];

			if (PreloadAllSubsteps)
			{
				PrepareNextSubStep ();
			}
			else
			{
				MonoSingleton<CoroutineManager>.Instance.StartCoroutine (LoadCurrentSubStep ());
			}
		}
		else
		{
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine (WaitForResultScreen ());
		}
	}

	protected override void ClearLastSubStep()
	{
		if (mCurrentCombatSubStep != null)
		{
			mCurrentCombatSubStep.Dispose ();
			mCurrentCombatSubStep = null;
		}

		base.ClearLastSubStep ();
	}

	protected override IEnumerator LoadCurrentSubStep()
	{
		if (!mCurrentSubStepData.IsLoaded) 
		{
			yield return mCurrentSubStepData.Load ();
		}

		PrepareNextSubStep ();
	}

	protected void PrepareNextSubStep()
	{
		mCurrentCombatSubStep = mCurrentSubStepData.target as BattleTutorialSubStep;
		mCurrentSubStep = mCurrentCombatSubStep;

		DebugNex.Log("TUTORIAL::currentTutorialSubStep : " + mCurrentSubStep.GetCurrentSubStep().ToString());
		mCurrentCombatSubStep.OnTutorialStepCompleted += OnSubStepCompleted;

		// End handlers are hooked before SetupStartTrigger, which may call Begin right away.
		SetupEndTrigger ();

		SetupStartTrigger ();

		// Check if the substep wasn't already completed.
		if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.EnemyWaveCompleted)
		{
			// Waves completed before this sub-step was prepared never reached OnWaveCompleted.
			// Example: m_WaveIndex 1 and mLastWaveIndexCompleted 2 means Begin runs now. A later
			// OnWaveCompleted call is blocked by its HasBegun check.
			if (mLastWaveIndexCompleted >= mCurrentCombatSubStep.m_WaveIndex)
			{
				mCurrentCombatSubStep.Begin ();
			}
		}
	}

	private void SetupStartTrigger()
	{
		// Init always runs before any Begin call for this sub-step.
		mCurrentCombatSubStep.Init ();

		switch (mCurrentCombatSubStep.m_StartTriggerType)
		{
			case BattleTutorialSubStep.StartTrigger.OnknightReadyForBattle:
				// Begins at once, because sub-steps are played only after the intro animation has
				// completed.
				mCurrentCombatSubStep.Begin ();
				break;

			case BattleTutorialSubStep.StartTrigger.EnemyWaveSpawn:
				MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin += OnWaveBegin;
				break;

			case BattleTutorialSubStep.StartTrigger.EnemyWaveCompleted:
				MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompleted;
				break;

			case BattleTutorialSubStep.StartTrigger.ChestOpened:
				// This sub-step claims the win event, so the shortcut handler is removed;
				// otherwise a win would bypass the sub-step and jump to the result screen.
				MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
				MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
				MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
				break;

			case BattleTutorialSubStep.StartTrigger.CombatWin:
				MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
				MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
				break;

			case BattleTutorialSubStep.StartTrigger.ReachNewBattleZone:
				MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachBattleZone;
				break;

			case BattleTutorialSubStep.StartTrigger.OnFigthDoneOnTile:
				MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFigthDoneOnTile;
				break;

			case BattleTutorialSubStep.StartTrigger.ChestSpawned:
				// The chest may already exist; in that case the sub-step starts now instead of
				// waiting for the next spawn.
				if (MonoSingleton<EnemySpawnManager>.Instance.LastChestSpawned != null)
				{
					OnChestSpawn ();
				}
				else
				{
					MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn += OnChestSpawn;
				}
				break;

			default:
				// Any trigger type without a case stops setup with an exception.
				throw new NotImplementedException ();
		}
	}

	private void SetupEndTrigger()
	{
		switch (mCurrentCombatSubStep.m_CompleteOnEvent)
		{
			case BattleTutorialSubStep.EndTrigger.EnemyWaveCompleted:
				// The start trigger already subscribes this same handler, which checks both roles.
				// This avoids attaching it twice.
				if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.EnemyWaveCompleted)
				{
					MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted += OnWaveCompleted;
				}
				break;

			case BattleTutorialSubStep.EndTrigger.CombatWin:
				if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.CombatWin)
				{
					MonoSingleton<CombatManager>.Instance.OnCombatWin += OnCombatWin;
				}
				// The win is claimed here too; removing a delegate that is not attached leaves a
				// C# event unchanged.
				MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
				break;

			case BattleTutorialSubStep.EndTrigger.ReachNewBattleZone:
				if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.ReachNewBattleZone)
				{
					MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachBattleZone;
				}
				break;

			case BattleTutorialSubStep.EndTrigger.OnBattleEventCompleted:
				MonoSingleton<CombatManager>.Instance.OnBattleEventDone += OnBattleEventDone;
				break;

			case BattleTutorialSubStep.EndTrigger.ChestOpened:
				if (mCurrentCombatSubStep.m_StartTriggerType != BattleTutorialSubStep.StartTrigger.ChestOpened)
				{
					MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
				}
				break;

			// No event is hooked; completion comes only from the sub-step raising
			// OnTutorialStepCompleted itself.
			case BattleTutorialSubStep.EndTrigger.None:
				break;
			default:
				throw new NotImplementedException ();
		}
	}

	private void ClearTriggerListener()
	{
		// Removes every handler a trigger can add, so it can be called whatever the current
		// trigger types are.
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnKnightReadyForBattle;
		MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin -= OnWaveBegin;
		MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
		MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;
		MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
		MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
		MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFigthDoneOnTile;
		MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn -= OnChestSpawn;
		MonoSingleton<CombatManager>.Instance.OnBattleEventDone -= OnBattleEventDone;
		MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;
	}

	private void OnKnightReadyForBattle ()
	{
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= OnKnightReadyForBattle;
		mCurrentCombatSubStep.Begin ();
	}

	private void OnWaveBegin (EWaveType aWaveType, int aWaveIndex)
	{
		// Only the wave matching m_WaveIndex starts the sub-step, and only if it has not begun
		// yet.
		if (mCurrentCombatSubStep != null && aWaveIndex == mCurrentCombatSubStep.m_WaveIndex)
		{
			if (!mCurrentCombatSubStep.HasBegun)
			{
				MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnBegin -= OnWaveBegin;
				mCurrentCombatSubStep.Begin ();
			}
		}
	}

	private void OnWaveCompletedCounter (EWaveType aWaveType, int aWaveIndex)
	{
		// Stores the most recent completed index, not the highest one. PrepareNextSubStep reads
		// it.
		mLastWaveIndexCompleted = aWaveIndex;
	}

	private void OnWaveCompleted (EWaveType aWaveType, int aWaveIndex)
	{
		if (mCurrentCombatSubStep != null)
		{
			// As an end trigger, any wave completion completes the sub-step; the wave index is not
			// checked.
			if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.EnemyWaveCompleted)
			{
				MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
				mCurrentCombatSubStep.Complete ();
			}
			else if (aWaveIndex == mCurrentCombatSubStep.m_WaveIndex)
			{
				// As a start trigger, only the matching wave begins the sub-step.
				if (!mCurrentCombatSubStep.HasBegun)
				{
					MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompleted;
					mCurrentCombatSubStep.Begin ();
				}
			}
		}
	}

	private void OnChestOpened (int aTileIndex)
	{
		// One handler serves both roles. If the start and end triggers are both ChestOpened, the
		// same event begins and then completes the sub-step.
		if (aTileIndex == mCurrentCombatSubStep.m_ChestTileIndex)
		{
			if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ChestOpened)
			{
				MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
				mCurrentCombatSubStep.Begin ();
			}
			if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.ChestOpened)
			{
				MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
				mCurrentSubStep.Complete ();
			}
		}
	}

	private void OnCombatWin ()
	{
		// Unsubscribes first, so each subscription handles a single win.
		MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;

		if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.CombatWin)
		{
			mCurrentCombatSubStep.Begin ();
		}

		if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.CombatWin)
		{
			MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnCombatWin;
			mCurrentCombatSubStep.Complete ();
		}
	}

	private void OnHandleCompleteCombatCheat ()
	{
		// Shows the result screen and disposes the current sub-step, ending the tutorial sequence
		// early.
		MonoSingleton<CombatManager>.Instance.OnCombatWin -= OnHandleCompleteCombatCheat;

		MonoSingleton<CoroutineManager>.Instance.StartCoroutine (WaitForResultScreen ());

		if (mCurrentCombatSubStep != null)
		{
			mCurrentCombatSubStep.Dispose ();
			mCurrentCombatSubStep = null;
		}
	}

	private void OnReachBattleZone (int aBattleZoneIndex)
	{
		if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ReachNewBattleZone)
		{
			if (aBattleZoneIndex == mCurrentCombatSubStep.m_BattleZoneTileIndex)
			{
				mCurrentCombatSubStep.Begin ();
				MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
			}
		}

		// Checked after the start case, so a sub-step using the same zone for both triggers begins
		// and completes on one event.
		if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.ReachNewBattleZone)
		{
			if (aBattleZoneIndex == mCurrentCombatSubStep.m_BattleZoneTileIndex)
			{
				mCurrentCombatSubStep.Complete ();
				MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachBattleZone;
			}
		}
	}

	private void OnFigthDoneOnTile ()
	{
		if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.OnFigthDoneOnTile)
		{
			MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFigthDoneOnTile;
			mCurrentCombatSubStep.Begin ();
		}
	}

	private void OnChestSpawn ()
	{
		if (mCurrentCombatSubStep.m_StartTriggerType == BattleTutorialSubStep.StartTrigger.ChestSpawned)
		{
			// Resumes combat through CombatManager before the sub-step begins.
			MonoSingleton<CombatManager>.Instance.ResumeBattle ();
			MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn -= OnChestSpawn;
			mCurrentCombatSubStep.Begin ();
		}
	}

	private void OnBattleEventDone()
	{
		MonoSingleton<CombatManager>.Instance.OnBattleEventDone -= OnBattleEventDone;

		// Always unsubscribes, and completes only when the end trigger matches.
		if (mCurrentCombatSubStep.m_CompleteOnEvent == BattleTutorialSubStep.EndTrigger.OnBattleEventCompleted)
		{
			mCurrentCombatSubStep.Complete ();
		}
	}

	protected override void OnDialogCompleted ()
	{
	}

	protected override void OnSubStepCompleted ()
	{
		// Clears the sub-step references before PlayNextSubStep, so ClearLastSubStep does not
		// dispose this sub-step a second time.
		mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
		mCurrentSubStepData.Dispose ();
		mCurrentCombatSubStep = null;

		mCurrentSubStep = null;

		// Removes all of the finished sub-step's triggers before the next sub-step subscribes its
		// own.
		ClearTriggerListener ();

		PlayNextSubStep ();
	}

	private IEnumerator WaitForResultScreen ()
	{
		MonoSingleton<CombatManager>.Instance.ShowWinScreen ();

		// ShowWinScreen does not yield a ResultScreenManager right away, so this polls at the end
		// of each frame until the instance exists, and only then hooks continue.
		while (!MonoSingleton<ResultScreenManager>.IsInstantiated || MonoSingleton<ResultScreenManager>.Instance == null)
		{
			yield return new WaitForEndOfFrame ();
		}
		MonoSingleton<ResultScreenManager>.Instance.OnContinue += OnResultScreenContinue;
	}

	private void OnResultScreenContinue ()
	{
		MonoSingleton<ResultScreenManager>.Instance.OnContinue -= OnResultScreenContinue;
		Complete ();
	}

	public override void Complete ()
	{
		DebugNex.Log ("Completing tutorial step " + GetCurrentSubStep ().ToString ());
		TutorialMissionData.Dispose ();

		// Zero means stay in place and report completion immediately; otherwise completion waits
		// for OnLevelLoadDone.
		if (LevelToLoadUponCompletion != 0)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnEndCombatLevelTransitionDone;
			MonoSingleton<CombatTransitionManager>.Instance.EndCombat (LevelToLoadUponCompletion, true);
		}
		else
		{
			OnStepCompleted ();
		}

		// Wave counting stops only here, once the step completes.
		MonoSingleton<EnemySpawnManager>.Instance.OnWaveCompleted -= OnWaveCompletedCounter;
	}

	public void OnEndCombatLevelTransitionDone (int aLevelId)
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnEndCombatLevelTransitionDone;
		OnStepCompleted ();
	}

	public override MissionData GetCurrentMissionData ()
	{
		return mMissionData;
	}

	public override void Reset ()
	{
		ClearTriggerListener ();

		if (mCurrentCombatSubStep != null)
		{
			mCurrentCombatSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
		}
			
		// Disposes every sub-step's loaded data, skipping entries that RData.IsNullOrEmpty
		// rejects, so a later run loads them again.
		foreach (RData subStepData in SubStepList)
		{
			if (!RData.IsNullOrEmpty (subStepData))
			{
				subStepData.Dispose ();
			}
		}


		mCurrentCombatSubStep = null;

		mCurrentSubStep = null;

		mNextSubStepIndex = -1;

		// Hides the tutorial marker before the base reset runs.
		MonoSingleton<TutorialManager>.Instance.HideTutorialMarker ();

		base.Reset ();
	}
}
