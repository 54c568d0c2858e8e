/*
 * Pushes progression state forward from cheat buttons: team XP, mission and gauntlet completion,
 * arena, shop, random-mission and golden-sheep timers, onboarding, and world-map vehicle speed.
 * Most buttons act directly on ProgressionManager and its sub-managers. The ones that complete
 * content also hide the cheat menu and load the WorldMap scene. OnEnable zeroes the arena
 * extra-hours counter, so AddOneDayToArenaTimer adds up only while the panel stays enabled.
 */
using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionCheatsPanel : CheatSectionPanel
{
	public Text m_TeamLevel;
	public Text m_TutoStepLabel;
	public InputField DailyBonusInput;
	public InputField m_BossIndexTextField;
	public InputField m_ShopTimerDurationInput;
	/// <summary>
	/// Hours added to the arena timer, 24 per click; reset to 0 on every enable.
	/// </summary>
	private	int	m_ArenaResetTimerExtraTime = 0;

	public MissionData m_CheatedMission;

	private void OnEnable()
	{
		m_ArenaResetTimerExtraTime = 0;

		// The label is optional; when it is unassigned, the current onboarding step is not shown.
		if (m_TutoStepLabel != null)
		{
			m_TutoStepLabel.text = MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep.ToString();
		}
	}

	public void ResetSonarTimer()
	{
		// -1 to make it available immediatly
		MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay = (DateTime.Now.DayOfYear - 1);
		// If we are on the first day of the year, a -1 make a mess. Fix it !
		if (MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay < 0)
			MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay = 366;
	}

	public void ExpireRandomMissionTimers()
	{
		MonoSingleton<RandomMissionTimerManager>.Instance.ExpireAllTimers();
		MonoSingleton<GoldenSheepManager>.Instance.ExpireGoldenSheepTimer();
	}

	public void LevelUpTeam()
	{
		// Adds exactly the XP still missing for the next level. If that level needs 500 and 320 is
		// earned, 180 is added, and the label then shows the new CharacterLevel.
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(MonoSingleton<CharacterLevelManager>.Instance.NextLevel.XPRequired - MonoSingleton<ProgressionManager>.Instance.EarnedXP);

		m_TeamLevel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
	}

	public void UnlockAllLevel()
	{
		MonoSingleton<CheatManagerNex>.Instance.UnlockAllLevel();
	}

	public void BeatCurrentGauntlet()
	{
		var gauntletIndex = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GauntletState;

		// Only gauntlet states below 8 are completed; at 8 or more the button does nothing. A
		// fixed score of 123000 is saved, and the popup is marked shown before the WorldMap
		// reload.
		if (gauntletIndex < 8)
		{
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.SaveGauntletBossScore(gauntletIndex, 123000);
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.CompleteBossGauntlet(gauntletIndex);
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.BossGauntletPopupShown = true;
			MonoSingleton<CheatManagerNex>.Instance.HideCheats();
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap);
		}
	}

	public void ResetBossGauntletTimer()
	{
		// The timer is reset before GenerateNewGauntlet, so the new gauntlet starts with a fresh
		// countdown.
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GauntletResetTimer.Reset();
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GenerateNewGauntlet();
	}

	public void SetArenaTimerTo2Mins()
	{
		// Reset before Start makes the timer restart from a two-minute offset instead of resuming.
		TimeSpan offset = new TimeSpan(0, 2, 0);

		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_ArenaResetTimer.Reset();
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_ArenaResetTimer.Start(offset);
	}

	public void AddOneDayToArenaTimer()
	{
		m_ArenaResetTimerExtraTime	+= 24;
		TimeSpan offset = new TimeSpan(m_ArenaResetTimerExtraTime, 2, 0);
		// The offset holds the accumulated hours plus 2 minutes. The first click gives 24h, so
		// Days is 1 and the index is min(7-1+2, 7) = 7; the third click gives 72h, so Days is 3
		// and the index is 6.
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_AvailableArenaMissionIndex = Mathf.Min(7 - offset.Days + 2, 7);
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_ArenaResetTimer.Reset();
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_ArenaResetTimer.Start(offset);
	}

	public void UnlockNextLevel()
	{
		// Stops at mission order 65. If the highest completed order is 10, order 11 is stored and
		// completed, and then the WorldMap reloads.
		if (MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder < 65)
		{
			var nextMissionOrder = MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder + 1;
			MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder = nextMissionOrder;
			MonoSingleton<ProgressionManager>.Instance.CompleteMission(nextMissionOrder);
			MonoSingleton<CheatManagerNex>.Instance.HideCheats();
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap);
		}
	}

	public void CompleteTutorial()
	{
		MonoSingleton<OnboardingManager>.Instance.CompleteOnboarding();
	}

	public void IncreaseFortrexSpeed()
	{
		// Sets the three speed caps to 40 and the rigidbody drag to 10.
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.m_FortrexMaxSpeed = 40;
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.m_MaxSpeed = 40;
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.m_KnightVehiculeMaxSpeed = 40;
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.m_Rigidbody.drag = 10;
	}

	public void UpdateShopTimer()
	{
		// The text is read as minutes; double.Parse throws on non-numeric text. An entry of 1.5
		// becomes 90 seconds, and zero or negative values change nothing. The timer is
		// unregistered before the reset and registered again after it.
		double	duraitonMin = double.Parse(m_ShopTimerDurationInput.text);

		if (duraitonMin > 0)
		{
			MonoSingleton<ShopManager>.Instance.UnregisterTimer();
			var duration = (int)TimeSpan.FromMinutes(duraitonMin).TotalSeconds;
			MonoSingleton<ShopManager>.Instance.ResetTimerWithDuration(duration);
			MonoSingleton<ShopManager>.Instance.RegisterTimer();
		}
	}

	public void CheatMechMission()
	{
		// Prepares combat for the inspector-assigned mission.
		MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(m_CheatedMission);
	}

	public void UnlockAndResetArena()
	{
		// Sets the current arena mission to 1 and makes all 7 missions available.
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_CurrentArenaMissionIndex = 1;
		MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_AvailableArenaMissionIndex = 7;
	}

	public void ChangeArenaFeaturedEnemy()
	{
		ArenaManager arenaProgression = MonoSingleton<ProgressionManager>.Instance.ArenaProgression;

		// The index wraps from 7 back to 1, and the rotation is read at index minus one, so 7
		// becomes 8, wraps to 1, and reads element 0.
		arenaProgression.m_CurrentArenaBossIndex++;
		if (arenaProgression.m_CurrentArenaBossIndex >  7)
			arenaProgression.m_CurrentArenaBossIndex = 1;

		arenaProgression.CurrentArenaFeaturedEnemy = arenaProgression.ArenaData.m_FeaturedEnemyRotation[arenaProgression.m_CurrentArenaBossIndex - 1].m_Enemy;
		arenaProgression.m_ArenaPreloadingData.m_CurrentFeaturedEnemy = arenaProgression.CurrentArenaFeaturedEnemy;
		arenaProgression.m_ForceArenaBossDebug = true;
	}
}
