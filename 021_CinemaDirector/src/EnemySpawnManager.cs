/*
 * Drives enemy spawning and fight progression across the combat zones of one mission.
 * SetMissionData counts the zones that hold a fight, and ReachedCombatZone either plays an intro
 * cutscene or goes straight to OnDialogOver, which starts music, the battle intro, the dormant
 * initial enemies and the SpawnWaves coroutine. When the field is clear,
 * ContinueFightWhenAllEnemiesDead calls FightTileDone. FightTileDone then spawns either a
 * between-fight chest and the next zone's initial enemies, or the final chest whose collection
 * wins the fight. mLastFightTileIndex, mFightLeft, mCurrentCombatZone, mChestList and
 * mInitialSpawns carry this progress, so PrepareForScene must reset them before SetMissionData
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class EnemySpawnManager : MonoSingleton<EnemySpawnManager> 
{
	/// <summary>
	/// Raised at the end of OnChestCollected, after the chest has been removed from mChestList,
	/// with that chest's tile index; it also fires for the last chest and for chests skipped
	/// because they had no FX.
	/// </summary>
	public event System.Action<int> OnChestOpened;
	/// <summary>
	/// Raised with -1 by SetMissionData, and with the zone index at the end of OnDialogOver whether
	/// or not the zone held a fight; arena zones exit before raising it.
	/// </summary>
	public event System.Action<int> ReachNewBattleZone;
	public event System.Action UnloadFortrex;
	/// <summary>
	/// Raised at the start of FightTileDone, before any chest is spawned.
	/// </summary>
	public event System.Action OnFightDone;
	/// <summary>
	/// Begin and End are raised by the two wave-spawning coroutines around their spawn loops;
	/// Completed is raised by SpawnWaves once a wave's next-wave condition is met.
	/// </summary>
	public event System.Action<EWaveType, int> OnWaveSpawnBegin;
	public event System.Action<EWaveType, int> OnWaveSpawnEnd;
    public event System.Action<EWaveType, int> OnWaveCompleted;
	/// <summary>
	/// Raised only when a chest object is actually created, not when the chest FX resolves to none.
	/// </summary>
	public event System.Action OnChestSpawn;

	/// <summary>
	/// Chests leave mChestList when collected, so this is the newest chest still waiting, or null
	/// when none is pending.
	/// </summary>
	public LootChest LastChestSpawned { 
		get {
			return mChestList.Count > 0 ? mChestList[mChestList.Count-1] : null;
		} 
	}

	private MissionData mMissionData;
	private CombatZone mCurrentCombatZone;

    /// <summary>
    /// Counts down in OnDialogOver when a zone with a fight starts, not when it ends;
    /// AreAllFightDone and FightDoneCount read it.
    /// </summary>
    private int mFightLeft;
    /// <summary>
    /// SetMissionData adds to these counters instead of assigning them, so PrepareForScene must
    /// zero them before each mission.
    /// </summary>
    private int mTotalFight;
    /// <summary>
    /// While true, SpawnWaves holds between waves and after the tutorial battle event;
    /// PauseEnemySpawning and ResumeEnemySpawning toggle it.
    /// </summary>
    private bool mPauseEnemySpawning;
    /// <summary>
    /// Kept so IntroDialogCutSceneEnded can stop the pause-screen watcher if it is still polling.
    /// </summary>
    private System.Collections.IEnumerator m_DetectAndClosePauseScreenCoroutine;
    /// <summary>
    /// The relentless crowd tops up while the enemy count is at most this value, so with 10 alive
    /// one more spawns and the count reaches 11, after which it waits for a death.
    /// </summary>
    private const int MAX_ENEMIES_ON_SCREEN = 10;
    /// <summary>
    /// Reset from each wave's RelentlessCrowdQuantity and decremented only when
    /// SpawnCrowdAroundKnight really spawns an enemy.
    /// </summary>
    private int m_CrowdQuantityLeft; //Quantity of enemy left to spawn from this relentless crowd wave

    private const float LOOT_DELAY_BEFORE_CUTSCENE = 3f;

	/// <summary>
	/// During the find-Axl and find-Lance onboarding steps, non-final chests spawn this many units
	/// toward negative x from the controlled knight.
	/// </summary>
	private const float DYNAMIC_CHEST_SPAWN_DISTANCE = 5f;

	public int CountOfChickenDropByCombat = 3; // Chicken droped by every fight in a mission for all the lives the player has
    
	/// <summary>
	/// Range limits the inspector value to 0 through 1.
	/// </summary>
	[Range(0f,1f)]
	public float PercentRegainByChicken = 0.3f;
	
	/// <summary>
	/// No singleton setup; per-scene state is reset in PrepareForScene instead.
	/// </summary>
	protected override void Init() {}
	
	/// <summary>
	/// Stops all coroutines first so running wave or fight watchers cannot act on the state reset
	/// below. mInitialSpawns is replaced with a new list; the enemies it held are not touched here.
	/// </summary>
	public void PrepareForScene() 
	{
		StopAllCoroutines();
		
		mInitialSpawns = new List<EnemyController>();
		mMissionData = null;
		mCurrentCombatZone = null;
		
		mChestList.Clear();
		// -1 makes GetNextFightIndex start scanning at zone 0.
		mLastFightTileIndex = -1;

		mFightLeft = 0;
		mTotalFight = 0;
		IsFightOngoing = false;
        mPauseEnemySpawning = false; 
        IsLastEnemyKilled = false;
	}

    /// <summary>
    /// Pre-places the dormant initial enemies of the first fight zone once loading ends;
    /// mMissionData must already be set, because GetNextFightIndex reads it.
    /// </summary>
    public void LoadingDone()
    {
		int tileIndex = GetNextFightIndex();
		if ((tileIndex != -1) 
		    && (mMissionData.m_CombatZoneConfigList[tileIndex].HasInitialSpawn()))
            SpawnNextInitialSpawn();
    }

	/// <summary>
	/// Returns every pending chest to the pool and detaches all three handlers; removing a handler
	/// that was never added has no effect on a C# event. Coroutines stop afterwards so no watcher
	/// spawns new chests.
	/// </summary>
	public void UnloadFight () {
		for (int i = 0; i < mChestList.Count; i++) {
			FXManager.Instance.AddToPool(mChestList[i].gameObject, "CombatGeneric");
			mChestList[i].OnChestCollected -= OnChestCollected;
			mChestList[i].OnChestCollected -= OnLastChestCollected;
			mChestList[i].OnChestOpened -= OnLastChestOpened;
		}
		mChestList.Clear();
		StopAllCoroutines();
	}

    //This is called from Combat screens when boss info arrive.
	public void SetMissionData(MissionData aMissionData) 
	{
		mMissionData = aMissionData;

		for (int j = mMissionData.m_CombatZoneConfigList.Count -1; j >= 0; j--) 
		{
			if (mMissionData.m_CombatZoneConfigList[j].HasFight()) 
			{
				mFightLeft++;
				mTotalFight++;
			}
		}

		// -1 signals the mission start, before any zone has been reached.
		if (ReachNewBattleZone != null)
			ReachNewBattleZone (-1);
	}
	
	//This return the combat zone index we need to do the next fight
	public int GetNextFightIndex(bool aHasLostBattle = false) 
	{
		for (int j = mLastFightTileIndex + 1; j < mMissionData.m_CombatZoneConfigList.Count; j++) 
		{
			if (mMissionData.m_CombatZoneConfigList[j].HasFight())
				return j;
		}

		return aHasLostBattle ? mMissionData.m_CombatZoneConfigList.Count : -1;
	}

	/// <summary>
	/// Returns the config's own list without checking HasInitialSpawn; aTileIndex must be a valid
	/// zone index.
	/// </summary>
	public List<EEnemy> GetInitialSpawnForTile (int aTileIndex) 
	{
		return mMissionData.m_CombatZoneConfigList[aTileIndex].m_InitialEnemyList;
	}

	/// <summary>
	/// Returns null for a zone without waves; SpawnWaves' loop condition checks for a null list.
	/// </summary>
	public List<EnemyWave> GetWaveListForTile (int aTileIndex)  
	{
		if (mMissionData.m_CombatZoneConfigList[aTileIndex].HasWave())
			return mMissionData.m_CombatZoneConfigList[aTileIndex].m_EnemyWaveList;
		return null;
	}
    
    /// <summary>
    /// Like the other tile queries, this indexes the config list directly, so the index must be in
    /// range.
    /// </summary>
    public bool DoesZoneHaveFight(int aTileIndex) 
	{
        if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasFight())
			return false;
        return true;
    }

	public bool combatZoneHaveInitialSpawn(int aTileIndex) 
	{
		if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasInitialSpawn())
			return false;
		return true;
	}

	/// <summary>
	/// Returns false when the zone has no dialog enemy or CombatManager is exiting, and the caller
	/// then starts OnDialogOver at once. When it returns true, a cutscene plays and
	/// IntroDialogCutSceneEnded later starts OnDialogOver. Meanwhile the HUD and challenge reminder
	/// are hidden, the battle is paused, characters are hidden and the challenge timer is
	/// interrupted.
	/// </summary>
	private bool StartZoneDialog(int aTileIndex) 
	{
		EnemyData enemyWithDialog = mMissionData.m_CombatZoneConfigList[aTileIndex].GetEnemyWithDialog();
		if(enemyWithDialog == null)
			return false;

		if(MonoSingleton<CombatManager>.Instance.m_IsExiting)
			return false;

		MonoSingleton<CombatManager>.Instance.CombatHUD.gameObject.SetActive(false);
		MonoSingleton<ChallengeManager>.Instance.HideChallengeReminderNotification();

		CombatZone combatZone = MonoSingleton<CombatManager>.Instance.GetCombatZoneAtIndex(aTileIndex);
		MonoSingleton<CombatManager>.Instance.PauseBattle(false);
		// Stored here because the cutscene callback only receives the loader and needs this index
		// to resume the right zone.
		mLastFightTileIndex = aTileIndex;

		// Runs alongside the cutscene to close a pause screen if one appears.
		m_DetectAndClosePauseScreenCoroutine = DetectAndClosePauseScreen();
		StartCoroutine(m_DetectAndClosePauseScreenCoroutine);

		// The first-time flag is read before the next line marks the cutscene watched.
		MonoSingleton<CutsceneManager>.Instance.GetCutscenePreloader(enemyWithDialog.m_IntroCutscene).PlayCutscene(combatZone.m_Center.position, IntroDialogCutSceneEnded, MonoSingleton<ProgressionManager>.Instance.IsFirstTimeWatching(enemyWithDialog.m_IntroCutscene));
		MonoSingleton<ProgressionManager>.Instance.SetCutsceneWatched(enemyWithDialog.m_IntroCutscene);

		MonoSingleton<CombatManager>.Instance.SetCharactersVisible(false, false, true);

		MonoSingleton<ChallengeManager>.Instance.InterruptChallengeTimer();

		return true;
	}

    /// <summary>
    /// Polls once per frame for the pause screen and unpauses it the first time it is found.
    /// Otherwise it gives up once accumulated deltaTime passes 4 seconds: at 60 fps that is roughly
    /// 240 frames.
    /// </summary>
    private System.Collections.IEnumerator DetectAndClosePauseScreen()
    {
        bool isDetecting = true;
        float timer = 0f;
        while(isDetecting)
        {
            timer += Time.deltaTime;
            PauseScreen pauseScreen = (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PauseScreen].m_Screen) as PauseScreen);
            if(pauseScreen != null)
            {
                pauseScreen.UnpauseGame();
                isDetecting = false;
            }
            if(timer > 4f)
            {
                isDetecting = false;
            }
            yield return null;
        }
    }

	/// <summary>
	/// Unhooks itself, unloads and destroys the loader, then restores the HUD, the battle and the
	/// characters before running OnDialogOver with the index saved by StartZoneDialog. A null
	/// loader skips only the cleanup.
	/// </summary>
	public void IntroDialogCutSceneEnded(CutsceneLoader aCutsceneLoader)
	{
		if(aCutsceneLoader != null)
		{
			aCutsceneLoader.m_OnCutsceneFinished -= IntroDialogCutSceneEnded;
			MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(aCutsceneLoader);
			Destroy(aCutsceneLoader.gameObject);
		}
        if(m_DetectAndClosePauseScreenCoroutine != null)
            StopCoroutine(m_DetectAndClosePauseScreenCoroutine);

		MonoSingleton<CombatManager>.Instance.CombatHUD.gameObject.SetActive(true);

        // Only a real challenge (neither NONE nor RANDOM_MISSION) gets the reminder back, and only
        // a boss mission restarts its timer here.
        if(MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE && MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION)
        {
            if(MonoSingleton<ChallengeManager>.Instance.GetCurrentMission().BattleType == EBattleType.BOSS)
                MonoSingleton<ChallengeManager>.Instance.StartTimerAfterIntroCutscene();
			MonoSingleton<ChallengeManager>.Instance.ShowChallengeReminderNotification();
        }

		MonoSingleton<CombatManager>.Instance.ResumeBattle();
		MonoSingleton<CombatManager>.Instance.SetCharactersVisible(true, true);
		StartCoroutine(OnDialogOver(mLastFightTileIndex));
	}

    public bool combatZoneHaveWave(int aTileIndex) 
	{
        if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasWave()) 
			return false;
		return true;
    }

    public bool DoesNextFightHaveInitialSpawn()
    {
		int tileIndex = GetNextFightIndex();
		if (tileIndex == -1)
			return false;
		return mMissionData.m_CombatZoneConfigList[tileIndex].HasInitialSpawn();
    }

    /// <summary>
    /// Entry point when the player reaches a zone. The zone is stored and UnloadFortrex raised
    /// before the index lookup, so an unregistered zone (index -1) still gets both but no fight.
    /// </summary>
    public void ReachedCombatZone(CombatZone aCombatZone, Vector3 aCombatCenter, Limits aCollisionLimits) 
	{
		if (UnloadFortrex != null)
			UnloadFortrex ();
		mCurrentCombatZone = aCombatZone;

		int tileIndex = MonoSingleton<CombatManager>.Instance.GetCombatZoneIndex(mCurrentCombatZone);
		if (tileIndex == -1)
			return;

		if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowGoRight)
		{
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
		}
		else if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainDashGPI)
		{
			if(mMissionData.MissionOrder == 18 && tileIndex == 1)
			{
				MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
				TutorialPowerChargePopup popupScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen) as TutorialPowerChargePopup;
				if(popupScreen != null)
					popupScreen.Hide();
			}
		}

        // Without an intro cutscene the fight setup starts immediately; otherwise the cutscene's
        // end callback starts it.
        if (!StartZoneDialog(tileIndex))
            StartCoroutine(OnDialogOver(tileIndex));
    }

    /// <summary>
    /// Does nothing without mission data or when the current zone's index falls outside the config
    /// list; boss missions use the variant with an intro.
    /// </summary>
    void PlayCombatZoneMusic()
    {
		if(mMissionData == null)
			return;

		int combatZoneIndex = MonoSingleton<CombatManager>.Instance.GetCombatZoneIndex(mCurrentCombatZone);
		if(combatZoneIndex < 0 || combatZoneIndex > mMissionData.m_CombatZoneConfigList.Count-1)
			return;

        CombatZoneConfig combatZoneConfig = mMissionData.m_CombatZoneConfigList[combatZoneIndex];

        if(mMissionData.BattleType == EBattleType.BOSS)
            MonoSingleton<GameAudioManager>.Instance.PlayMusicWithIntro(combatZoneConfig.m_MusicToPlay);
        else
            MonoSingleton<GameAudioManager>.Instance.PlayMusic(combatZoneConfig.m_MusicToPlay);
    }

    /// <summary>
    /// Arena zones hand the whole fight to ArenaCombatController and stop here, so they neither
    /// decrement mFightLeft nor raise ReachNewBattleZone.
    /// </summary>
    private IEnumerator OnDialogOver(int aTileIndex) 
	{
		PlayCombatZoneMusic();

		if (mCurrentCombatZone.m_IsArenaMission) {
			IsFightOngoing = true;
			MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote (EKnightType.None);

			mCurrentCombatZone.StartCamera ();
			MonoSingleton<ArenaCombatController>.Instance.StartArenaBattle();
			yield break;
		}

		// m_UseBattleCamAnyway runs the battle intro even in zones without a fight.
		if (DoesZoneHaveFight (aTileIndex) || mMissionData.m_CombatZoneConfigList [aTileIndex].m_UseBattleCamAnyway) 
		{
			IsFightOngoing = true;
			// Set here as well, so GetNextFightIndex moves past this zone even when no intro
			// cutscene ran.
			mLastFightTileIndex = aTileIndex;
			
			// The forbidden boss intro is awaited before the camera starts and enemies wake; the
			// normal battle intro plays without waiting.
			if(IsForbiddenBossBattle(aTileIndex))
			{
				yield return StartCoroutine(MonoSingleton<CombatManager>.Instance.ShowForbiddenIntroSequence(true));
			}
			else
			{
				BattleIntro battleIntro = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatIntro].m_Screen) as BattleIntro;
				battleIntro.Play();
				
				MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote (EKnightType.None);
			}

			mCurrentCombatZone.StartCamera ();

			// Initial enemies were placed dormant by SpawnNextInitialSpawn with physics off; they
			// are woken here and the list cleared. With waves as well, SpawnWaves first waits
			// until these enemies are all dead.
			if (combatZoneHaveInitialSpawn (aTileIndex)) 
			{
				for (int i = 0; i < mInitialSpawns.Count; i++) 
				{
					mInitialSpawns [i].EnablePhysics ();
					mInitialSpawns [i].StartCombat ();
				}
				mInitialSpawns.Clear ();

				if (combatZoneHaveWave (aTileIndex))
				{
					StartCoroutine (SpawnWaves (mCurrentCombatZone, GetWaveListForTile (aTileIndex)));
				}
				else
				{
					StartCoroutine(ContinueFightWhenAllEnemiesDead ());
				}
			}
			else
			{
				StartCoroutine (SpawnWaves (mCurrentCombatZone, GetWaveListForTile (aTileIndex)));
			}

			// Only zones with a real fight count down; zones that show the battle camera via
			// m_UseBattleCamAnyway do not.
			if (DoesZoneHaveFight (aTileIndex))
				mFightLeft--;

			CombatHUD screen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD;
			if(screen != null)
				screen.RefreshArenaCounter();
		} 

		if (ReachNewBattleZone != null)
			ReachNewBattleZone (aTileIndex);
	}

    /// <summary>
    /// Waits 1.5 seconds, then until no enemy is left, before the first wave. In infinite-spawn
    /// zones the index is redrawn at random after each wave; with 3 waves Random.Range(0, 3) gives
    /// 0 to 2, so the index never reaches the count and waves keep coming until the coroutine is
    /// stopped.
    /// </summary>
    IEnumerator SpawnWaves(CombatZone aCombatZone, List<EnemyWave> aWaveList)
    {
		yield return new WaitForSeconds(1.5f);
		while (CombatEnemyUtil.GetEnemyCount() > 0)
			yield return null;

		int waveIndex = 0;

		if (aCombatZone.m_InfiniteSpawnEnemy) 
			waveIndex = UnityEngine.Random.Range (0, aWaveList.Count);

        // A null wave list skips the loop and goes straight to the end-of-fight watcher.
        while (aWaveList != null && waveIndex < aWaveList.Count) 
		{
			// First onboarding wave: shows the dialog, fully charges the power and pauses the
			// battle. OnDialogComplete then arranges for the first power cast to resume it.
			if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPower && waveIndex == 0 )
			{
				MonoSingleton<DialogManager>.Instance.ShowDialog(EDialog.DialogMerlokMission1Wave2, OnDialogComplete, null, true, EDialogDirection.Left);

				MonoSingleton<PowerActivationManager>.Instance.ChargePower(int.MaxValue);
				MonoSingleton<CombatManager>.Instance.PauseBattle(true);
			}
			
			// For this onboarding event on wave 4, any active power is allowed to run out before
			// the battle event starts. The loop then holds while spawning is paused.
			if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventJestroIntro && waveIndex == 4 )
			{
				if(MonoSingleton<PowerActivationManager>.Instance.PowerIsCurrentlyActive)
					yield return new WaitForSeconds(MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

				MonoSingleton<CombatManager>.Instance.RunBattleEvent(EMissionEventMap.GetValue(EMissionEvent.JestroIntro));
				MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();

				while (mPauseEnemySpawning)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			// The spawn coroutine is awaited, so the next-wave condition is only checked after the
			// wave's last enemy has spawned.
			if (aWaveList[waveIndex].WaveType == EWaveType.SPAWN_AROUND_PLAYER)
			{
				yield return StartCoroutine (SpawnWaveAroundPlayer (aWaveList [waveIndex], waveIndex));
			}
			else
			{
				yield return StartCoroutine (SpawnWaveOnSpawnPoints (aWaveList[waveIndex], aCombatZone, waveIndex));
			}

            bool canSpawnNextWave = false;
            ENextWaveCondition nextWaveCondition = aWaveList[waveIndex].NextWaveCondition;
            float nextWaveDelay = aWaveList[waveIndex].NextWaveDelay;
            m_CrowdQuantityLeft = aWaveList[waveIndex].RelentlessCrowdQuantity;

            // KILL_ALL_ENEMIES ends when no enemy is left. RELENTLESS_CROWD tries one spawn per
            // frame while the enemy count is at most MAX_ENEMIES_ON_SCREEN and quantity remains,
            // and ends when the quantity is 0 and the field is empty. Example: a quantity of 5
            // needs five successful spawns, then all enemies dead. The pause check comes first, so
            // nothing advances while spawning is paused.
            while (!canSpawnNextWave)
            {
                while(mPauseEnemySpawning)
                {
                    yield return new WaitForEndOfFrame();
                }

                if(nextWaveCondition == ENextWaveCondition.KILL_ALL_ENEMIES && CombatEnemyUtil.GetEnemyCount() <= 0)
                {
                    canSpawnNextWave = true;
                }
                if(nextWaveCondition == ENextWaveCondition.RELENTLESS_CROWD)
                {
                    if (CombatEnemyUtil.GetEnemyCount() <= MAX_ENEMIES_ON_SCREEN && m_CrowdQuantityLeft > 0)
                    {
                        SpawnCrowdAroundKnight((EEnemy)aWaveList[waveIndex].RelentlessCrowdEnemyType);
                    }
                    else if (CombatEnemyUtil.GetEnemyCount() <= 0 && m_CrowdQuantityLeft == 0)
                    {
                        canSpawnNextWave = true;
                    }
                }

                nextWaveDelay -= Time.deltaTime;
                yield return null;
            }

            if (OnWaveCompleted != null)
            {
                OnWaveCompleted(aWaveList[waveIndex].WaveType, waveIndex);
            }

			if (aCombatZone.m_InfiniteSpawnEnemy)
				waveIndex = UnityEngine.Random.Range (0, aWaveList.Count);
			else
				waveIndex++;
        }
        // After the waves, the fight ends through the same watcher that zones without waves use.
        StartCoroutine(ContinueFightWhenAllEnemiesDead());
    }

    /// <summary>
    /// Points the arrow at the first power UI and completes the step. It then subscribes
    /// OnFTUEPowerActivation so the first power cast resumes the battle paused in SpawnWaves.
    /// </summary>
    void OnDialogComplete()
	{
        if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPower)
		{
            MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.PowerUI[0].m_MiddleTransform, MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);

			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();

			MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted += OnFTUEPowerActivation;
		}
	}

	void OnFTUEPowerActivation()
    {
		MonoSingleton<CombatManager>.Instance.ResumeBattle();
	}

	/// <summary>
	/// Ends any active Merlok power first. The last chest is forced to gold when a pending gauntlet
	/// chest reward exists, or on a forbidden mission finished for the first time (e.g.
	/// MissionOrder 7 with highest completed 6). In every other case LootManager supplies the
	/// rarity and advances its index, so a forced gold chest does not consume that index.
	/// </summary>
	private void SpawnChestAndWaitForOpening(bool aIsLastChest)
    {
		if(PowerUtil.IsMerlokPower(MonoSingleton<CombatManager>.Instance.GetControlledKnight ().CurrentPower))
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(MonoSingleton<CombatManager>.Instance.GetControlledKnight ().CurrentPower.PowerID);
		
		ERarity currentRarity;

		bool isOnGauntletMission = mMissionData.BattleType == EBattleType.BOSS_GAUNTLET;
		bool isChestEligibleForGauntlet = isOnGauntletMission
			&& MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasChestReward(mMissionData.m_IndexInZone)
			&& !MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.IsGauntletFinished();
		
		bool isOnForbiddenMission = mMissionData.BattleType == EBattleType.MECH_FORBIDDEN;
		bool isFirstFinish = mMissionData.MissionOrder > MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder;
		bool isChestEligibleForFirstFinishBonus = isOnForbiddenMission && isFirstFinish;

		bool mustBeGold = isChestEligibleForGauntlet || isChestEligibleForFirstFinishBonus;

		if (mustBeGold && aIsLastChest)
		{
			currentRarity = ERarity.GOLD;
		}
		else
		{
			currentRarity = MonoSingleton<LootManager>.Instance.GetNextChestRarityAndIncreaseIndex();
		}

		EFX fx = MonoSingleton<LootManager>.Instance.GetChestFX(mMissionData, currentRarity);

		// With no chest FX nothing is spawned; the matching collected handler runs at once so the
		// fight still advances, and for the last chest that means winning the fight.
		if(fx == EFX.NONE)
        {
            if (aIsLastChest)
                OnLastChestCollected(mLastFightTileIndex);
            else
                OnChestCollected(mLastFightTileIndex);
            return;
        }

        Vector3 spawnPosition = mCurrentCombatZone.ChestSpawnPoint.transform.position;

		if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventFindAxl
			|| MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventFindLance)
		{
			if(!aIsLastChest)
				spawnPosition.x = MonoSingleton<CombatManager>.Instance.GetControlledKnight().Position.x - DYNAMIC_CHEST_SPAWN_DISTANCE;
		}

		GameObject chestGameObject = MonoSingleton<FXManager>.Instance.PlayFX(fx, spawnPosition, new Vector3(90,0,0), 0, "CombatGeneric").gameObject;
		LootChest newChestScript = chestGameObject.GetComponent<LootChest>();
		
		// The tile index tags the chest; FindChest matches on it and the chest callbacks pass it
		// back.
		newChestScript.mTitleIndex = mLastFightTileIndex;
		newChestScript.m_Rarity = currentRarity;
		
		System.Action<int> chestCollectedCallBack;
		// Only the final chest gets the opened handler, and spawning it stops the challenge timer
		// and curse.
		if (aIsLastChest)
        {
			chestCollectedCallBack = OnLastChestCollected;
			newChestScript.OnChestOpened += OnLastChestOpened;
            MonoSingleton<ChallengeManager>.Instance.StopChallengeTimer(true);
            MonoSingleton<ChallengeManager>.Instance.StopChallengeCurse();
        }
		else
			chestCollectedCallBack = OnChestCollected;

		newChestScript.OnChestCollected += chestCollectedCallBack;
		newChestScript.m_CanSpawnIce = mCurrentCombatZone.ChestSpawnPoint.m_CanSpawnIce;
		mChestList.Add(newChestScript);

		if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnChest)
			MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrow(chestGameObject.transform, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 120f);

		if (OnChestSpawn != null)
			OnChestSpawn();
		
		PlayChestSpawnSound(currentRarity);
	}

	/// <summary>
	/// Any rarity other than silver or gold falls back to the bronze sound.
	/// </summary>
	private void PlayChestSpawnSound(ERarity aRarity)
	{
		switch (aRarity) 
		{
			case ERarity.BRONZE:
				MonoSingleton<AudioManager>.Instance.PlaySound("Chest_Bronze_Spawning_SFX", transform);
				break;
			case ERarity.SILVER:
				MonoSingleton<AudioManager>.Instance.PlaySound("Chest_Silver_Spawning_SFX", transform);
				break;
			case ERarity.GOLD:
				MonoSingleton<AudioManager>.Instance.PlaySound("Chest_Gold_Spawning_SFX", transform);
				break;
			default:
				MonoSingleton<AudioManager>.Instance.PlaySound("Chest_Bronze_Spawning_SFX", transform);
				break;
		}
	}

	public CombatZone GetCurrentCombatZone ()
	{
		return mCurrentCombatZone;
	}

	public void ClearCurrentCombatZone ()
	{
		mCurrentCombatZone = null;
	}
	
	/// <summary>
	/// Clamps the count to the EnemyInfo size and spawns from that count downward. Example:
	/// QuantityToSpawn 3 with 5 entries spawns entries 2, 1, 0, and entries 3 and 4 never spawn.
	/// NONE entries use up a slot without any delay.
	/// </summary>
	IEnumerator SpawnWaveOnSpawnPoints(EnemyWave aWave, CombatZone aCombatZone, int aWaveIndex)
	{
        int amountToSpawn = aWave.QuantityToSpawn;
        amountToSpawn = amountToSpawn > aWave.EnemyInfo.Count ? aWave.EnemyInfo.Count : amountToSpawn;
		if (OnWaveSpawnBegin != null)
			OnWaveSpawnBegin (EWaveType.USE_SPAWN_POINTS, aWaveIndex);

		while (amountToSpawn > 0)
		{
			EnemySpawnData enemyToSpawn = aWave.EnemyInfo[amountToSpawn - 1];

			if (enemyToSpawn.Enemy == EEnemy.NONE)
			{
				amountToSpawn--;
			}
			else
			{
				SpawnEnemy (enemyToSpawn, aCombatZone);
				amountToSpawn--;
				
				if (aWave.DelayBetweenSpawn > 0)
				{
					yield return new WaitForSeconds (aWave.DelayBetweenSpawn);
				}
			}
		}

		if (OnWaveSpawnEnd != null)
			OnWaveSpawnEnd (EWaveType.USE_SPAWN_POINTS, aWaveIndex);
	}
    
    /// <summary>
    /// Probes each candidate point with a radius-2 overlap sphere and takes the first empty one.
    /// After a blocked probe the next candidate is depth+1 (wrapping to 0), not the failed index
    /// plus one, and an out-of-range index counts as blocked. Example with 3 points and preferred
    /// 2: probes 2, 1, 2, then falls back to point 0. At least one spawn point is required.
    /// </summary>
    void SpawnEnemy(EnemySpawnData aEnemySpawnData, CombatZone aCombatZone)
    {
		//if failed to spawn switch spawn points
        int spawnToUse = aEnemySpawnData.SpawnPointToUse;
        int depth = 0;
        int maxDepth = aCombatZone.m_SpawnPoints.Count;
        SpawnPoint spawn = null;
        while(depth < maxDepth)
        {
            Collider[] colliders=null;
            if(spawnToUse < aCombatZone.m_SpawnPoints.Count)
            {
                SpawnPoint tmpSpawn = aCombatZone.m_SpawnPoints[spawnToUse];
                colliders = Physics.OverlapSphere(tmpSpawn.transform.position, 2f, 98304);
            }

            if (colliders == null || colliders.Length > 0)
            {
                spawnToUse = depth + 1 >= aCombatZone.m_SpawnPoints.Count ? 0 : depth+1;
                depth++;
            }
            else
            {
                spawn = aCombatZone.m_SpawnPoints[spawnToUse];
                break;
            }
        }

		if(spawn == null)
		{
			spawn = aCombatZone.m_SpawnPoints[0];
		}

        spawn.SpawnEnemy(aEnemySpawnData);
	}

	/// <summary>
	/// Places enemies on a ring around the knight's starting position, stepping 2π/count per spawn,
	/// with x from the sine and z from the cosine. Example: 4 enemies at radius 3 land at z+3, x+3,
	/// z-3, x-3. The angle advances only after a real spawn, and blocked or NONE entries are
	/// dropped, not retried. The radius clamp writes into the wave data itself.
	/// </summary>
	IEnumerator SpawnWaveAroundPlayer(EnemyWave aWave, int aWaveIndex)
	{
		Vector3 knightPosition = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
		int amountToSpawn = aWave.EnemyToSpawnAroundPlayer.Count;
		int indexToSpawn = 0;
		float anglePerSpawn = Mathf.PI * 2f / amountToSpawn;
		float spawnAngle = 0f;

		if (OnWaveSpawnBegin != null)
			OnWaveSpawnBegin (EWaveType.SPAWN_AROUND_PLAYER, aWaveIndex);

		while (amountToSpawn > 0)
		{
			if(aWave.SpawnRadius < 3)/// This is to prevent the enemies to spawn too close to the knight. We cannot have the enemies behind the knight, otherwise there will be an odd knockback direction
				aWave.SpawnRadius = 3;

			Vector3 spawnPos = Vector3.zero;
			spawnPos.x = knightPosition.x + (aWave.SpawnRadius * Mathf.Sin (spawnAngle));
			spawnPos.z = knightPosition.z + (aWave.SpawnRadius * Mathf.Cos (spawnAngle));
			spawnPos.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint ().y + 0.1f;

			EEnemy enemyToSpawn = aWave.EnemyToSpawnAroundPlayer [indexToSpawn];

			if (enemyToSpawn == EEnemy.NONE) 
			{
				indexToSpawn++;
				amountToSpawn--;
				continue;
			}

			if (Physics.OverlapSphere (spawnPos, 1f, (int)LayerMaskConstants.ENEMY).Length > 0) 
			{ // We don't want to spawn into an obstacle..
				indexToSpawn++;
				amountToSpawn--;
				continue;
			}

			EnemyController enemy = CreateEnemy (enemyToSpawn, spawnPos, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform, EPowerColor.NONE, false, true, true);

			enemy.IsElite = false;

			indexToSpawn++;
			amountToSpawn--;

			spawnAngle += anglePerSpawn;	
		
			if (aWave.DelayBetweenSpawn > 0)
			{
				yield return new WaitForSeconds (aWave.DelayBetweenSpawn);
			}
		}

		if (OnWaveSpawnEnd != null)
			OnWaveSpawnEnd (EWaveType.USE_SPAWN_POINTS, aWaveIndex);
	}

    /// <summary>
    /// Picks a random angle and a random radius from 4 to 12 around the knight. If an enemy is
    /// already within 1 unit of that point, it returns without decrementing, so SpawnWaves simply
    /// tries again next frame. Spawned enemies are marked as relentless-crowd enemies.
    /// </summary>
    public void SpawnCrowdAroundKnight(EEnemy aEnemyToSpawn)
    {
        Vector3 knightPosition = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
        Vector3 spawnPos = Vector3.zero;
        float spawnAngle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);

        float spawnRadius = UnityEngine.Random.Range(4f, 12f);
        spawnPos.x = knightPosition.x + (spawnRadius * Mathf.Sin(spawnAngle));
        spawnPos.z = knightPosition.z + (spawnRadius * Mathf.Cos(spawnAngle));
        spawnPos.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;

        if (Physics.OverlapSphere(spawnPos, 1f, (int)LayerMaskConstants.ENEMY).Length > 0)
            return;

        m_CrowdQuantityLeft--;
        EnemyController enemy = CreateEnemy(aEnemyToSpawn, spawnPos, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform, EPowerColor.NONE, false, true, true);
        enemy.IsElite = false;
        enemy.IsFromRelentlessCrowd = true;
    }

    /// <summary>
    /// Fails if any collider on any layer overlaps a radius-1 sphere centred 1.1 above the point,
    /// or if no ground lies within 10 units below it.
    /// </summary>
    bool ValidateSpawnPos(Vector3 aPos)
    {
        float radius = 1f;
        Vector3 origin = aPos;
        origin.y += radius + 0.1f;

        if (Physics.OverlapSphere(origin, radius).Length > 0)
        {
            return false;
        }

        //Don't spawn in flying area
        if (!Physics.Raycast(origin, -Vector3.up, 10f, (int)LayerMaskConstants.GROUND))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Waits until no enemies are left and the mech is not down, then clears IsFightOngoing. The
    /// ExplainChargeAttack step defers FightTileDone until CombatManager raises OnBattleEventDone;
    /// every other branch calls it directly, after any step-specific onboarding work.
    /// </summary>
    IEnumerator ContinueFightWhenAllEnemiesDead()
    {
        while (CombatEnemyUtil.GetEnemyCount() > 0)
        {
            yield return null;
        }

        while(MonoSingleton<CombatManager>.Instance.IsMechDown())
        {
            yield return null;
        }

        IsFightOngoing = false;

		if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainChargeAttack)
		{
			MonoSingleton<CombatManager>.Instance.OnBattleEventDone += OnBattleEventDone;

			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();

			TutorialPowerChargePopup popupScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen) as TutorialPowerChargePopup;
			if(popupScreen != null)
				popupScreen.Hide();
		}
		else if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventFindAaron)
		{
			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
			FightTileDone();
		}
		else if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventFindAxl)
		{
			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
			FightTileDone();
		}
		else if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_2)
		{
			TutorialPowerChargePopup popupScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen) as TutorialPowerChargePopup;
			if(popupScreen != null)
				popupScreen.Hide();
			FightTileDone();
		}
		else
		{
			FightTileDone ();
		}
    }

	void OnBattleEventDone()
	{
		// Unsubscribed first so later battle events do not end another fight.
		MonoSingleton<CombatManager>.Instance.OnBattleEventDone -= OnBattleEventDone;

		FightTileDone();
	}

	/// <summary>
	/// Returns the first chest carrying this tile index, or null when none does.
	/// </summary>
	LootChest FindChest (int aIndex) 
	{
		for (int j = 0; j < mChestList.Count; j++) 
		{
			if (mChestList[j].mTitleIndex == aIndex) 
				return mChestList[j];
		}
		return null;
	}

	/// <summary>
	/// Handles onboarding arrows, then unhooks the chest, removes it and raises OnChestOpened. When
	/// no chest matches, Remove(null) just returns false and the event still fires.
	/// </summary>
	void OnChestCollected (int aIndex) 
	{
		if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnChest)
		{
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
		}
		else if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowGoRight)
		{
			if(MonoSingleton<CombatManager>.IsInstantiated && MonoSingleton<CombatManager>.Instance.CombatHUD != null && MonoSingleton<CombatManager>.Instance.CombatHUD.m_ArrowGoRightTarget != null)
				MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrow(MonoSingleton<CombatManager>.Instance.CombatHUD.m_ArrowGoRightTarget.transform, MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Right);
		}

		LootChest chest = FindChest (aIndex);
		if(chest)
			chest.OnChestCollected -= OnChestCollected;
		mChestList.Remove (chest);
		if (OnChestOpened != null)
			OnChestOpened (aIndex);
	}

	/// <summary>
	/// Hooked only on the final chest: it stops knight switching and checks whether the challenge
	/// was completed.
	/// </summary>
	void OnLastChestOpened (int aIndex) 
	{
		LootChest chest = FindChest (aIndex);
		chest.OnChestOpened -= OnLastChestOpened;

		MonoSingleton<CombatManager>.Instance.CombatHUD.SetKnightsSwitchable(false, true);
        MonoSingleton<ChallengeManager>.Instance.CheckIfChallengeCompleted(false);
    }

	/// <summary>
	/// Starts the fight-won flow with LootManager's delay and vacuums loot before running the
	/// shared collected logic, which removes the chest and raises OnChestOpened.
	/// </summary>
	void OnLastChestCollected (int aIndex) 
	{
		LootChest chest = FindChest (aIndex);
		if(chest)
			chest.OnChestCollected -= OnLastChestCollected;
		MonoSingleton<CombatManager>.Instance.OnFightWon (MonoSingleton<LootManager>.Instance.m_DelayFightWon);
		MonoSingleton<LootManager>.Instance.VacuumLootableObject(); // To get XP and regen after moving (to eliminate the delay). The move is 3s more.
		OnChestCollected (aIndex);
	}

	void SetKnightInvincible (bool a_IsInvincible) 
	{
		// i caches the knight count and j walks the list.
		for (int i = MonoSingleton<CombatManager>.Instance.GetKnightList ().Count, j = 0; j < i; j++) 
		{
			MonoSingleton<CombatManager>.Instance.GetKnightList () [j].IsInvincible = a_IsInvincible;
		}
	}
	
	/// <summary>
	/// After the last fight the knights become invincible, IsLastEnemyKilled is set and the final
	/// chest spawns. Otherwise the between-battle music plays, a normal chest spawns and the next
	/// zone's initial enemies are placed. The zone is cleared only afterwards because chest
	/// spawning reads its chest spawn point.
	/// </summary>
	void FightTileDone() 
	{
		if (OnFightDone != null)
			OnFightDone ();

		if (AreAllFightDone ()) 
		{
			SetKnightInvincible (true);
			IsLastEnemyKilled = true;  
			SpawnChestAndWaitForOpening (true);
		}
		else
		{
			CombatZoneConfig combatZoneConfig = mMissionData.m_CombatZoneConfigList[mLastFightTileIndex];
			MonoSingleton<GameAudioManager>.Instance.PlayMusic(combatZoneConfig.m_MusicToPlayBetweenBattle);

			SpawnChestAndWaitForOpening(false);
			SpawnNextInitialSpawn();
		}

		mCurrentCombatZone.StopCamera ();
		mCurrentCombatZone = null;
	}

	public bool AreAllFightDone()
	{
		// Also true before SetMissionData or when the mission has no fights, since the count is
		// then 0.
		return mFightLeft <= 0;
	}

	/// <summary>
	/// For the next fight zone, each non-NONE entry goes to the initial spawn point with the same
	/// index, and entries past the last point are skipped. Example: 4 enemies with 3 points place
	/// only the first 3. Y is clamped to at least 0. Enemies stay dormant, with physics off and no
	/// combat, in mInitialSpawns until OnDialogOver wakes them.
	/// </summary>
	public void SpawnNextInitialSpawn() 
	{
		if(DoesNextFightHaveInitialSpawn())
		{
			int indexOfFight = GetNextFightIndex();
			List<EEnemy> toSpawnList = GetInitialSpawnForTile(indexOfFight);
			CombatZone combatZone = MonoSingleton<CombatManager>.Instance.GetCombatZoneAtIndex (indexOfFight);
			if (combatZone == null)
				return;
			for (int i = 0; i < toSpawnList.Count; i++) 
			{
				
				if (toSpawnList [i] == EEnemy.NONE)
					continue;
				if (i >= combatZone.m_InitialSpawnPoints.Count)
					continue;

				Transform spawnTransform = combatZone.m_InitialSpawnPoints[i];
				Vector3 position = spawnTransform.transform.position;
				position.y = Mathf.Max (0, position.y);

				EnemyController enemy = CreateEnemy (toSpawnList [i], position, null, EPowerColor.NONE, false);
				enemy.IsElite = false;
				enemy.DisablePhysics (true, true);
				mInitialSpawns.Add (enemy);
			}
		}
	}

	/// <summary>
	/// Routes a boss's phase events to CombatManager and undoes this when the character returns to
	/// the pool.
	/// </summary>
	private void RegisterBossPhase (CharacterController aCharacterController)
	{
		aCharacterController.OnAddedToPool += UnRegisterBossPhase;

		if(aCharacterController is BossController)
		{
			(aCharacterController as BossController).OnInitPhase += MonoSingleton<CombatManager>.Instance.InitCurrentBossPhase;
			(aCharacterController as BossController).OnSwitchPhase += MonoSingleton<CombatManager>.Instance.SwitchBossPhase;
		}
	}

	private void UnRegisterBossPhase(CharacterController aCharacterController)
	{
		aCharacterController.OnAddedToPool -= UnRegisterBossPhase;

		if(aCharacterController is BossController)
		{
			(aCharacterController as BossController).OnInitPhase -= MonoSingleton<CombatManager>.Instance.InitCurrentBossPhase;
			(aCharacterController as BossController).OnSwitchPhase -= MonoSingleton<CombatManager>.Instance.SwitchBossPhase;
		}
	}

    /// <summary>
    /// Returns null when the pool yields nothing, and aIsOptional is passed to that pool request.
    /// An object without an EnemyController gets the data's script class added, with boss phase
    /// hooks and OnExitPool. It then faces aLookAt or +x, is flagged as power-created when a colour
    /// is given, and starts combat only when ready and not slow-spawned.
    /// </summary>
    public EnemyController CreateEnemy(EEnemy aEnemy, Vector3 aSpawnPos, Transform aLookAt = null, EPowerColor aPowerColorAffiliation = EPowerColor.NONE, bool aIsReadyToFight = true, bool aSlowSpawn = false, bool aSpawnClosestPosInArena = false, bool aIsOptional = false)
    {
        EnemyData enemyData = (EEnemyMap.GetValue(aEnemy).target as EnemyData);
        RData visualRef = enemyData.VisualReference;
        GameObject toSpawn = MonoSingleton<FXManager>.Instance.GetFromPool(visualRef, "CombatSpecific", aIsOptional);
		if (toSpawn == null)
			return null;

		EnemyController enemyController = toSpawn.GetComponent<EnemyController>();
		if (enemyController == null)
        {
			enemyController = toSpawn.AddComponent(((EEnemyMap.GetValue(aEnemy).target as CharacterData).CharacterScriptClass)) as EnemyController;
            if (enemyData.m_IsBoss)
            {
                RegisterBossPhase(enemyController);
            }
			enemyController.OnExitPool ();
        }
        toSpawn.transform.position = aSpawnPos;
		if (aSpawnClosestPosInArena)
			toSpawn.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(toSpawn.GetComponent<Collider>(), aSpawnPos, 0f);
		if (aLookAt != null)
			enemyController.VisualTransform.LookAt (aLookAt);
		else
			enemyController.VisualTransform.rotation = Quaternion.LookRotation(Vector3.right);

		enemyController.m_isCreatedByPower = (aPowerColorAffiliation != EPowerColor.NONE);
		enemyController.m_PowerColorAffiliation = aPowerColorAffiliation;
		enemyController.SetupEnemy (aEnemy, aSlowSpawn);

        if (!aSlowSpawn && aIsReadyToFight)
        {
            enemyController.StartCombat();
        }

		return enemyController;
    }

    /// <summary>
    /// Read by SpawnWaves' waiting loops.
    /// </summary>
    public void PauseEnemySpawning()
    {
        mPauseEnemySpawning = true;
    }

    public void ResumeEnemySpawning()
    {
        mPauseEnemySpawning = false;
    }

    /// <summary>
    /// True only on MECH_FORBIDDEN missions whose zone starts with the miniboss, either as the
    /// first initial enemy or as EnemyInfo[0] of the first wave. SpawnWaveOnSpawnPoints spawns
    /// entries from the end, so EnemyInfo[0] comes out last.
    /// </summary>
    private bool IsForbiddenBossBattle(int aTileIndex)
    {
        bool isForbiddenBattle = mMissionData.BattleType == EBattleType.MECH_FORBIDDEN;

        if (isForbiddenBattle)
        {
            CombatZoneConfig combatZoneConfig = mMissionData.m_CombatZoneConfigList[aTileIndex];

            bool isStartedFromInitialSpawn = combatZoneConfig.m_InitialEnemyList.Count > 0 && combatZoneConfig.m_InitialEnemyList[0] == mMissionData.MinibossEnemyType;

            bool isStartedFromFirstWave = combatZoneConfig.m_EnemyWaveList.Count > 0 && combatZoneConfig.m_EnemyWaveList[0] != null && combatZoneConfig.m_EnemyWaveList[0].EnemyInfo.Count > 0 && combatZoneConfig.m_EnemyWaveList[0].EnemyInfo[0].Enemy == mMissionData.MinibossEnemyType;

            return isStartedFromInitialSpawn || isStartedFromFirstWave;
        }

        return false;
    }

	public int TotalFightCount 
	{ 
		get { return mTotalFight; } 
	}

	/// <summary>
	/// Counts fights started rather than finished, since mFightLeft drops when a fight begins.
	/// Example: total 3, after entering the second fight this gives 2.
	/// </summary>
	public int FightDoneCount 
	{ 
		get { return mTotalFight - mFightLeft; } 
	}

	/// <summary>
	/// Set only by FightTileDone after the final fight, and reset by PrepareForScene.
	/// </summary>
	public bool IsLastEnemyKilled
	{
		get;
		private set;
	}

    /// <summary>
    /// Set when a zone's fight or arena starts, and cleared by ContinueFightWhenAllEnemiesDead.
    /// </summary>
    public bool IsFightOngoing
    {
        get;
        set;
    }

    public int MaxEnemiesOnScreen
    {
        get{return MAX_ENEMIES_ON_SCREEN;}
    }

	/// <summary>
	/// Dormant initial enemies waiting between SpawnNextInitialSpawn and OnDialogOver.
	/// </summary>
	private List<EnemyController> mInitialSpawns = new List<EnemyController> ();
	/// <summary>
	/// Chests spawned but not yet collected.
	/// </summary>
	private List<LootChest> mChestList = new List<LootChest> ();
	/// <summary>
	/// Last zone whose fight or cutscene began; GetNextFightIndex scans after it, and new chests
	/// are tagged with it.
	/// </summary>
	private int mLastFightTileIndex = -1;
}
