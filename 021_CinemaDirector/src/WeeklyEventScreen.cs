/*
 * Runs a seven-day weekly event popup that lays out boss art, a chest state per day, a progress
 * bar, the next chest's rewards and a reset countdown, and starts the arena fight. All of it is
 * read from the shared arena progression. OnEnable chooses a before-battle or after-battle layout
 * from the stored battle state. OnAnimOpenEnd then animates the bar; after a win it opens the
 * previous day's chest and shows the reward popup. Closing that popup moves the view on to the
 * next day. Days and mission indexes are 1-based, and day 7 is the last.
 */
using BelmeZa;
using BelmeZa.Extension.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class WeeklyEventScreen : UIScreen
{
    /// <summary>
    /// Every argument passed with this format is already a two-digit string from ToString("00").
    /// </summary>
    private const string TIMER_FORMAT = "{0:D2}:{1:D2}:{2:D2}";

    /// <summary>
    /// These are animator state names. They are played on the per-day layers, which are built from
    /// LayerPrefix plus a day from 1 to 7.
    /// </summary>
    private const string StateCloseDisabled = "CloseDisabled";
    private const string StateCloseEnabled = "CloseEnabled";
    private const string StateOpen = "Open";
    private const string StateCompleted = "Completed";
    private const string LayerPrefix = "Day ";

    private const string ProgressBar_SFX = "ResultScreen_ShieldExperience_SFX";
    private const string FLASH_SFX = "ResultScreen_Flash_SFX";

    public SoundBankInfo m_SoundBankInfo;

    public GameObject m_PanelTimerFight;
    public TextMeshProUGUI m_TxtDaysLeftToNextFight;
    public TextMeshProUGUI m_TxtDaysLeft;
    public TextMeshProUGUI m_TxtBossLevel;
    public TextMeshProUGUI m_TxtBossName;
    public RawImage m_BossImageFG;
    public RawImage m_BossImageBG;

    public NexProgressBar m_ProgressBar;
    public Animator m_Animator;

    public RData m_ArenaMissionRData;
	public RData m_ArenaMissionRDataLOW;

	public ButtonIgloo m_FightButton;
    public ButtonIgloo m_BackButton;

    public GameObject m_PanelNextReward;
    public GameObject m_PanelRewardPrefab;
    public RectTransform m_PanelNextRewardContainer;

    /// <summary>
    /// Reward panels currently instantiated under m_PanelNextRewardContainer. This screen owns
    /// them, and DisplayNextReward destroys and rebuilds them on every call.
    /// </summary>
    private List<WeeklyEventPanelReward> m_WeeklyEventPanelRewardList = new List<WeeklyEventPanelReward>();

    /// <summary>
    /// Fraction of the seven days already passed, from (mission index - 1) / 7. The setup methods
    /// write it and OnAnimOpenEnd reads it later as the bar's animation target.
    /// </summary>
    private float m_CurProgression;

    private UnityEngine.Coroutine m_TimeLeftUpdater;

    private void OnEnable()
    {
        // The matching unregister calls build a new delegate for this same method and instance.
        InputManager.Instance.RegisterBackButton(new Action(OnCloseButtonClicked));
        if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.TutorialSonarPopup).m_Screen))
        {
			ScreenManager.Instance.HideScreen(EScreenMap.GetValue(EScreen.TutorialSonarPopup).m_Screen);
		}
        // The sound bank is loaded only when no battle is pending. After a battle, the bar and
        // chest sounds are played through AudioManager by name.
        if (ProgressionManager.Instance.ArenaProgression.m_BattleState == ArenaManager.EBattleState.None)
        {
            AudioManager.Instance.LoadSoundBank(m_SoundBankInfo, OnSoundBankLoaded);
        }
        // Unity stops coroutines on disable, so the countdown restarts on each enable.
        m_TimeLeftUpdater = StartCoroutine(UpdateTimeRemaining());

        if (ProgressionManager.Instance.ArenaProgression.m_BattleState == ArenaManager.EBattleState.AfterBattle)
        {
            SetupAfterBattle();
            DisplayBoss(ProgressionManager.Instance.ArenaProgression.m_CurrentlyEngagedArenaBossIndex);
        }
        else
        {
            SetupBeforeBattle(true);
            // A mission index above 7 means every day of the week has been fought, so the
            // completed view replaces the boss.
            if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7)
            {
                DisplayBoss(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaBossIndex);
            }
            else
            {
                DisplayCompleted();
            }
        }
    }

    private void OnSoundBankLoaded(SoundBankInfo aLoadedSoundBank)
    {
        
    }

    private void DisplayCompleted()
    {
        m_Animator.SetTrigger(StateCompleted);
        m_PanelTimerFight.SetActive(false);
    }

    /// <summary>
    /// Builds the idle view and forces the battle state back to None. The Fight button and the
    /// timer panel are enabled only when the current mission index is at most the available index.
    /// Both OnEnable and the server-driven refresh paths call this.
    /// </summary>
    private void SetupBeforeBattle(bool aCheatAdvance = false)
    {
        if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex > ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex)
        {
            m_TxtDaysLeftToNextFight.gameObject.SetActive(true);
            m_PanelTimerFight.SetActive(true);
        }

        ProgressionManager.Instance.ArenaProgression.m_BattleState = ArenaManager.EBattleState.None;

		if (aCheatAdvance)
		{
		}

		// Example: on mission 4 this gives 3/7, about 0.43, which marks three finished days.
		m_CurProgression = (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1) / 7.0f;

        m_TxtBossLevel.text = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex.ToString();

        // On the first open at day 1 the bar starts empty and the FirstTimeIn animation plays
        // once. The flag is then cleared so later opens use WeeklyEventIn.
        if (ProgressionManager.Instance.ArenaProgression.m_WeeklyEventScreenFirstTimeOpen)
        {
			if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 1)
            {
                m_ProgressBar.SetProgressBarInstant(0,  true, true, true);
            }
			else
            {
                m_ProgressBar.SetProgressBarInstant(m_CurProgression, true, true, true);
            }
        }
        else
        {
            // This path makes two instant sets: the current progress, then the unlocked fraction
            // from the available index. For example, with mission 3 and available 5 these are 2/7
            // and 5/7.
            m_ProgressBar.SetProgressBarInstant(m_CurProgression, false, true, true);
			m_ProgressBar.SetProgressBarInstant(ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex / 7.0f, true, false, false);
		}

		DisplayNextReward(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7, ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex);

		if(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex > ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex)
        {
            m_FightButton.interactable = false;
            m_PanelTimerFight.SetActive(true);
        }
		else
        {
			m_FightButton.interactable = true;
            m_PanelTimerFight.SetActive(false);
        }

        if (ProgressionManager.Instance.ArenaProgression.m_WeeklyEventScreenFirstTimeOpen && ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 1)
        {
            m_Animator.Play("FirstTimeIn", m_Animator.GetLayerIndex("State"));
            ProgressionManager.Instance.ArenaProgression.m_WeeklyEventScreenFirstTimeOpen = false;
        }
		else
        {
			m_Animator.Play("WeeklyEventIn", m_Animator.GetLayerIndex("State"));
		}

		// Days before the current mission show as completed. The current day and every later day
		// are put in the closed-disabled state; OnAnimOpenEnd later enables the current day's
		// chest.
		for (int day = 1; day <= 7; day++)
        {
            if (day < ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex)
            {
                m_Animator.Play(StateCompleted, m_Animator.GetLayerIndex(LayerPrefix + day));
            }
            else if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex == day
				     && (ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex >= day))
            {
                m_Animator.Play(StateCloseDisabled, m_Animator.GetLayerIndex(LayerPrefix + day));
            }
            else
            {
                m_Animator.Play(StateCloseDisabled, m_Animator.GetLayerIndex(LayerPrefix + day));
            }
        }
    }

    /// <summary>
    /// Builds the view shown on return from a fight. On a win the mission index has already moved
    /// past the won day, so the bar and labels step back one day until the chest-opening sequence
    /// moves them forward again.
    /// </summary>
    private void SetupAfterBattle()
    {
		m_CurProgression = (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1) / 7.0f;

		int _DayToDisplay = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex;

		float _BarFuturDisplayValue = m_CurProgression;

		// A different engaged boss and current boss means the rotation moved on while the player
		// was fighting. In that case the unlocked part of the bar is drawn full.
		if (ProgressionManager.Instance.ArenaProgression.m_CurrentlyEngagedArenaBossIndex != ProgressionManager.Instance.ArenaProgression.m_CurrentArenaBossIndex)
        {
            m_ProgressBar.SetProgressBarInstant(1, true, false, false);
        }
        else
        {
            m_ProgressBar.SetProgressBarInstant(ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex / 7.0f, true, false, false);
        }

        if (ProgressionManager.Instance.ArenaProgression.m_LastBattleWon)
        {
            GiveReward();
            // Example: won day 4, index now 5. The bar is set to 3/7 and day 4 is shown;
            // OnAnimOpenEnd then animates the bar to m_CurProgression, which is 4/7.
            _BarFuturDisplayValue = (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 2) / 7.0f;
            _DayToDisplay--;
            m_ProgressBar.SetProgressBarInstant(_BarFuturDisplayValue, false, true, true);
        }
        else
        {
            // Consumes the reset flag once. ResetScreen is subscribed so the screen rebuilds when
            // the arena reset event fires, and the index goes back to day 1.
            if (ProgressionManager.Instance.ArenaProgression.m_EventHasReset)
            {
				ProgressionManager.Instance.ArenaProgression.m_EventHasReset = false;
				ProgressionManager.Instance.ArenaProgression.OnArenaReset += ResetScreen;
                ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex = 1;
            }

			ProgressionManager.Instance.ArenaProgression.GetWeeklyEventDataFromServer(true);

			m_ProgressBar.SetProgressBarInstant(m_CurProgression, false, true, true);
        }
        m_TxtBossLevel.text = _DayToDisplay.ToString();

		DisplayNextReward(_DayToDisplay <= 7, _DayToDisplay);
		m_FightButton.interactable = false;
        // After a win, Back stays locked until OnRewardPopupClosed runs, so the reward sequence
        // cannot be skipped.
        m_BackButton.interactable = !ProgressionManager.Instance.ArenaProgression.m_LastBattleWon;
        // The timer panel shows only while the next day is still locked and no reset is pending.
        if(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex > ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex && !ProgressionManager.Instance.ArenaProgression.m_EventHasReset)
        {
            m_PanelTimerFight.SetActive(true);
        }
        else
        {
            m_PanelTimerFight.SetActive(false);
        }

        for (int day = 1; day <= 7; day++)
        {
            if (day < _DayToDisplay)
            {
                m_Animator.Play(StateCompleted, m_Animator.GetLayerIndex(LayerPrefix + day));
            }
            else
            {
                if (_DayToDisplay == day)
                {
					// The displayed day's chest is enabled if that day is unlocked or if the boss
					// rotated during the battle.
					if ((ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex >= day) 
					     || (ProgressionManager.Instance.ArenaProgression.m_CurrentlyEngagedArenaBossIndex != ProgressionManager.Instance.ArenaProgression.m_CurrentArenaBossIndex))
                    {
                        m_Animator.Play(StateCloseEnabled, m_Animator.GetLayerIndex(LayerPrefix + day));
                    }
                    else
                    {
                        m_Animator.Play(StateCloseDisabled, m_Animator.GetLayerIndex(LayerPrefix + day));
                    }
                }
                else
                {
					m_Animator.Play(StateCloseDisabled, m_Animator.GetLayerIndex(LayerPrefix + day));
				}
            }
        }
    }

    /// <summary>
    /// The boss index is 1-based, so boss 1 reads entry 0 of the featured enemy rotation. The
    /// Fastest quality level uses the SD textures and every other level uses HD.
    /// </summary>
    private void DisplayBoss(int aBossIndex)
    {
		ArenaBossEnemySpecs _FeaturedEnemy = ProgressionManager.Instance.ArenaProgression.ArenaData.m_FeaturedEnemyRotation[aBossIndex - 1];

        if (QualityManager.Instance.CurrentQuality == (int)EQualitySettings.Fastest)
        {
            m_BossImageFG.texture = _FeaturedEnemy.m_ImageFG_SD.target as Texture;
            m_BossImageBG.texture = _FeaturedEnemy.m_ImageBG_SD.target as Texture;
        }
        else
        {
            m_BossImageFG.texture = _FeaturedEnemy.m_ImageFG_HD.target as Texture;
            m_BossImageBG.texture = _FeaturedEnemy.m_ImageBG_HD.target as Texture;
        }

		// The localization term is built from the enemy's data name. A missing term is whatever I2
		// returns for an unknown key.
		m_TxtBossName.text = I2.Loc.LocalizationManager.GetTermTranslation("2017/Enemy/" + EEnemyMap.GetEnemyData(_FeaturedEnemy.m_Enemy).Name + "/Name");
    }

    /// <summary>
    /// Refreshes the countdown about once a second for as long as the component stays enabled.
    /// </summary>
    private IEnumerator UpdateTimeRemaining()
    {
        while(true)
        {
            ShowTimeLeft();
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void ShowTimeLeft()
    {
        string _TextLeft = string.Empty;

        // Above one day only the whole day count is shown. Below that, hours come from TotalHours,
        // so 1 day 5 h 3 m 9 s displays as 29:03:09.
        if (ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.RemainingTime.Days > 1)
		{
			_TextLeft = ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.RemainingTime.Days + " " + I2.Loc.LocalizationManager.GetTermTranslation("Leaderboard/Boss/Days");
		}
		else
		{
			_TextLeft = string.Format( 
					TIMER_FORMAT,
					((int)ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.RemainingTime.TotalHours).ToString("00"),
					ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.RemainingTime.Minutes.ToString("00"),
					ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.RemainingTime.Seconds.ToString("00"));
		}

		// A finished timer always shows zeros, whatever RemainingTime holds.
		if (ProgressionManager.Instance.ArenaProgression.m_ArenaResetTimer.IsComplete)
		{
			_TextLeft = "00:00:00";
		}

		m_TxtDaysLeft.text = _TextLeft;
    }

    /// <summary>
    /// Rebuilds the idle view for a new boss, but only when no battle is pending, so an
    /// after-battle sequence in progress is not overwritten.
    /// </summary>
    public void OnNewBossArrived()
    {
        if(ProgressionManager.Instance.ArenaProgression.m_BattleState == ArenaManager.EBattleState.None)
        {
            SetupBeforeBattle(false);
            DisplayBoss(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaBossIndex);
        }
    }

    /// <summary>
    /// Panels are rebuilt from scratch, in this order: one stud panel, one memory-bit panel, then
    /// one panel per bronze, silver and gold blueprint in the drop table entry for the day's chest
    /// rarity. When aDisplay is false only the clearing runs.
    /// </summary>
    private void DisplayNextReward(bool aDisplay, int aIndex)
    {
        m_PanelNextReward.SetActive(aDisplay);

        // Destroys from the front until the list is empty, so no stale panels survive a rebuild.
        while (m_WeeklyEventPanelRewardList.Count > 0)
        {
			m_WeeklyEventPanelRewardList[0].gameObject.Destroy();
			m_WeeklyEventPanelRewardList.RemoveAt(0);
		}

		if (aDisplay)
        {
			WeeklyEventPanelReward _PanelReward;
            
            LootTableStudEntry _StudRarity = LootManager.Instance.GetLootStud(ProgressionManager.Instance.ArenaProgression.GetChestRarity(aIndex));

            _PanelReward = GameObject.Instantiate(m_PanelRewardPrefab, m_PanelNextRewardContainer, false).GetComponent<WeeklyEventPanelReward>();
            _PanelReward.Setup(WeeklyEventPanelReward.EState.Stud, 0, _StudRarity.m_StudRarity, _StudRarity.m_Color);
            m_WeeklyEventPanelRewardList.Add(_PanelReward);

            _PanelReward = GameObject.Instantiate(m_PanelRewardPrefab, m_PanelNextRewardContainer, false).GetComponent<WeeklyEventPanelReward>();
            _PanelReward.Setup(WeeklyEventPanelReward.EState.MemoryBits, LootManager.Instance.MemoryBitLootData.GetWeeklyEventChestMemoryCount(aIndex), EChallengeRarity.COMMON, EPowerColor.NONE);
            m_WeeklyEventPanelRewardList.Add(_PanelReward);

            BlueprintChestReward _ChestReward = LootManager.Instance.ChestRarityDropTable.GetChestReward(ProgressionManager.Instance.ArenaProgression.GetChestRarity(aIndex));

            for (int i = 0; i < _ChestReward.BronzeBlueprintsReward; i++)
            {
                _PanelReward = GameObject.Instantiate(m_PanelRewardPrefab, m_PanelNextRewardContainer, false).GetComponent<WeeklyEventPanelReward>();
                _PanelReward.Setup(WeeklyEventPanelReward.EState.Blueprint, 0, EChallengeRarity.BRONZE, EPowerColor.NONE);
                m_WeeklyEventPanelRewardList.Add(_PanelReward);
            }

            for (int i = 0; i < _ChestReward.SilverBlueprintsReward; i++)
            {
                _PanelReward = GameObject.Instantiate(m_PanelRewardPrefab, m_PanelNextRewardContainer, false).GetComponent<WeeklyEventPanelReward>();
                _PanelReward.Setup(WeeklyEventPanelReward.EState.Blueprint, 0, EChallengeRarity.SILVER, EPowerColor.NONE);
                m_WeeklyEventPanelRewardList.Add(_PanelReward);
            }

            for (int i = 0; i < _ChestReward.GoldBlueprintsReward; i++)
            {
                _PanelReward = GameObject.Instantiate(m_PanelRewardPrefab, m_PanelNextRewardContainer, false).GetComponent<WeeklyEventPanelReward>();
                _PanelReward.Setup(WeeklyEventPanelReward.EState.Blueprint, 0, EChallengeRarity.GOLD, EPowerColor.NONE);
                m_WeeklyEventPanelRewardList.Add(_PanelReward);
            }
        }
    }

    /// <summary>
    /// The first wait lets the progress bar animation finish before the chest changes state. For an
    /// Open state it plays the flash sound, waits one more second, then shows the reward widget and
    /// subscribes OnRewardPopupClosed to it.
    /// </summary>
    private IEnumerator SetChestStateAfterDelay(string aState, string aChestLayer, float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        if(aState == StateOpen)
        {
            AudioManager.Instance.PlaySound(FLASH_SFX);
        }

        m_Animator.Play(aState, m_Animator.GetLayerIndex(aChestLayer));

        yield return new WaitForSeconds(1.0f);

        if (aState == StateOpen)
        {
            yield return UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ChestReward, new object[] { "Title", LootManager.Instance.MemoryBitLootData.GetWeeklyEventChestMemoryCount(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex), ERewardType.REWARD_MEMORY_BITS });
            ChestRewardScreen rewardScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ChestReward).m_Screen) as ChestRewardScreen;
            if (rewardScreen != null)
            {
                // The mission index has already advanced past the won day, so the popup describes
                // the chest for index - 1.
                int _Day = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1;

                ERarity _ChestRarity = ProgressionManager.Instance.ArenaProgression.GetChestRarity(_Day);
                int _MemoryCount = LootManager.Instance.MemoryBitLootData.GetWeeklyEventChestMemoryCount(_Day);
                LootTableStudEntry _StudRarity = LootManager.Instance.GetLootStud(_ChestRarity);

                rewardScreen.Setup(_ChestRarity, _MemoryCount, _StudRarity);
                rewardScreen.OnPopupClosed += OnRewardPopupClosed;
            }
        }
    }

	/// <summary>
	/// Credits the chest for the day just won, which is mission index - 1. It grants memory bits,
	/// studs and one bronze blueprint draw, plus a silver draw for a silver chest or a gold and a
	/// silver draw for a gold chest. A null draw grants nothing.
	/// </summary>
	private void GiveReward()
	{
		LootManager.Instance.AddMemoryBitsToWallet(LootManager.Instance.MemoryBitLootData.GetWeeklyEventChestMemoryCount(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1), EEconomyEventLocation.EndBattleMissionLootTable);

        LootTableStudEntry _StudRarity = LootManager.Instance.GetLootStud(ProgressionManager.Instance.ArenaProgression.GetChestRarity(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1));

        // Common studs are added by colour and rarer studs by their rarity.
        if (_StudRarity.m_StudRarity == EChallengeRarity.COMMON)
		{
			InventoryManager.Challenge.AddStudsWithQuantity(_StudRarity.m_Color, _StudRarity.m_Amount);
        }
		else
		{
			InventoryManager.Challenge.AddStudsWithQuantity(_StudRarity.m_StudRarity, _StudRarity.m_Amount);
		}

		Blueprint _Blueprint = LootManager.Instance.GetRandomBlueprintArena(ERarity.BRONZE);
		if (_Blueprint != null)
		{
			LootManager.Instance.AddEarnedBlueprintToList(_Blueprint);
		}

		switch (ProgressionManager.Instance.ArenaProgression.GetChestRarity(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1))
		{
			case ERarity.SILVER:
				{
					Blueprint _BlueprintChance2 = LootManager.Instance.GetRandomBlueprintArena(ERarity.SILVER);
					if (_BlueprintChance2 != null)
					{
						LootManager.Instance.AddEarnedBlueprintToList(_BlueprintChance2);
					}
				}
				break;
			case ERarity.GOLD:
				{
					Blueprint _BlueprintChance4 = LootManager.Instance.GetRandomBlueprintArena(ERarity.GOLD);
					if (_BlueprintChance4 != null)
					{
						LootManager.Instance.AddEarnedBlueprintToList(_BlueprintChance4);
					}
					Blueprint _BlueprintChance5 = LootManager.Instance.GetRandomBlueprintArena(ERarity.SILVER);
					if (_BlueprintChance5 != null)
					{
						LootManager.Instance.AddEarnedBlueprintToList(_BlueprintChance5);
					}
				}
				break;
		}
	}

    /// <summary>
    /// Finishes the post-win sequence. It clears the battle state, handles a pending reset,
    /// requests fresh server data and plays BossLevelUp or the completed view. It then marks the
    /// won day completed, enables the current day's chest, and refreshes the Fight button, the next
    /// reward panels and Back.
    /// </summary>
    public void OnRewardPopupClosed()
    {
		if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex > ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex)
		{
			m_TxtDaysLeftToNextFight.gameObject.SetActive(true);
			m_PanelTimerFight.SetActive(true);
		}

		ProgressionManager.Instance.ArenaProgression.m_BattleState = ArenaManager.EBattleState.None;

		if (ProgressionManager.Instance.ArenaProgression.m_EventHasReset)
		{
			ProgressionManager.Instance.ArenaProgression.m_EventHasReset = false;
			ProgressionManager.Instance.ArenaProgression.OnArenaReset += ResetScreen;
			ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex = 1;
		}

		ProgressionManager.Instance.ArenaProgression.GetWeeklyEventDataFromServer(true);

		if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7)
		{
			m_Animator.SetTrigger("BossLevelUp");
        }
		else
		{
			DisplayCompleted();
		}

		// Index - 1 is the day that was just won. For example, index 5 sets layer "Day 4" to
		// Completed and layer "Day 5" to CloseEnabled.
		m_Animator.Play(StateCompleted, m_Animator.GetLayerIndex(LayerPrefix + (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1)));
		if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7)
		{
			m_Animator.Play(StateCloseEnabled, m_Animator.GetLayerIndex(LayerPrefix + ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex));
		}

		m_FightButton.interactable = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex;
		DisplayNextReward(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7, ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex);
		m_BackButton.interactable = true;
	}

	/// <summary>
	/// Handles the reset event once: it unsubscribes itself before rebuilding, so repeated resets
	/// cannot stack handlers.
	/// </summary>
	private void ResetScreen()
	{
		ProgressionManager.Instance.ArenaProgression.OnArenaReset -= ResetScreen;
		m_BackButton.interactable = true;
		SetupBeforeBattle(false);
		DisplayBoss(ProgressionManager.Instance.ArenaProgression.m_CurrentArenaBossIndex);
	}

    /// <summary>
    /// The boss level label is updated only here, once the level-up animation has ended, so the old
    /// number stays visible while it plays.
    /// </summary>
    public void OnAnimLevelUpComplete()
    {
		m_TxtBossLevel.text = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex.ToString();
	}

    public void OnCloseButtonClicked()
    {
		// Unloads the sound bank and drops the back-button hook before the Out animation.
		// OnAnimOutEnd then clears the battle state and hides the popup.
		AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
		InputManager.Instance.UnregisterBackButton(new Action(OnCloseButtonClicked));
        m_Animator.SetTrigger("Out");
    }

    public void OnPlayButtonClicked()
    {
        // Until the ArenaFTUEPopupSeen step is completed, Play starts the fight straight away.
        // After that it only plays the OpenProgression animation.
        if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.ArenaFTUEPopupSeen))
        {
            OnStartButtonClicked();
        }
        else
        {
            m_Animator.Play("OpenProgression", m_Animator.GetLayerIndex("State"));
        }
    }

    public void OnStartButtonClicked()
    {
        // Completes the onboarding step, then tears down this screen's hooks before combat is
        // prepared. The lite flag selects the alternate mission asset, and SetBattle is called
        // before the popup hides.
        OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.ArenaFTUEPopupSeen, true);
		InputManager.Instance.UnregisterBackButton(new Action(OnCloseButtonClicked));
        AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);

		MissionData _Mission = null;
		if (ApplicationManager.Instance.m_IsOnTab3Lite)
		{
			_Mission = m_ArenaMissionRDataLOW.target as MissionData;
		}
		else
		{
			_Mission = m_ArenaMissionRData.target as MissionData;
		}

        ChallengeManager.Instance.CurrentChallenge = null;
        CombatTransitionManager.Instance.PrepareCombat(_Mission, false);

		ProgressionManager.Instance.ArenaProgression.SetBattle();

		PopupManagerGame.Instance.HidePopup(EScreen.WeeklyEvent, this);
    }

    public void OnAnimOpenEnd()
    {
        // After a battle the foreground bar animates to m_CurProgression. After a win, the chest
        // for index - 1 opens once that animation's duration has passed; after a loss, only the
        // Fight button is refreshed.
        if (ProgressionManager.Instance.ArenaProgression.m_BattleState == ArenaManager.EBattleState.AfterBattle)
        {
            StartCoroutine(m_ProgressBar.SetProgressBar(m_CurProgression,  EProgressAnim.ForegroundOnly));

            if(ProgressionManager.Instance.ArenaProgression.m_LastBattleWon)
            {
				StartCoroutine(SetChestStateAfterDelay(StateOpen, LayerPrefix + (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1), m_ProgressBar.AdjustFrontGroundDuration));
                AudioManager.Instance.PlaySound(ProgressBar_SFX);
            }
			else
			{
				m_FightButton.interactable = ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex;
			}
        }
		else
        {
            // In the idle case, the current day's chest is enabled after the background animation
            // time, while the bar's background animates to the unlocked fraction.
            ProgressionManager.Instance.ArenaProgression.GetWeeklyEventDataFromServer(true);
            if (ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex <= 7)
            {
				StartCoroutine(SetChestStateAfterDelay(StateCloseEnabled, LayerPrefix + ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex, m_ProgressBar.AdjustBackgroundDuration));
			}
			StartCoroutine(m_ProgressBar.SetProgressBar(ProgressionManager.Instance.ArenaProgression.m_AvailableArenaMissionIndex / 7.0f, EProgressAnim.BackgroundOnly));
        }
    }

    public void OnAnimOutEnd()
    {
        // Resetting the battle state here stops the next OnEnable from replaying the after-battle
        // layout.
        ProgressionManager.Instance.ArenaProgression.m_BattleState = ArenaManager.EBattleState.None;
        PopupManagerGame.Instance.HidePopup(EScreen.WeeklyEvent, this);
    }
}
