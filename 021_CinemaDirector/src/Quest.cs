/*
 * Displays one quest entry in a snapping scroll list: SetContent fills labels, reward and progress
 * from a QuestData, and Animator triggers drive its in, completed and claimed states. A claim
 * grants non-Own rewards at once, marks the data owned, saves and shows the reward popup from a
 * coroutine, while GivePowerReward later grants the saved power. Once the popup stage is reached,
 * Update polls each frame until the RewardPopup screen is gone and then plays the claimed
 * animation. A static blocker flag shared by every Quest refuses a new claim while one is pending,
 * and OnBlockerCallback reports each change to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BelmeZa;

public class Quest : SnapingScrollListItem
{
    public GameObject m_QuestPowersContainer = null;
    public GameObject m_QuestDescriptionContainer = null;
    public GameObject m_OwnQuestYellowPanel = null;
    public GameObject m_OwnQuestYellowLight = null;
    public GameObject m_QuestLight = null;
    public GameObject m_IconMemoryBitReward = null;
    public GameObject m_PowerRewardContainer = null;
    public ImageIgloo m_BackgroundImage = null;
    public GenericPowerIcon m_PowerIcon = null;
    public GameObject m_NextButton = null;
    public TMPro.TextMeshProUGUI m_QuestTitle = null;
    public TMPro.TextMeshProUGUI m_QuestDescription = null;
    public TMPro.TextMeshProUGUI m_QuestCompletionCount = null;
    public TMPro.TextMeshProUGUI m_QuestObjectiveCount = null;
    public TMPro.TextMeshProUGUI m_RewardQuantity = null;
    public ImageIgloo m_QuestTypeImage = null;
    public SliderIgloo m_ProgressionSlider = null;    
    public Animator m_Animator = null;
    public RectTransform m_ClaimBtnSize = null;
	public GameObject[] m_PowerSlotContainer = null;

    /// <summary>
    /// Set by OnChangeButtonClick when the player swaps this quest out, and cleared by every
    /// SetContent call.
    /// </summary>
    public bool m_ChangingIncompleteQuest = false;

    /// <summary>
    /// Used as an Animator bool parameter: SetContent clears it and SetProgressionContent sets it
    /// once progress reaches the objective.
    /// </summary>
    private const string QUEST_COMPLETED_TRIGGER = "IsCompleted";

    private const string YELLOW_BACKGROUND = "UiPanel02Yellow_Ui";

    private EQuestType m_QuestType;
    private QuestData m_QuestData = null;

    private ERewardType m_RewardType;
    private EPower m_PowerReward;
    /// <summary>
    /// Copied from m_PowerReward at claim time, so a later SetContent that rewrites m_PowerReward
    /// does not change what GivePowerReward grants.
    /// </summary>
    private EPower m_LastPowerReward;
    private int m_MemoryBitReward;

    /// <summary>
    /// Set on every claim and cleared by GivePowerReward, so the saved power is granted at most
    /// once per claim.
    /// </summary>
    private bool m_ProcessOwnRewardQuest = false;
    /// <summary>
    /// Set when the reward popup stage is reached; Update then waits for the popup to close, and
    /// OnApplicationQuit removes the quest if it is still set.
    /// </summary>
    private bool m_ReadyToProcessQuestSwitch = false;

    private const string QUEST_IN_TRIGGER = "In";
    private const string QUEST_COMPLETED_NOMORE_QUEST = "IsCompleted(NoMoreQuest)";
    private const string QUEST_CLAIMED_TRIGGER = "IsClaimed(Out)";

    /// <summary>
    /// Cached by SetProgressionContent and returned by IsCompleted; it needs an objective count
    /// above zero.
    /// </summary>
    private bool m_QuestCompleted = false;

    [HideInInspector]
    public System.Action<bool> OnBlockerCallback = null;

    /// <summary>
    /// Invoked with this quest by SetProgressionContent when the quest is complete during the
    /// ClickClaimQuest onboarding step.
    /// </summary>
    public System.Action<Quest> OnTutorialArrowShown;

    public Quest()
        : base()
    {

    }

    public QuestData QuestData
    {
        get { return m_QuestData; }
    }

    public void Show()
    {
        m_Animator.SetTrigger(QUEST_IN_TRIGGER);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("QuestAppear_SFX", 1.0f, 0);
    }

    /// <summary>
    /// Used when a quest type has nothing left to offer; both content containers are hidden
    /// whatever the type.
    /// </summary>
    public void SetCompleted()
    {
        m_Animator.SetTrigger(QUEST_COMPLETED_NOMORE_QUEST);
        m_QuestPowersContainer.SetActive(false);
        m_QuestDescriptionContainer.SetActive(false);
    }

    private void SetClaimed()
    {
        m_Animator.SetTrigger(QUEST_CLAIMED_TRIGGER);
    }

    /// <summary>
    /// Both flags are reset first so a reused list item does not keep the previous quest's change
    /// or completed state. With null data only the title and type image are set and the description
    /// is cleared; reward and progress are not touched.
    /// </summary>
    public void SetContent(EQuestType aQuestType, QuestData aQuestData)
    {
        m_ChangingIncompleteQuest = false;
        m_Animator.SetBool(QUEST_COMPLETED_TRIGGER, false);
        m_QuestType = aQuestType;
        m_QuestData = aQuestData;

        SetLabelAndImageContent();

        if (m_QuestData != null)
        {
            SetReward();
            SetProgressionContent(aQuestType);
            SetSpecificContent(aQuestType);
        }
        else
        {
            m_QuestDescription.text = string.Empty;
        }
    }

    public void GivePowerReward()
    {
        // The shared blocker is cleared even when no claim is pending.
        ShowBlocker(false);
        if (m_ProcessOwnRewardQuest)
        {
            m_ProcessOwnRewardQuest = false;
            // The power is the one saved when the claim was clicked.
            if (m_LastPowerReward != EPower.NONE)
            {
                ((LongTermQuestData)m_QuestData).GiveReward(m_LastPowerReward);
            }
        }
    }

    /// <summary>
    /// The description set here is a format template that SetProgressionContent fills in later, so
    /// this must run before it. Collect quests show the power slots container, every other type
    /// shows the description container.
    /// </summary>
    private void SetLabelAndImageContent()
    {
        m_QuestTitle.text = MonoSingleton<QuestManager>.Instance.GetQuestTitleText(m_QuestType);
        m_QuestDescription.text = MonoSingleton<QuestManager>.Instance.GetQuestDescriptionText(m_QuestType);

        m_QuestTypeImage.ChangeSprite(MonoSingleton<QuestManager>.Instance.GetQuestTypeImageName(m_QuestType));

        bool lIsCollectQuest = m_QuestType == EQuestType.Collect;
        m_QuestPowersContainer.SetActive(lIsCollectQuest);
        m_QuestDescriptionContainer.SetActive(!lIsCollectQuest);
    }

    /// <summary>
    /// Own quests show the power reward on a yellow panel and light; other types show the
    /// memory-bit quantity and icon. The reward type starts as memory bits and switches to a new
    /// power only for Own quests.
    /// </summary>
    private void SetReward()
    {
        bool lIsOwnQuest = (m_QuestType == EQuestType.Own);

        m_OwnQuestYellowPanel.SetActive(lIsOwnQuest);
        m_OwnQuestYellowLight.SetActive(lIsOwnQuest);

        m_QuestLight.SetActive(!lIsOwnQuest);

        m_PowerRewardContainer.SetActive(lIsOwnQuest);
        m_RewardQuantity.gameObject.SetActive(!lIsOwnQuest);
        m_IconMemoryBitReward.SetActive(!lIsOwnQuest);

        m_PowerReward = m_QuestData.GetPowerRewardValue();
        m_MemoryBitReward = m_QuestData.GetMemoryBitRewardValue();
        m_RewardType = ERewardType.REWARD_MEMORY_BITS;
        m_RewardQuantity.text = m_MemoryBitReward.ToString();

        if (lIsOwnQuest)
        {
            m_RewardType = ERewardType.REWARD_NEW_POWER;
            m_BackgroundImage.ChangeSprite(YELLOW_BACKGROUND);
            m_PowerIcon.SetPower(m_PowerReward, false, false);
        }
    }

    /// <summary>
    /// Example: 3 of 5 gives a slider value of 0.6 and an incomplete quest; 5 of 5 marks it
    /// complete and sets the completed Animator bool.
    /// </summary>
    private void SetProgressionContent(EQuestType aQuestType)
    {
        int lProgression = m_QuestData.GetCurrentProgression();
        int lObjectiveCount = m_QuestData.GetObjectiveCount();

        // Set progression slider
        float value = lProgression / (float)lObjectiveCount;
        // Zero progress over a zero objective gives 0/0, which is NaN; the slider then shows
        // empty.
        if (float.IsNaN(value))
        {
            value = 0.0f;
        }
        m_ProgressionSlider.value = value;
        m_QuestCompleted = lProgression >= lObjectiveCount && lObjectiveCount > 0;

        if (m_QuestCompleted)
        {
            m_Animator.SetBool(QUEST_COMPLETED_TRIGGER, true);
            if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickClaimQuest &&
                OnTutorialArrowShown != null)
            {
                OnTutorialArrowShown.Invoke(this);
            }
        }

        // The next button is only turned on here, for Collect quests that are not yet complete.
        if (!m_QuestCompleted && aQuestType == EQuestType.Collect)
        {
            m_NextButton.SetActive(true);
        }

        // Clamped for display only, after the completion check: 7 collected of 5 shows as 5 of 5.
        if (lProgression > lObjectiveCount)
        {
            lProgression = lObjectiveCount;
        }

        m_QuestCompletionCount.text = lProgression.ToString(); // set the number of powers already collected.
        m_QuestObjectiveCount.text = lObjectiveCount.ToString(); // set the number of powers needed to win the quest.

        // lIsShareQuest holds the Master test and selects MasteryQuestData; lIsMasteryQuest holds
        // the Share test and selects ShareQuestData, so each cast matches the quest's type.
        bool lIsShareQuest = m_QuestType == EQuestType.Master;
        bool lIsMasteryQuest = m_QuestType == EQuestType.Share;
        if (lIsShareQuest || lIsMasteryQuest)
        {
            EPowerColor lPowerColor = lIsShareQuest ? ((MasteryQuestData)m_QuestData).m_PowerColor : ((ShareQuestData)m_QuestData).m_PowerColor;

            string lColorString;
            // The plural colour word is used for counts above one, e.g. an objective of 3 takes
            // the plural and 1 the singular.
            if (lObjectiveCount > 1)
            {
                lColorString = PowerUtil.GetColorPluralStringFromTranslation(lPowerColor);
            }
            else
            {
                lColorString = PowerUtil.GetColorStringFromTranslation(lPowerColor);
            }

            // {0} takes the objective count and {1} the colour word. This formats the text in
            // place, so it relies on SetLabelAndImageContent having reset the template earlier in
            // the same SetContent call.
            m_QuestDescription.text = string.Format(m_QuestDescription.text, lObjectiveCount.ToString(), lColorString);
        }
        else
        {
            m_QuestDescription.text = string.Format(m_QuestDescription.text, lObjectiveCount.ToString());
        }
    }

    private void SetSpecificContent(EQuestType aQuestType)
    {
        switch (aQuestType)
        {
            case EQuestType.Collect:
                SetCollectQuestContent();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills slots in order and hides the rest: with 2 required powers and 4 slot objects, slots 0
    /// and 1 show a power and slots 2 and 3 are hidden.
    /// </summary>
    private void SetCollectQuestContent()
    {
        CollectPowerQuestData lQuestData = (CollectPowerQuestData)m_QuestData;
        EPowerSelector[] lPowerRequired = lQuestData.m_PowerRequired;
        int lPowerEnumNumber = lPowerRequired.Length;
        for (int lSlotIndex = 0; lSlotIndex < m_PowerSlotContainer.Length; lSlotIndex++)
        {
            GameObject lQuestPowerSlot = m_PowerSlotContainer[lSlotIndex];

            if (lSlotIndex < lPowerEnumNumber)
            {
                lQuestPowerSlot.SetActive(true);
                lQuestPowerSlot.GetComponent<QuestPowerIcon>().SetPower(lPowerRequired[lSlotIndex].m_EnumValue, false, false);
            }
            else
            {
                lQuestPowerSlot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Because m_Blocker is static, a claim on any Quest blocks claims on every other Quest until
    /// GivePowerReward clears it.
    /// </summary>
    public void OnClaimButtonClick()
    {
        if (m_Blocker)
        {
            return;
        }

        ShowBlocker(true);

        // During the claim onboarding step the quest menu's close button is enabled again, since
        // Show disabled it until a quest was claimed.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickClaimQuest)
        {
            QuestMenu lQuestMenu = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.QuestMenu].m_Screen) as QuestMenu;
            if (lQuestMenu != null)
            {
                lQuestMenu.ActivateCloseButton(true);
            }
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }

        MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("QuestClaim_SFX", 1.0f, 0);

        // Own quests grant their power later through GivePowerReward, using the power saved below.
        if (m_QuestType != EQuestType.Own)
        {
            m_QuestData.GiveReward();
        }
        // Marked owned before the save below, so the saved game records the claim.
        m_QuestData.m_IsOwned = true;

        m_ProcessOwnRewardQuest = true;
        m_LastPowerReward = m_PowerReward;

		AnalyticsManager.ProgressionAnalytics.LogQuestLineByType(m_QuestType);

        MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);

        // The popup coroutine runs on the CoroutineManager singleton, not on this component.
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitingTimeRewardPopupPop(m_MemoryBitReward, m_PowerReward));
    }

    /// <summary>
    /// Plays the same out animation as a claim but grants nothing; the flag tells a later step that
    /// this is a swap.
    /// </summary>
    public void OnChangeButtonClick()
    {
        m_ChangingIncompleteQuest = true;
        m_Animator.SetTrigger(QUEST_CLAIMED_TRIGGER);
    }

    /// <summary>
    /// Waits for the reward popup screen to be shown; a claim with no power reward sets
    /// QuestManager's switching flag, and Own quests also play the unlocked power's callout.
    /// </summary>
    private IEnumerator WaitingTimeRewardPopupPop(int aMemoryBitsValue, EPower aPowerReward)
    {
        yield return MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.RewardPopup, new object[] { null, aMemoryBitsValue, m_RewardType, string.Empty, aPowerReward, ERewardColor.Silver });
        if (aPowerReward == EPower.NONE)
        {
            MonoSingleton<QuestManager>.Instance.m_IsSwitchingQuest = true;
        }

        m_ReadyToProcessQuestSwitch = true;
        if (m_QuestType == EQuestType.Own)
        {
            PlayUnlockPowerVO(aPowerReward);
        }
    }
    private void PlayUnlockPowerVO(EPower aPowerReward)
    {
        MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(aPowerReward);
    }

    /// <summary>
    /// Polls while a claim is pending: once GetScreen no longer finds the RewardPopup screen, the
    /// claimed animation plays and polling stops.
    /// </summary>
    private void Update()
    {
        if(m_ReadyToProcessQuestSwitch)
        {
            RewardScreen lMemoryBitsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.RewardPopup).m_Screen) as RewardScreen;
            if (lMemoryBitsPopup == null)
            {
                SetClaimed();
                m_ReadyToProcessQuestSwitch = false;
            }
        }
    }

    /// <summary>
    /// aIndex must be a valid index into m_PowerSlotContainer and is passed on to that slot's icon.
    /// </summary>
    public void OnQuestPowerClick(int aIndex)
    {
        GameObject lQuestPowerSlot = m_PowerSlotContainer[aIndex];
        lQuestPowerSlot.GetComponent<QuestPowerIcon>().OnQuestPowerClick(aIndex);
    }

    /// <summary>
    /// Marks the data as no longer displayed and cancels any pending claim polling before
    /// QuestManager removes this item.
    /// </summary>
    public void RemoveQuest()
    {
        m_QuestData.m_IsDisplayed = false;
        m_ReadyToProcessQuestSwitch = false;
        MonoSingleton<QuestManager>.Instance.RemoveQuest(this, m_QuestType);
    }

    public void ChangeQuest()
    {
        m_ReadyToProcessQuestSwitch = false;
        MonoSingleton<QuestManager>.Instance.ChangeQuest(this);
    }

    /// <summary>
    /// If the claim reached the popup stage but the quest was not yet removed or changed, it is
    /// removed before exit.
    /// </summary>
    void OnApplicationQuit()
    {
        if (m_ReadyToProcessQuestSwitch)
        {
            RemoveQuest();
        }
    }

    private void ShowBlocker(bool aShow)
    {
        m_Blocker = aShow;
        if (OnBlockerCallback != null)
        {
            OnBlockerCallback(aShow);
        }
    }

    public bool IsCompleted()
    {
        return m_QuestCompleted;
    }

    /// <summary>
    /// Static, so a single flag is shared by every Quest instance for as long as the application
    /// runs.
    /// </summary>
    static bool m_Blocker = false;
}
