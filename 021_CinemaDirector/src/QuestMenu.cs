/*
 * Shows the quest menu as a scroll list of four Quest items, one per quest type: Collect, Master
 * and Share sorted by progress, with Own placed first unless every Own quest is finished, in which
 * case it goes last. Awake builds the items and the order once; each Show fills the items from
 * QuestManager, and Update then reveals them one at a time before enabling scrolling only when
 * more items exist than the screen fits. Quest items report their claim blocker through
 * QuestBlockerCallback, and HideScreen refuses to close while that flag is set or the close button
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class QuestMenu : UIScreen
{
    public SnapingScrollList m_ScrollList = null;
    public GameObject m_ScrollBar = null;
    public GameObject m_PowerHuntPanel = null;
    public ButtonIgloo m_CloseButton = null;

    /// <summary>
    /// Filled with four scroll list items; item i shows the quest type at index i of
    /// m_QuestOrderList.
    /// </summary>
    private List<GameObject> m_QuestInList;

    private List<EQuestType> m_QuestOrderList;

    /// <summary>
    /// Reveal state read by Update: m_DisplayReady gates it, m_DisplayQuestIndex counts items
    /// already shown and m_DisplayTime times the gap between them.
    /// </summary>
    private bool m_DisplayReady = false;
    private int m_DisplayQuestIndex = 0;
    private float m_DisplayTime = 0.0f;

    private bool m_MenuFinishedLoading = false;

    private bool m_QuestBlocker = false;

    private int m_MaxNumberOfQuestsDisplayed = 0;

    public QuestMenu()
        : base()
    {

    }

    public void Awake()
    {
        m_DisplayReady = false;
        m_DisplayQuestIndex = 0;
        m_DisplayTime = 0.0f;

        EDeviceAspectRatio lRatio = DeviceUtil.GetDeviceAspectRatio();

        // Narrower screens fit fewer items: 4:3 and 3:2 fit 3, every other ratio fits 4.
        m_MaxNumberOfQuestsDisplayed = (lRatio == EDeviceAspectRatio.Ratio_4_3 || lRatio == EDeviceAspectRatio.Ratio_3_2) ? 3 : 4;

        InitializeQuestMenu();
    }

    /// <summary>
    /// Items are filled and the reveal restarts before the base intro runs.
    /// </summary>
    public override Coroutine StartIntro()
    {
        Show();
        return base.StartIntro();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        AnalyticsManager.ScreenAnalytics.StartLogQuestScreenEvent();
        // Resetting the index makes Update reveal every item again on each Show.
        m_DisplayQuestIndex = 0;
        m_MenuFinishedLoading = false;

        SetQuests();

        StartCoroutine(AutoSelectFirstQuest());

        MonoSingleton<InputManager>.Instance.RegisterBackButton(Hide);

        // During the claim onboarding step the close button is disabled while a completed quest
        // waits to be claimed; with nothing to claim, the step is completed at once.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickClaimQuest)
        {
            if (GetNumberOfClaimableQuests() > 0)
            {
                ActivateCloseButton(false);
            }
            else
            {
                MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            }
        }
    }

    /// <summary>
    /// Counts items whose quest reports completion, used only by the onboarding check in Show.
    /// </summary>
    private int GetNumberOfClaimableQuests()
    {
        int lNumberOfClaimableQuests = 0;
        for (int lQuestIndex = 0; lQuestIndex < m_QuestInList.Count; ++lQuestIndex)
        {
            Quest lQuest = m_QuestInList[lQuestIndex].GetComponent<Quest>();
            if (lQuest && lQuest.IsCompleted())
            {
                ++lNumberOfClaimableQuests;
            }
        }
        return lNumberOfClaimableQuests;
    }

    private void InitializeQuestMenu()
    {
        m_QuestInList = new List<GameObject>();       

		m_QuestInList = m_ScrollList.AddElements(4, EFX.QUEST);

        m_QuestOrderList = new List<EQuestType>() { EQuestType.Collect, EQuestType.Master, EQuestType.Share };

        // Preparing the quest menu
        MonoSingleton<QuestManager>.Instance.Initialize();

        // Sort the quest list from the closest to completion to the furthest
        m_QuestOrderList.Sort(CompareQuestProgression);

        // Add the Own quest in the last place if everything's finished otherwise in the first place
        int lOwnQuestIndex = MonoSingleton<QuestManager>.Instance.IsEveryQuestFinishedByType(EQuestType.Own) ? m_QuestOrderList.Count : 0;
        m_QuestOrderList.Insert(lOwnQuestIndex, EQuestType.Own);

        m_DisplayReady = true;
    }

    /// <summary>
    /// A type with no quest left shows an empty, completed item; any other type shows its currently
    /// displayed quest, or a new one from QuestManager when none is displayed.
    /// </summary>
    private void SetQuests()
    {
        bool lNotfinish = true;
        for (int i = 0; i < m_QuestOrderList.Count ; ++i)
        {       
            EQuestType lQuestType = m_QuestOrderList[i];     
			bool QuestIsNotProposed = MonoSingleton<QuestManager>.Instance.IsEveryQuestFinishedByType(lQuestType);
            
            // If a quest is complete set the content indicate that the quest is complete and make it non claimable and non changable
            if (QuestIsNotProposed)
            {
                Quest lQuest = m_QuestInList[i].GetComponent<Quest>();
                lQuest.SetContent(lQuestType, null);
                lQuest.SetCompleted();
            }
            // Otherwise, set the current quest content and set it claimable/changable
            else
            {
                if(lNotfinish)
                {
                    lNotfinish = false;
                }
                QuestData lCurrentDisplayedQuestData = MonoSingleton<QuestManager>.Instance.GetCurrentDisplayedQuestDataByType(lQuestType);
                if (lCurrentDisplayedQuestData == null)
                {
                    lCurrentDisplayedQuestData = MonoSingleton<QuestManager>.Instance.GetNewQuestByType(lQuestType);
                }

                Quest lQuest = m_QuestInList[i].GetComponent<Quest>();
                lQuest.OnBlockerCallback += QuestBlockerCallback;
                // The arrow callback is attached before SetContent, because SetContent invokes it
                // when the quest is already complete.
                SetTutorialArrow(lQuest);
                lQuest.SetContent(lQuestType, lCurrentDisplayedQuestData);
                // GetNewQuestByType may yield null, so the displayed flag is only set on real
                // data.
                if (lCurrentDisplayedQuestData != null)
                {
                    lCurrentDisplayedQuestData.m_IsDisplayed = true;
                }

                // lNotfinish is already false at this point, so the power hunt panel is shown
                // whenever the Collect type still has a quest.
                if (lQuestType == EQuestType.Collect)
                {
                    SetPowerHuntButton(lNotfinish);
                }
            }
        }
    }

    /// <summary>
    /// Existing subscribers are cleared before adding, so only ShowTutorialArrow is attached.
    /// </summary>
    private void SetTutorialArrow(Quest aQuest)
    {
        if (aQuest.OnTutorialArrowShown != null)
        {
            aQuest.OnTutorialArrowShown = null;
        }
        aQuest.OnTutorialArrowShown += ShowTutorialArrow;
    }

    /// <summary>
    /// Unsubscribes itself so the arrow shows at most once per SetTutorialArrow, pointing down at
    /// the claim button through the first screen camera.
    /// </summary>
    private void ShowTutorialArrow(Quest aQuest)
    {
        if (aQuest != null)
        {
            aQuest.OnTutorialArrowShown -= ShowTutorialArrow;
            MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(aQuest.m_ClaimBtnSize, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }
    }

    private void SetPowerHuntButton(bool aAllQuestsFinish)
    {
            m_PowerHuntPanel.SetActive(!aAllQuestsFinish);
    }

    /// <summary>
    /// Sorts by progress ratio, highest first, with null data counted as 0. Example: 0.8 against
    /// 0.5 gives (0.5 - 0.8) * 100 = -30, so the first type goes first; differences under 0.01
    /// truncate to 0 and count as equal.
    /// </summary>
    private int CompareQuestProgression(EQuestType aQ1, EQuestType aQ2)
    {
        QuestData lQuestData1 = MonoSingleton<QuestManager>.Instance.GetCurrentDisplayedQuestDataByType(aQ1);
        QuestData lQuestData2 = MonoSingleton<QuestManager>.Instance.GetCurrentDisplayedQuestDataByType(aQ2);

        float lQuestProgression1 = lQuestData1 == null ? 0 : (lQuestData1.GetCurrentProgression() / (float)lQuestData1.GetObjectiveCount()) ;
        float lQuestProgression2 = lQuestData2 == null ? 0 : (lQuestData2.GetCurrentProgression() / (float)lQuestData2.GetObjectiveCount());
        return (int)((lQuestProgression2 - lQuestProgression1) * 100);
    }

    public void Update()
    {
        if (!m_DisplayReady)
        {
            return;
        }

        // The literal 4 is the item count from InitializeQuestMenu; scrolling is enabled only when
        // 4 exceeds the fitting count, i.e. on 4:3 and 3:2 screens.
        if (m_DisplayQuestIndex >= 4)
        {
            if (!m_MenuFinishedLoading)
            {
                m_ScrollList.m_ScrollRect.enabled = m_DisplayQuestIndex > m_MaxNumberOfQuestsDisplayed;
                m_ScrollBar.SetActive(m_ScrollList.m_ScrollRect.enabled);
                m_MenuFinishedLoading = true;
            }
            return;
        }

        // At most one item appears per elapsed offset: with an offset of 0.2 s, items show at
        // about 0.2, 0.4, 0.6 and 0.8 s.
        m_DisplayTime += Time.deltaTime;

        if (m_DisplayTime >= MonoSingleton<QuestManager>.Instance.m_QuestTimeOffset)
        {
            m_DisplayTime = 0.0f;

            m_QuestInList[m_DisplayQuestIndex].GetComponent<Quest>().Show();

            ++m_DisplayQuestIndex;
        }
    }

	public void ActivateCloseButton(bool aActivate)
	{
		m_CloseButton.interactable = aActivate;
	}

	private IEnumerator AutoSelectFirstQuest()
	{
		// The scroll to the first item waits until the end of the frame instead of running
		// immediately.
		yield return new WaitForEndOfFrame();
		m_ScrollList.GoTo(0, true);
	}

    /// <summary>
    /// Closes without the onboarding power reward popup that Hide may add.
    /// </summary>
    public void HideWithoutPopup()
    {
        HideScreen();
    }

    private void HideScreen()
    {
        // A disabled close button or a pending claim blocks closing, and the forbidden back popup
        // is shown instead.
        if (!m_CloseButton.interactable || m_QuestBlocker)
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
            return;
        }

        AnalyticsManager.ScreenAnalytics.EndLogQuestScreenEvent();
        
        // The world map HUD icon is refreshed only when no quest notification remains.
        if (!MonoSingleton<QuestManager>.Instance.HasNotifIcon())
        {
            WorldMapHUD lMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
            lMapHUD.RefreshIcon();
        }

        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);

        MonoSingleton<QuestManager>.Instance.RemoveToolTip();

        // Saved before the screen is deactivated and its popup hidden.
        MonoSingleton<SaveManager>.Instance.SaveGameData();

        this.gameObject.SetActive(false);
        MonoSingleton<PopupManagerGame>.Instance.HidePopup(EScreen.QuestMenu, this);
    }

    public void Hide()
    {
        HideScreen();

        // Power Reward screen from quest completion is only shown during first cutscene, so we show it after the tutorial.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_5)
        {
            if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RAVAGING_ROT) ||
                !ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.BLAZING_BURN) ||
                !ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.COLLAPSING_CRUMBLE) ||
                !ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RELENTLESS_RUST))
            {
                MonoSingleton<PopupManagerGame>.Instance.ShowTVPowerRewardPopup();
            }
        }
    }

    /// <summary>
    /// Unregisters Hide in case the menu is destroyed without being closed.
    /// </summary>
    void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        base.OnDestroy();
    }

    /// <summary>
    /// Receives each Quest's blocker state through OnBlockerCallback.
    /// </summary>
    private void QuestBlockerCallback(bool aBlocked)
    {
        m_QuestBlocker = aBlocked;
    }
}
