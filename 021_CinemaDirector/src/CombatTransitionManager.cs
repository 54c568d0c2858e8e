/*
 * Moves the game into and out of a combat level. PrepareCombat picks a route from the mission and
 * the onboarding step: the mech scan scene, the power selector scene, or straight to BeginCombat.
 * BeginCombat shows a loading transition. When that screen has animated in, the mission scene
 * loads, and once a level other than the empty scene reports loaded, the loader runs and the
 * in-combat flag is set. EndCombat, RestartCombat and EndCombatWithoutTransition free the fight
 * through UnloadFight, which disposes the RData passed to AddRDataToUnload and the sound banks
 * loaded through LoadSoundBank. The event handlers remove themselves on their first matching call.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;

public class CombatTransitionManager : MonoSingleton<CombatTransitionManager> {

	#region fields & properties

	/// <summary>
	/// Invoked first in UnloadFight, before any power bundle, pool or RData is released.
	/// </summary>
	public Action OnUnloadFight;

	public RData CombatSFXSoundBank;
	public RData ArenaCombatSFXSoundbank;

	private MissionData mCurrentCombat;
	/// <summary>
	/// Filled by AddRDataToUnload, then disposed and cleared by UnloadFight.
	/// </summary>
	private List<RData> mLoadedRData = new List<RData>();
	/// <summary>
	/// Banks loaded by LoadSoundBank; UnloadFight unloads and disposes all of them, and
	/// UnloadSoundBank removes one.
	/// </summary>
	private List<RData> mSoundBankLoaded = new List<RData>();
	private CombatLoader mLoader = new CombatLoader();

	private bool m_IsInCombatLevel = false;

	/// <summary>
	/// Set by BeginScan or the NextScanType setter; IsNextCombatForbidden only holds while this is
	/// MechMissionIntro.
	/// </summary>
	private EScanType m_NextScanType = EScanType.ScanOnlyCombo;

	public bool IsInCombatLevel {
		get { return m_IsInCombatLevel; }
	}
	#endregion

	protected override void Init() { }
	#region Loaded Data
	public void AddRDataToUnload(RData aRData) {
		mLoadedRData.Add(aRData);
	}
	#endregion

	#region Combat transition

	/// <summary>
	/// A mech mission at the ExplainDash onboarding step gets a fixed party and three fixed powers,
	/// then starts at once. Other mech missions go to the scan scene. A non-mech mission after
	/// onboarding with no knight-specific battle goes to the power selector. Any other mission
	/// auto-selects a knight, then picks powers by the rules below. aRestart is not read.
	/// </summary>
	public void PrepareCombat(MissionData aCombatData, bool aRestart = false) {
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_GoldenClayMechEnabled = false;
		AnalyticsManager.ProgressionAnalytics.m_NbOfTimesPlayerChangePower = 0;
		// Stored first because every branch below reads mCurrentCombat.
		CurrentMissionData = aCombatData;
		if (MechUtil.IsMechMission(mCurrentCombat) || MechUtil.IsArenaMechMission(mCurrentCombat)) {
			if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainDash){

				MonoSingleton<ProgressionManager>.Instance.ClearParty();
				MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.ClayMech);
				MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Clay);

				//prepare Power for clay
				MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1 = EPower.STRONGHOLD_OF_RESOLUTION;
				MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2 = EPower.RUSHING_STRIKE;
				MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3 = EPower.LONG_GONG;
				// init ComboPower
				List<GenericPowerData> lComboPowerList = new List<GenericPowerData>();
				lComboPowerList.Add(EPowerMap.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION));
				lComboPowerList.Add(EPowerMap.GetPowerData(EPower.RUSHING_STRIKE));
				lComboPowerList.Add(EPowerMap.GetPowerData(EPower.LONG_GONG));
				ProgressionManager.PowerProgressionManager.ScanPower(EPower.STRONGHOLD_OF_RESOLUTION, 0);
				ProgressionManager.PowerProgressionManager.ScanPower(EPower.RUSHING_STRIKE,0);
				ProgressionManager.PowerProgressionManager.ScanPower(EPower.LONG_GONG, 0);


				// The save and InitComboPower below run after the party and the three scan powers
				// are set.
				PowerSelectorManager.PowerUnlocked = EPower.LONG_GONG;
				MonoSingleton<SaveManager>.Instance.SaveGameData(null);	
				MonoSingleton<ComboPowerManager>.Instance.InitComboPower(lComboPowerList);
				MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(mCurrentCombat);

			} else {
				BeginScan(true);
			}
		} else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep >= EOnboardingStep.OnboadingFinished && mCurrentCombat.m_KnightSpecificBattle==EKnightType.None) {
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true);
		} else {
			MonoSingleton<CombatManager>.Instance.AutoSelectKnight(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData, false);
			if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaRealScan) {
				// Player choice needs at least 4 unlocked powers with at least 2 non-Merlok ones.
				// For example, 5 unlocked with 1 non-Merlok falls through to auto-selection.
				if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount >= 4 && ProgressionManager.PowerProgressionManager.UnlockedNonMerlokPowerCount >= 2) {
					MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true);
				} else {
					MonoSingleton<CombatManager>.Instance.AutoSelectPower();
					OnCombatReady();
				}
			} else {
				// Before the DialogAvaRealScan step, the loadout is only STRONGHOLD_OF_RESOLUTION
				// in slot 0, with slots 1 and 2 set to NONE.
				MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, EPower.STRONGHOLD_OF_RESOLUTION);
				MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(1, EPower.NONE);
				MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(2, EPower.NONE);
				OnCombatReady();
			}
		}
	}

	/// <summary>
	/// Starts the mission already stored by PrepareCombat or CurrentMissionData.
	/// </summary>
	public void OnCombatReady() {
		BeginCombat(mCurrentCombat);
	}
	/// <summary>
	/// Subscribes before showing the transition so the loading screen's animation-in event reaches
	/// OnLoadingScreenInDone.
	/// </summary>
	public void BeginCombat(MissionData aCombatData) {
		CurrentMissionData = aCombatData;
		ScreenManager.OnScreenAnimationInDone += OnLoadingScreenInDone;
		MonoSingleton<LoadingTransitionManager>.Instance.ShowTransitionWithLoadingTips();
	}

	/// <summary>
	/// Only the mech intro path forces MechMissionIntro; otherwise the scan type last saved in
	/// ProgressionManager is reused.
	/// </summary>
	public void BeginScan(bool aIsMechMissionIntro = false) {
		if (aIsMechMissionIntro) {
			m_NextScanType = EScanType.MechMissionIntro;
		} else {
			m_NextScanType = MonoSingleton<ProgressionManager>.Instance.LastScanType;
		}
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.TryPowerMech, true);
	}

	/// <summary>
	/// Other screens finishing their animation are ignored and the handler stays subscribed.
	/// OnLevelChanged is hooked before ChangeLevel so the arena load is not missed. The navigation
	/// stack is kept only when the mission scene is TryPower.
	/// </summary>
	void OnLoadingScreenInDone(RData aRData, UIScreen aUIScreen) {
		if (aUIScreen is LoadingTransitionScreen) {
			ScreenManager.OnScreenAnimationInDone -= OnLoadingScreenInDone;
			ScreenManager.OnLevelChanged += OnBattleArenaLoaded;
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(mCurrentCombat.m_Scene, false);
			if (mCurrentCombat.m_Scene != EScene.TryPower) {
				MonoSingleton<UnityScreenManagerGame>.Instance.ClearNavigationStack();
			}
		}
	}
		
	/// <summary>
	/// A change to EmptyScene leaves this handler subscribed, so loading waits for the next level
	/// reported.
	/// </summary>
	private void OnBattleArenaLoaded(string aLevelName) {
		if (aLevelName != EScene.EmptyScene.ToString()) {
			ScreenManager.OnLevelChanged -= OnBattleArenaLoaded;
            mLoader.Load(this, mCurrentCombat);
            m_IsInCombatLevel = true;
        }
    }

	/// <summary>
	/// Unloads synchronously, then replays the same mission data through the loading transition.
	/// </summary>
	public void RestartCombat() {
		UnloadFight();
		BeginCombat(mCurrentCombat);
	}
		
	/// <summary>
	/// With a transition, UnloadFight waits until the transition screen is displayed; without one,
	/// it runs before the level change. Music is switched by OnInDoneNoUnloadFight when the next
	/// screen animates in. Analytics reads CurrentMissionData.name, so a mission must still be set.
	/// </summary>
	public void EndCombat(EScene aLevelToLoad = EScene.WorldMap, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null) {
		ScreenManager.OnScreenAnimationInDone += OnInDoneNoUnloadFight;

        if (aUseTransition) {
            MonoSingleton<UnityScreenManagerGame>.Instance.OnTransitionScreenDisplayed += OnTransitionScreenDisplayed;
        } else {
            UnloadFight();
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(aLevelToLoad, aUseTransition, aOpenedScreenInfo, false);
        m_IsInCombatLevel = false;
        
		//analytics
        AnalyticsManager.ProgressionAnalytics.MissionPlayed(CurrentMissionData.name, MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId, true);
	}

	void OnTransitionScreenDisplayed() {
		MonoSingleton<UnityScreenManagerGame>.Instance.OnTransitionScreenDisplayed -= OnTransitionScreenDisplayed;
		UnloadFight();
	}

	/// <summary>
	/// Does not change level itself; music switch and UnloadFight both wait for OnInDone on the
	/// next screen animation-in.
	/// </summary>
	public void EndCombatWithoutTransition() {
		ScreenManager.OnScreenAnimationInDone += OnInDone;
		m_IsInCombatLevel = false;
	}

	/// <summary>
	/// Banks load one after another, each coroutine finishing before the next starts.
	/// </summary>
	public IEnumerator LoadSoundBank(List<RData> aSoundBankListToLoad, string aCategory) {
		foreach (RData soundBankRData in aSoundBankListToLoad) {
			yield return StartCoroutine(LoadSoundBank(soundBankRData, aCategory));
		}
	}

	/// <summary>
	/// Null or empty RData and banks AudioManager already has are skipped, so such banks are not
	/// tracked and UnloadFight leaves them loaded. A bank is tracked once its RData has loaded,
	/// before AudioManager finishes loading it.
	/// </summary>
	public IEnumerator LoadSoundBank(RData aSoundBankToLoad, string aCategory) {
		if (RData.IsNullOrEmpty(aSoundBankToLoad)) {
			yield break;
		}
		if (!AudioManager.Instance.IsSoundBankLoaded(aSoundBankToLoad)) {
			yield return aSoundBankToLoad.Load();
			mSoundBankLoaded.Add(aSoundBankToLoad);
			yield return AudioManager.Instance.LoadSoundBank(new SoundBankInfo(aSoundBankToLoad, aCategory));
		}		
	}

	public void UnloadSoundBank(List<RData> aSoundBankListToUnLoad) {
		for (int i = 0; i < aSoundBankListToUnLoad.Count; i++) {
			UnloadSoundBank(aSoundBankListToUnLoad[i]);
		}
	}

	/// <summary>
	/// Removing it from the tracking list keeps UnloadFight from unloading and disposing it a
	/// second time.
	/// </summary>
	public void UnloadSoundBank(RData aSoundBankToUnload) {
		mSoundBankLoaded.Remove(aSoundBankToUnload);
		AudioManager.Instance.UnloadSoundBank(aSoundBankToUnload);
		aSoundBankToUnload.Dispose();
	}

	/// <summary>
	/// Releases fight resources in a set order: listeners, power bundles, UI and counters, enemies,
	/// registered RData, combat manager, FX pools, combo powers, tracked sound banks, then
	/// forbidden data.
	/// </summary>
	private void UnloadFight() {
		if (OnUnloadFight != null) {
			OnUnloadFight();
		}
		var lUsedPowers = mLoader.PowerToBeLoaded;
		// Slots holding NONE have no power data and are skipped.
		for (int i = lUsedPowers.Count-1; i >= 0; i--) {
			if (lUsedPowers[i] == EPower.NONE) {
				continue;
			}
			GenericPowerData lPowerData = PowerUtil.GetPowerData(lUsedPowers[i]);
			PowerUtil.ClosePowerBundles(lPowerData);
		}

		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameplayClickablePanel);
		MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = EPower.NONE;
		MonoSingleton<ProgressionManager>.Instance.OpenChestCount = 0;

		MonoSingleton<EnemySpawnManager>.Instance.UnloadFight();

		for (int i = 0; i < mLoadedRData.Count; i++) {
			mLoadedRData[i].Dispose();
		}
		mLoadedRData.Clear();

		MonoSingleton<CombatManager>.Instance.UnloadFight();
		MonoSingleton<FXManager>.Instance.RemoveAllPowerPools();
		MonoSingleton<FXManager>.Instance.RemoveAllCombatSpecificPools();
		MonoSingleton<FXManager>.Instance.RemoveAllGenericCombatPools();

		// Combo power sound banks are unloaded only for mech missions.
		if (MonoSingleton<CombatManager>.Instance.IsCurrentMissionMech()) {
			MonoSingleton<ComboPowerManager>.Instance.UnloadComboPowersSoundBanks();
		}

        // ComboPowerManager and ForbiddenGPIManager are only touched if an instance already
        // exists.
        if (MonoSingleton<ComboPowerManager>.IsInstantiated) {
            MonoSingleton<ComboPowerManager>.Instance.ClearComboPowerElementModifier();
            MonoSingleton<ComboPowerManager>.Instance.UnloadUI();
        }

		for (int i = 0; i < mSoundBankLoaded.Count; i++) {

			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(mSoundBankLoaded[i]);
			mSoundBankLoaded[i].Dispose();
		}

		mSoundBankLoaded.Clear();

		if (MonoSingleton<ForbiddenGPIManager>.IsInstantiated) {
			ForbiddenGPIManager.Instance.UnloadForbiddenData();
		}
	}

	/// <summary>
	/// Runs on the first screen of any kind to finish animating in: stops a running boss intro
	/// sound, plays world map music, then unloads the fight.
	/// </summary>
	private void OnInDone(RData aData, UIScreen aScreen) {
		ScreenManager.OnScreenAnimationInDone -= OnInDone;
		if (MonoSingleton<GameAudioManager>.Instance.isBossIntroSoundCoroutine()) {
			MonoSingleton<GameAudioManager>.Instance.EndBossIntroCoroutine();
		}
		MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap, 1f);


        UnloadFight();
	}
	/// <summary>
	/// Same audio handling as OnInDone, but leaves unloading to EndCombat's own path.
	/// </summary>
	private void OnInDoneNoUnloadFight(RData aData, UIScreen aScreen) {
		ScreenManager.OnScreenAnimationInDone -= OnInDoneNoUnloadFight;
		if (MonoSingleton<GameAudioManager>.Instance.isBossIntroSoundCoroutine()) {
			MonoSingleton<GameAudioManager>.Instance.EndBossIntroCoroutine();
		}
		MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap, 1f);
	}
	#endregion

	#region Getters & Setters
	public MissionData CurrentMissionData {
		get { return mCurrentCombat; }
		set { mCurrentCombat = value; }
	}

	public bool IsNextCombatMech {
		// False when no mission is set, otherwise true for both regular and arena mech missions.
		get { return mCurrentCombat != null  && (MechUtil.IsMechMission(mCurrentCombat) || MechUtil.IsArenaMechMission(mCurrentCombat)); }
	}

	public bool IsNextCombatForbidden {
		// True only for a MECH_FORBIDDEN mission reached through the mech intro scan type.
		get { return mCurrentCombat != null && m_NextScanType == EScanType.MechMissionIntro && mCurrentCombat.BattleType == EBattleType.MECH_FORBIDDEN; }
	}

	public bool IsCombatForbidden {
		get { return mCurrentCombat != null && (mCurrentCombat.BattleType == EBattleType.MECH_FORBIDDEN); }
	}

	public EScanType NextScanType {
		get { return m_NextScanType; }
		set { m_NextScanType = value; }
	}
	#endregion

}
