/*
 * One recyclable row of a virtual scroll list that shows a power quest: its name, the powers it
 * requires, a reward chest styled by reward type, and whether the quest is locked, claimable or
 * opened. UnPool records the row index as seen, switches on all reward panels, and one frame later
 * builds the row from the quest data. Pool stops that pending build and undoes listeners, icon
 * mappings and the quest texture. Clicking a claimable chest marks the quest COMPLETED, grants and
 * saves the reward, then shows the reward popup and swaps in the opened chest. Clicking a power
 * icon syncs the selection with the power collection screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class PowerQuestUIData : VirtualScrollItem
{
    public Image m_QuestImage;

    public GameObject m_Chest;
    public GameObject m_ChestSparkle;
    public GameObject m_ChestFlash;
    public GameObject m_ChestOpened;

    public GameObject m_Lock;

    public TextMeshProUGUI m_QuestName;

    /// <summary>
    /// These icon slots are reused for every quest. LoadPowerIcon reads one required power per
    /// slot, so m_PowerRequired needs at least as many entries as this array has.
    /// </summary>
    public PowerIcon[] m_PowerIconList;

    public TextMeshProUGUI m_MemoryBitGainedLabel;
    public TextMeshProUGUI m_DamageGainedLabel;
    public TextMeshProUGUI m_HealthGainedLabel;
    public TextMeshProUGUI m_SpeedGainedLabel;
    public TextMeshProUGUI m_LuckGainedLabel;
    public TextMeshProUGUI m_PowerDamageGainedLabel;
    public TextMeshProUGUI m_DefenseGainedLabel;
    public TextMeshProUGUI m_NewMissionGainedLabel;

    /// <summary>
    /// Shows the power granted by a REWARD_NEW_POWER quest. It is separate from the required-power
    /// slots.
    /// </summary>
    public PowerIcon m_PowerIcon;

    public GameObject m_MemoryBitsReward;
    public GameObject m_DamageReward;
    public GameObject m_HealthReward;
    public GameObject m_SpeedReward;
    public GameObject m_NewPowerReward;
    public GameObject m_LuckReward;
    public GameObject m_PowerDamageReward;
    public GameObject m_DefenseReward;
    public GameObject m_NewMissionReward;

    /// <summary>
    /// Handle of the delayed build started in UnPool. It is kept so that Pool or a later UnPool can
    /// stop the build before it runs.
    /// </summary>
    private Coroutine m_WaitOneFrameCoroutine;

    /// <summary>
    /// Maps each required power to the first slot that shows it. CleanPowerQuest replaces it with
    /// an empty dictionary.
    /// </summary>
    protected Dictionary<EPower, PowerIcon> m_IconByPower = new Dictionary<EPower, PowerIcon>();

    /// <summary>
    /// Index into both the progression status list and the quest list. InitPowerQuest sets it.
    /// </summary>
    private int m_QuestIndex;
    /// <summary>
    /// The highlighted power. Its icon goes back to its locked or available look when another power
    /// is selected.
    /// </summary>
    private EPower m_PowerSelected;
    /// <summary>
    /// Kept so that CleanPowerQuest removes exactly the delegate SetupChest added to the chest
    /// button.
    /// </summary>
    private UnityEngine.Events.UnityAction m_ButtonListener;

    private float m_PowerIconDepth = -500;

    private const string STATS_GAINED_FORMAT = "+{0}";
    private const int SECOND_POWERQUEST_REACH = 2;

    /// <summary>
    /// Runs when the row returns to the pool. It also unsubscribes from the reward popup, so a
    /// pooled row doesn't start the unlock sequence.
    /// </summary>
    public override void Pool()
    {
        base.Pool();
        if (m_WaitOneFrameCoroutine != null)
        {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_WaitOneFrameCoroutine);
        }
        CleanPowerQuest();

        DeleteRewardScreenOnDialogEventDone();
    }

    public override void UnPool(IVirtualScrollItemMetaData aMetaData)
    {
        base.UnPool(aMetaData);

        int index = aMetaData.Index;
        // The Contains check adds each row index at most once.
        if (!MonoSingleton<AnalyticsManager>.Instance.m_QuestSeen.Contains(index))
        {
            MonoSingleton<AnalyticsManager>.Instance.m_QuestSeen.Add(index);
        }

        // A row can be unpooled again before its earlier delayed build has run. Stopping that
        // build keeps it from applying old metadata.
        if (m_WaitOneFrameCoroutine != null)
        {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_WaitOneFrameCoroutine);
        }

        m_WaitOneFrameCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitOneFrame(aMetaData));
    }

    /// <summary>
    /// Switches on every reward panel before the one-frame wait. SetupUIReward later hides all of
    /// them except the one that matches the reward type.
    /// </summary>
    private IEnumerator WaitOneFrame(IVirtualScrollItemMetaData aMetaData)
    {
        SetAllActive(true);
        yield return null;
        
        // The cast uses as, so Data that is not a PowerQuestData becomes null, and the build then
        // throws NullReferenceException when SetupChest reads the reward type.
        InitPowerQuest(aMetaData.Data as PowerQuestData, aMetaData.Index);
    }

    /// <summary>
    /// Order matters: m_QuestIndex must be set before UpdateQuest, reached through LoadPowerIcon,
    /// reads this quest's progression status.
    /// </summary>
    public void InitPowerQuest(PowerQuestData aData, int aIndex)
	{
        m_QuestIndex = aIndex;
		SetupChest(aData);

        m_QuestName.text = aData.m_NameLocID.Text;

        LoadPowerIcon(aData);
	}

    private void LoadPowerIcon(PowerQuestData aData)
    {
        for (int i = 0; i < m_PowerIconList.Length; ++i)
        {
            EPower power = aData.m_PowerRequired[i];

            // The slot's anchored x and y are written back as its local position, with z set to
            // m_PowerIconDepth.
            PowerIcon icon = SetupPowerIcon(power, m_PowerIconList[i].GetComponent<RectTransform>().anchoredPosition, i);
            SetupPowerIconState(power, icon);
        }
		
		// Runs only after every slot is in m_IconByPower, because selecting a power looks its icon
		// up there.
		UpdateQuest(aData);
    }

    /// <summary>
    /// Puts the row in a neutral state: chest animation and button off, effects hidden, power map
    /// emptied, and every slot unsubscribed and set to NONE.
    /// </summary>
    public void CleanPowerQuest()
    {
        m_Chest.GetComponent<Animator>().enabled = false;
        m_Chest.GetComponent<ButtonIgloo>().enabled = false;
        m_ChestSparkle.SetActive(false);
        m_ChestFlash.SetActive(false);
        m_IconByPower = new Dictionary<EPower, PowerIcon>();
        for (int i = 0; i < m_PowerIconList.Length; ++i)
        {
            m_PowerIconList[i].OnPowerSelected -= OnPowerClick;
            m_PowerIconList[i].SetPower(EPower.NONE, false, false);
        }
        ButtonIgloo button = m_Chest.GetComponent<ButtonIgloo>();
        // The listener is removed only if SetupChest added one. Clearing the field makes a second
        // clean skip this step.
        if ((button != null) && (m_ButtonListener != null))
        {
            button.onClick.RemoveListener(m_ButtonListener);
            m_ButtonListener = null;
            button = null;
        }

        Resources.UnloadAsset(m_QuestImage.mainTexture);
    }

    /// <summary>
    /// Returns the slot at aIndex, set up for aEPower. The OnPowerClick subscription here pairs
    /// with the unsubscribe in CleanPowerQuest.
    /// </summary>
    public PowerIcon SetupPowerIcon(EPower aEPower, Vector2 aAnchorPosition, int aIndex)
    {
        PowerIcon powerIcon = m_PowerIconList[aIndex];
        powerIcon.SetPower(aEPower, false, false);
        powerIcon.OnPowerSelected += OnPowerClick;
        powerIcon.transform.SetParent(transform);
        powerIcon.gameObject.transform.localScale = Vector3.one;

        Vector3 anchorPosition = new Vector3(aAnchorPosition.x, aAnchorPosition.y, m_PowerIconDepth);
        powerIcon.gameObject.transform.localPosition = anchorPosition;

		// Only the first slot for a power is mapped, so a power listed twice in the requirements
		// doesn't make Add throw.
		if (!m_IconByPower.ContainsKey(aEPower)) 
		{
			m_IconByPower.Add (aEPower, powerIcon);
		}
        return powerIcon;
    }

	/// <summary>
	/// After setting the lock and chest state, reselects without sound the power already shown in
	/// the collection screen's info panel, if this quest requires it.
	/// </summary>
	private void UpdateQuest(PowerQuestData aData)
	{
		UpdateQuestStatus(aData);

		// If the lookup finds no PowerCollectionScreen, the selection sync is skipped.
		PowerCollectionScreen powerScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.PowerCollectionScreen).m_Screen) as PowerCollectionScreen;
		if (powerScreen != null)
		{
			EPower ePower = powerScreen.m_PowerInfoPanel.m_CurrentDisplayedPower;
			if (m_IconByPower.ContainsKey(ePower))
			{
				SelectPower(ePower, false);
			}
		}
	}

	/// <summary>
	/// Reparents both chest objects and resets their scale, shows the closed chest, hides the
	/// opened one, and wires the click listener before the reward styling.
	/// </summary>
	protected void SetupChest(PowerQuestData aData)
	{
		m_Chest.transform.SetParent(transform);
        m_Chest.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		m_Chest.SetActive(true);

        m_ButtonListener = new UnityEngine.Events.UnityAction(OnChestClicked);
        m_Chest.GetComponent<ButtonIgloo>().onClick.AddListener(m_ButtonListener);

		m_ChestOpened.SetActive(false);
		m_ChestOpened.transform.SetParent(transform);
        m_ChestOpened.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

        SetupUIReward(aData);
	}

    private void SetAllActive(bool a_IsActive)
    {
        m_MemoryBitsReward.SetActive(a_IsActive);
        m_DamageReward.SetActive(a_IsActive);
        m_HealthReward.SetActive(a_IsActive);
        m_SpeedReward.SetActive(a_IsActive);
        m_NewPowerReward.SetActive(a_IsActive);
        m_LuckReward.SetActive(a_IsActive);
        m_NewMissionReward.SetActive(a_IsActive);
        m_PowerDamageReward.SetActive(a_IsActive);
        m_DefenseReward.SetActive(a_IsActive);
    }
	/// <summary>
	/// Hides every reward panel and then shows the one for the quest's reward type, with its
	/// amount. The chest colour is Bronze for memory bits, Gold for a new power or a new mission,
	/// and Silver for stat rewards. A type not listed keeps Bronze and shows no panel.
	/// </summary>
	private void SetupUIReward(PowerQuestData aData)
	{
        SetAllActive(false);
        ERewardColor chestColor = ERewardColor.Bronze;

        switch (aData.m_RewardType)
        {
            case ERewardType.REWARD_MEMORY_BITS:
                // Memory bits show the raw amount, while the stat rewards below show percentages
                // through FormatStatsGained.
                m_MemoryBitGainedLabel.text = aData.m_RewardAmount.ToString();
                chestColor = ERewardColor.Bronze;
                m_MemoryBitsReward.SetActive(true);
                break;

            case ERewardType.REWARD_DAMAGE:
                m_DamageGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_DamageReward.SetActive(true);
                break;

            case ERewardType.REWARD_HEALTH:
                m_HealthGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_HealthReward.SetActive(true);
                break;

            case ERewardType.REWARD_SPEED:
                m_SpeedGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_SpeedReward.SetActive(true);
                break;

            case ERewardType.REWARD_NEW_POWER:
                m_PowerIcon.SetPower(aData.m_NewPowerReward, false, false);
                chestColor = ERewardColor.Gold;
                m_NewPowerReward.SetActive(true);
                break;

            case ERewardType.REWARD_LUCK:
                m_LuckGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_LuckReward.SetActive(true);
                break;

            case ERewardType.REWARD_NEW_MISSION:
                chestColor = ERewardColor.Gold;
                m_NewMissionReward.SetActive(true);
                break;

            case ERewardType.REWARD_POWER_DAMAGE:
                m_PowerDamageGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_PowerDamageReward.SetActive(true);
                break;

            case ERewardType.REWARD_DEFENSE:
                m_DefenseGainedLabel.text = FormatStatsGained(aData.m_RewardAmount);
                chestColor = ERewardColor.Silver;
                m_DefenseReward.SetActive(true);
                break;
        }

        // The closed and opened sprites share one colour, and the enum is formatted by its name.
        // For example, Silver gives UiTreasureSilverClose_Ui and UiTreasureSilverOpen_Ui.
        m_Chest.GetComponent<ImageIgloo>().ChangeSprite(GetChestSpriteName(false, chestColor));
        m_ChestOpened.GetComponent<ImageIgloo>().ChangeSprite(GetChestSpriteName(true, chestColor));
	}

    private string GetChestSpriteName(bool aChestOpened, ERewardColor aRewardColor)
    {
        string textureFormat = "UiTreasure{0}{1}_Ui";
        string close = "Close";

        if (aChestOpened) 
        {
            close = "Open";
        } 
        else 
        {
            close = "Close";
        }

        return String.Format(textureFormat, aRewardColor, close);
    }

	/// <summary>
	/// Combines the saved status with the result of PowerQuest.ValidateQuest. If the quest is not
	/// yet met, the chest stays locked. If it is met but not claimed, the chest animation and
	/// button are enabled and the lock is hidden. The opened chest appears only when the saved
	/// status is COMPLETED and ValidateQuest also returns COMPLETED.
	/// </summary>
	private void UpdateQuestStatus(PowerQuestData aQuestData)
	{
        PowerQuestStatus status = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestProgressions[m_QuestIndex].m_Status;
        PowerQuestStatus proposedProgressionStatus = PowerQuest.ValidateQuest(aQuestData);

		// The lock is shown by default and hidden only for a claimable chest.
		m_Lock.SetActive(true);
        if (proposedProgressionStatus != PowerQuestStatus.COMPLETED)
        {
        }
		else if (status != PowerQuestStatus.COMPLETED)
		{
			m_Chest.GetComponent<Animator>().enabled = true;
			m_Chest.GetComponent<ButtonIgloo>().enabled = true;
			m_Lock.SetActive(false);
		}
		else if (status == PowerQuestStatus.COMPLETED)
		{
			SetChestOpened();
		}
	}

	/// <summary>
	/// Handles clicks on a slot. Selection through this path plays the power's callout sound.
	/// </summary>
	public void OnPowerClick(PowerIcon aPowerIcon)
	{
		SelectPower(aPowerIcon.Power, true);
	}

    /// <summary>
    /// Before highlighting the new power, restores the previous selection's locked or available
    /// look. aPower must be a key of m_IconByPower, or the indexer throws KeyNotFoundException.
    /// </summary>
    private void SelectPower(EPower aPower, bool aPlayCalloutSound)
    {
        if (aPlayCalloutSound)
            MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(aPower);

        if (m_PowerSelected != EPower.NONE && m_IconByPower.ContainsKey(m_PowerSelected))
            SetupPowerIconState(m_PowerSelected, m_IconByPower[m_PowerSelected]);

        m_PowerSelected = aPower;
        m_IconByPower[aPower].SetIsCurrentlySelected();

        // When the screen is a PowerCollection, its info panel and grid page are synced to the
        // power.
        PowerCollection powerCollection = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.PowerCollectionScreen).m_Screen) as PowerCollection;
        if (powerCollection != null)
        {
            powerCollection.m_PowerInfoPanel.SetPower(aPower);
            powerCollection.m_PowerGrid.OpenPageAndSelectPower(aPower, false);
        }

        UpdatePowerCollectionScreen(aPower);
    }

    /// <summary>
    /// Requires the PowerCollectionScreen to be available. If the lookup returns null, the
    /// assignment throws NullReferenceException.
    /// </summary>
    private void UpdatePowerCollectionScreen(EPower aPower)
    {
        PowerCollectionScreen powerScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen) as PowerCollectionScreen;
        powerScreen.SelectedPower = aPower;
    }

    /// <summary>
    /// Shows the icon as locked or available according to the power's unlock state, and returns
    /// whether the power is unlocked.
    /// </summary>
    protected bool SetupPowerIconState(EPower aPower, PowerIcon aIcon)
    {
        PowerProgressionManager powerProgression = MonoSingleton<ProgressionManager>.Instance.PowerProgression;

        if (!powerProgression.IsPowerUnlocked(aPower))
        {
            aIcon.SetIsLocked();
            return false;
        }
        else
        {
            aIcon.SetIsAvailable();
        }

        return true;
    }

    /// <summary>
    /// Clicks on an already completed quest are ignored. Otherwise the quest is marked COMPLETED
    /// before the reward is granted, so a repeated click returns early. The popup sequence runs on
    /// the coroutine manager and is not stopped by Pool.
    /// </summary>
    public void OnChestClicked()
    {
        if (MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestProgressions[m_QuestIndex].m_Status == PowerQuestStatus.COMPLETED)
        {
            return;
        }
        m_Chest.GetComponent<ButtonIgloo>().enabled = false;
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestProgressions[m_QuestIndex].m_Status = PowerQuestStatus.COMPLETED;
        PowerQuestData questData = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuests.m_Quests[m_QuestIndex];

        ProcessReward(questData);
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitingTimePopupPop(questData));
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.HasPowerQuestToOpen();
    }

    /// <summary>
    /// Memory bits go to the wallet, and power damage is recorded as a quest bonus. A new mission
    /// grants nothing here. Every other type, including REWARD_NEW_POWER, goes through
    /// SetCharacterStats and SetPowerQuestBonus. The game is saved in every case.
    /// </summary>
    private void ProcessReward(PowerQuestData aQuestData)
    {
        switch (aQuestData.m_RewardType)
        {
            case ERewardType.REWARD_MEMORY_BITS:
                MonoSingleton<LootManager>.Instance.AddMemoryBitsToWallet((int)aQuestData.m_RewardAmount, EEconomyEventLocation.PowerQuestCompletion);
                break;
            case ERewardType.REWARD_POWER_DAMAGE:
                MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.SetPowerQuestBonus(aQuestData.m_RewardType, aQuestData.m_RewardAmount);
                break;
            case ERewardType.REWARD_NEW_MISSION:
                break;
            default:
                SetCharacterStats(aQuestData.m_RewardType, aQuestData.m_RewardAmount);
                MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.SetPowerQuestBonus(aQuestData.m_RewardType, aQuestData.m_RewardAmount);
                break;
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);
    }

    /// <summary>
    /// For each of the 11 knight types (0 to 10, cast to EKnightType), builds stats from knight
    /// progression and scales the rewarded stat by 1 + amount. For example, 0.1 on an AttackPower
    /// of 50 gives (int)(1.1 × 50) = 55. Integer stats are truncated.
    /// </summary>
    private void SetCharacterStats(ERewardType aRewardType, float aRewardAmount)
    {
        for (int i = 0; i < 11; ++i)
        {
            EKnightType knightType = (EKnightType)i;
            CharacterStats characterStats = new CharacterStats();
            MonoSingleton<ProgressionManager>.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(characterStats, knightType);

            switch (aRewardType)
            {
                case ERewardType.REWARD_DAMAGE:
                    characterStats.AttackPower = (int)((1f + aRewardAmount) * characterStats.AttackPower);
                    break;
                case ERewardType.REWARD_HEALTH:
                    characterStats.MaxHP = (int)((1f + aRewardAmount) * characterStats.MaxHP);
                    break;
                case ERewardType.REWARD_SPEED:
                    // Float stats such as speed and critical chance are multiplied without
                    // truncation.
                    characterStats.Speed *= (1f + aRewardAmount);
                    break;
                case ERewardType.REWARD_LUCK:
                    characterStats.CriticalChance *= (1f + aRewardAmount);
                    break;
                case ERewardType.REWARD_DEFENSE:
                    characterStats.Defense = (int)((1 + aRewardAmount) * characterStats.Defense);
                    break;
            }
        }
    }

    /// <summary>
    /// Lets the reward popup's dialog-done event for a new power open the power collection. If the
    /// popup isn't found, nothing is subscribed.
    /// </summary>
    private void AddRewardScreenOnDialogEventDone()
    {
        RewardScreen aRewardScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.RewardPopup).m_Screen) as RewardScreen;
        if (aRewardScreen != null)
        {
            aRewardScreen.OnDialogDoneForPowerReward += PlayUnlockSequence;
        }
    }
    /// <summary>
    /// Removing a handler that was never added does nothing for a C# event, so Pool can call this
    /// every time.
    /// </summary>
    private void DeleteRewardScreenOnDialogEventDone()
    {
        RewardScreen aRewardScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.RewardPopup).m_Screen) as RewardScreen;
        if (aRewardScreen != null)
        {
            aRewardScreen.OnDialogDoneForPowerReward -= PlayUnlockSequence;
        }
    }

    /// <summary>
    /// Unsubscribes itself first so it runs once. It then records the new power for
    /// PowerSelectorManager and loads the PowerCollection scene with its screen.
    /// </summary>
    private void PlayUnlockSequence(EPower aNewPower)
    {
        DeleteRewardScreenOnDialogEventDone();

        PowerSelectorManager.PowerUnlocked = aNewPower;

        ScreenInfo screen = new ScreenInfo(EScreen.PowerCollectionScreen);
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerCollection, true, screen);
    }

    /// <summary>
    /// The popup receives, in order: the quest name text, the amount as a string, the reward type,
    /// an empty string, the new power and the reward colour. The subscription for a new-power
    /// unlock is made only after the popup coroutine finishes.
    /// </summary>
    private IEnumerator WaitingTimePopupPop(PowerQuestData aQuestData)
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("OpenChest");
        yield return MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.RewardPopup, new object[] { aQuestData.m_NameLocID.Text, aQuestData.m_RewardAmount.ToString(), aQuestData.m_RewardType, string.Empty, aQuestData.m_NewPowerReward, aQuestData.m_RewardColor });

        if (aQuestData.m_RewardType == ERewardType.REWARD_NEW_POWER)
        {
            AddRewardScreenOnDialogEventDone();
        }

        // WaitForSeconds uses scaled time, so a time scale of 0 holds the celebration and the
        // opened chest back.
        yield return new WaitForSeconds(1.0f);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Celebration_SFX");
        SetChestOpened();
    }

    /// <summary>
    /// Also used by UpdateQuestStatus for quests that were already claimed.
    /// </summary>
    public void SetChestOpened()
    {
        m_Chest.GetComponent<Animator>().StopPlayback();
		m_Chest.SetActive(false);
		m_ChestOpened.SetActive(true);
    }

    /// <summary>
    /// Converts a fraction to a truncated percentage. For example, 0.25 gives "+25", and any
    /// fractional percent is dropped.
    /// </summary>
    private string FormatStatsGained(float aAmount)
    {
        return String.Format(STATS_GAINED_FORMAT, (int)(aAmount * 100));
    }
}
