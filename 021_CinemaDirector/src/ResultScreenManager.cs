/*
 * Drives the sequence of result screens after a combat. Init copies the mission and the win flag
 * from CombatManager; once the sound bank loaded in Start is ready, either the challenge screen or
 * the experience or lose screen is shown. On a win, the experience screen leads to the optional
 * combo-power save screen, then to the blueprint screen or straight to awarding memory bits, and
 * OnResultScreenBlueprintDone picks the next scene. On a loss, OnResultScreenLoseDone ends the
 * combat toward the requested scene.
 */
using System;
using UnityEngine;
using BelmeZa;

public class ResultScreenManager : MonoSingleton<ResultScreenManager>
{
	public SoundBankInfo m_SoundBankInfo;

	private MissionData m_MissionData;
	/// <summary>
	/// Starts true and is overwritten by Init with the combat result.
	/// </summary>
	private bool m_CombatWon = true;


	/// <summary>
	/// When any handler is attached, OnResultScreenBlueprintDone calls it instead of changing level
	/// itself.
	/// </summary>
	public event System.Action OnContinue;
	/// <summary>
	/// Init this instance
	/// </summary>
	protected override void Init()
	{
		m_MissionData = MonoSingleton<CombatManager>.Instance.MissionData;
		m_CombatWon = MonoSingleton<CombatManager>.Instance.CombatWon;
	}

	private void Start()
	{
		MonoSingleton<AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, OnSoundBankLoaded);
	}

	public void OnSoundBankLoaded(SoundBankInfo aLoadedSoundBank)
	{
        // Mission analytics are sent here only on the non-challenge path.
        if (MonoSingleton<ChallengeManager>.Instance.IsChallengeActive()) {
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ResultScreenChallenge);
        } else {
            AnalyticsManager.ProgressionAnalytics.MissionPlayed(m_MissionData.name, EChallenge.NONE, m_CombatWon, false);
            ShowResultScreenExperience();
        }
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
    }

	/// <summary>
	/// Leads into the same win-or-lose choice that OnSoundBankLoaded makes directly when no
	/// challenge is active.
	/// </summary>
	public void OnResultScreenFirstStepDone()
	{
		ShowResultScreenExperience();
	}

	private void ShowResultScreenExperience()
	{
		if(m_CombatWon)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ResultScreenExperience, new object[] { m_MissionData });
		}
		else
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ResultScreenLose, new object[] { m_MissionData });
		}
	}

	public void OnResultScreenExperienceDone()
	{
        // The combo-power save screen only appears for mech missions that need it; its completion,
        // OnSaveComboPowerDone, rejoins the blueprint step.
        if (MechUtil.IsMechMission(m_MissionData) && MonoSingleton<InventoryManager>.Instance.IsComboPowerNeedToBeSaved()) {
            ShowSaveComboPowerScreen();
        } else {
            ShowResultScreenBlueprint();
        }
    }

    void ShowSaveComboPowerScreen() {
        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MechMissionComboSaved, new object[] { /*InRoom*/ false });
    }

    public void OnSaveComboPowerDone() {
        ShowResultScreenBlueprint();
    }

    void ShowResultScreenBlueprint()
    {
        if (MonoSingleton<LootManager>.Instance.WonBlueprints.Count > 0)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ResultScreenBlueprint, new object[] { m_MissionData });
        }
        else
        {
            // With no blueprints won, memory bits are granted here instead. A gauntlet double
            // reward doubles them, so 15 earned becomes 30, and the game is saved before moving on
            // with the world map as the default scene.
            int memoryBitGained = MonoSingleton<CombatManager>.Instance.EarnedMemoryBits;
            if (MonoSingleton<CombatManager>.Instance.GauntletDoubleReward) {
                memoryBitGained *= 2;
            }
			MonoSingleton<LootManager>.Instance.AddMemoryBitsToWallet(memoryBitGained, EEconomyEventLocation.LootInsideBattle);
			MonoSingleton<SaveManager>.Instance.SaveGameData();
            OnResultScreenBlueprintDone(EScene.WorldMap);
        }
    }

    public void OnResultScreenBlueprintDone(EScene aSceneToLoad)
	{
        // Priority order is: OnContinue handlers, then the mission's override scene, then the two
        // onboarding steps, and only last aSceneToLoad, which every earlier branch ignores.
        if (OnContinue != null) {
            OnContinue();
        } else if (m_MissionData.m_OverrideEndLevelNextScene != EScene.NONE) {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(m_MissionData.m_OverrideEndLevelNextScene);
        } else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.LoadMainMenu) {
            ScreenInfo screenInfo = new ScreenInfo(EScreen.MainMenu);
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.MainMenu, true, screenInfo, false, true);
        } else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.LoadPowerCollection) {
            ScreenInfo screenInfo = new ScreenInfo(EScreen.PowerCollectionScreen);
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerCollection, true, screenInfo, false, true);
            // Only the power-collection branch completes its onboarding step here; the main-menu
            // branch does not.
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        } else {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(aSceneToLoad);
        }
	}

    public void OnResultScreenLoseDone(EScene aScene = EScene.WorldMap)
	{
		MonoSingleton<CombatTransitionManager>.Instance.EndCombat(aScene, true);
	}

	protected void OnDestroy()
	{
        // The sound bank is unloaded on destroy unless the arena progression is in its
        // after-battle state.
        if (BelmeZa.MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_BattleState != ArenaManager.EBattleState.AfterBattle) {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
        }
	}
}
