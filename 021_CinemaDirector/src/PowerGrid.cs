/*
 * Shows the player's powers as a paged grid of 16 reusable icons, with one tab per power color
 * plus a tab stored under EPowerColor.NONE that lists all powers or only Merlok powers.
 * InitialSetup must run first: it builds the color-to-tab map and fills each tab's power list, and
 * the loading coroutine, paging and CurrentTab all read that map. StartLoadPowersCoroutine creates
 * the icons, draws the first page, waits for sprites, sets icon states and navigation, then raises
 * OnPowerGridFinishedLoading, which runs SetupInitialPage once to start any pending unlock
 * sequence. Paging works by writing a wanted color and page and letting LoadNextPage apply them.
 * Unlock and mastery sequences are coroutines that lock navigation and set flags until they
 * finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using BelmeZa;
using System;
using I2.Loc;
using System.Linq;

/// <summary>
/// Base grid behaviour; the virtual members (state updates, page filling, unlock wait, skip filter)
/// let subclasses such as PowerSelectorGrid change how icons are filled and drawn.
/// </summary>
public class PowerGrid : MonoBehaviour
{
    /// <summary>
    /// When true, the NONE tab holds only Merlok powers and shows exactly one power per page
    /// through m_MerlockPowerDisplay, so a page index there is a list index. When false, the NONE
    /// tab holds every power in pages of NB_POWER_BY_PAGE.
    /// </summary>
    public bool m_DisplayMerlockPowerTab = false;
	
    /// <summary>
    /// Filled in InitialSetup with all six keys. A value may be null when its tab is not assigned,
    /// so most loops check for null before use.
    /// </summary>
    protected Dictionary<EPowerColor, PowerGridTab> m_TabByColor = new Dictionary<EPowerColor, PowerGridTab>();

    public MerlockPowerDisplay m_MerlockPowerDisplay;

    public PowerCollectionInfoIcon m_PowerIcon;
    public PowerCollectionMasteryPopup m_PowerMasteryPopup;

    public PowerGridTab m_AllPowersTab;
    public PowerGridTab m_BluePowerTab;
    public PowerGridTab m_RedPowerTab;
    public PowerGridTab m_WhitePowerTab;
    public PowerGridTab m_GreenPowerTab;
    public PowerGridTab m_YellowPowerTab;
    public PowerInfoPanel m_powerInfoPanel;
	public GameObject m_PreviousPageNotifIcon;
	public GameObject m_NextPageNotifIcon;
	public ButtonIgloo NextPageButton;
    public ButtonIgloo PrevPageButton;
    public PageDotsDisplayer m_PageDisplayer;
	public TextMeshProUGUI m_TabTitleText;
    protected Vector3 mInitialScrollViewPosRight;

	/// <summary>
	/// Sound banks that LoadPowerVO loaded itself. Destroy unloads every entry, then clears the
	/// list.
	/// </summary>
	private List<RData> mPowerSoundBankToUnload = new List<RData>();
	public const string RESCAN_STAR_SFX = "Rescan_Star_SFX";
    #region Private
	/// <summary>
	/// The highlighted power. Before it changes, the old icon is passed to UpdatePowerIconState so
	/// its highlight is replaced by a locked or available state.
	/// </summary>
	protected EPower mPowerSelected = EPower.NONE;
    protected float mScrollContainerWidth = 0;
	private PlayingFX m_MasterAnimatedStar;
	private GenericPowerData m_MasterAnimatedPowerData;
    private bool m_IsMasteryAnimationInProgress = false;
    #endregion

    public bool m_IsInUnlockSequence = false;

    public event Action OnPowerGridFinishedLoading;
    public event Action<PowerIcon> OnPowerSelected;
    public event Action ForceOpenPanel;
    public event Action LockAllNavigation;
    public event Action UnlockAllNavigation;

	public TextMeshProUGUI m_PageNumberLabel;

	public GameObject m_PowerIconPrefab;
	/// <summary>
	/// The same 16 icons are reused for every page. Entries stay null until
	/// InstantiatePowerIconsCoroutine runs, and most methods index all 16 without checking for
	/// null.
	/// </summary>
	protected PowerIconCollection[] m_PowerIconArray = new PowerIconCollection[NB_POWER_BY_PAGE];

	public Transform m_PowerIconTransform;

	/// <summary>
	/// The color and page now on screen. m_WantedColor and m_WantedPage are the target for the next
	/// LoadNextPage call.
	/// </summary>
	protected EPowerColor m_ColorSelected; 
	protected EPowerColor m_WantedColor = EPowerColor.YELLOW; 
	/// <summary>
	/// Starts at -1, so the first LoadNextPage always differs from the wanted page 0 and draws a
	/// page, which opens the yellow tab by default.
	/// </summary>
	private int m_PageSelected = -1;
	private int m_WantedPage = 0;
	/// <summary>
	/// Read through IsNavigationLocked. UpdatePageButtons and SetButtonsInteractable keep the page
	/// buttons disabled while it is true.
	/// </summary>
	private bool m_IsNavigationLocked = false;

	/// <summary>
	/// Also the size of m_PowerIconArray. A power's page in a colored tab is its list index divided
	/// by this value, so index 35 is on page 2.
	/// </summary>
	public const int NB_POWER_BY_PAGE = 16;

	private const string POWER_MASTER_STAR_ANIMATION_SFX = "PowerMasteryStarAnimation";
	private const string POWER_MASTER_FAMILY_UPGRADE_LEVEL_SFX = "PowerMasteryFamilyUpgradeLevel";
	private const string POWER_MASTER_WAVE_ANIMATION_SFX = "PowerMasteryWaveAnimation";
	private const string POWER_MASTER_LEVELUP_CELEBRATION_SFX = "PowerMasteryLevelUpCelebration";
	private const string ALL_POWERS_CATEGORY = "PowerCollection/Title/AllPowersCategory";
	private const string MERLOK_POWERS_CATEGORY = "2018/PowerCollection/MerlokPowers";
	private const string YELLOW_POWERS_CATEGORY = "PowerCollection/Title/YellowCategory";
	private const string WHITE_POWERS_CATEGORY = "PowerCollection/Title/WhiteCategory";
	private const string RED_POWERS_CATEGORY = "PowerCollection/Title/RedCategory";
	private const string GREEN_POWERS_CATEGORY = "PowerCollection/Title/GreenCategory";
	private const string BLUE_POWERS_CATEGORY = "PowerCollection/Title/BlueCategory";

	/// <summary>
	/// PlayUnlockAnimation activates one of these. WaitForUnlockedFinish hides all three once the
	/// icon's unlock animation ends.
	/// </summary>
	[Header("Scan FX")]
	public GameObject normalScanFx;
	public GameObject forbiddenScanFx;
	public GameObject merlokScanFx;

	/// <summary>
	/// Maps each color to its tab, gives every assigned tab a back-reference to this grid, and
	/// fills the lists. It uses every power when PowerUtil.m_CanScanLife is set and only released
	/// powers otherwise. Each tab's Init is called only after every list is filled.
	/// </summary>
	public virtual void InitialSetup()
	{
	    if (m_PowerIcon != null)
	    {
	        m_PowerIcon.InitInfoIcon();
	    }

	    m_TabByColor[EPowerColor.NONE] = m_AllPowersTab;
	    m_TabByColor[EPowerColor.BLUE] = m_BluePowerTab;
	    m_TabByColor[EPowerColor.WHITE] = m_WhitePowerTab;
	    m_TabByColor[EPowerColor.RED] = m_RedPowerTab;
	    m_TabByColor[EPowerColor.YELLOW] = m_YellowPowerTab;
	    m_TabByColor[EPowerColor.GREEN] = m_GreenPowerTab;

	    m_IsMasteryAnimationInProgress = false;

	    // Null slots are skipped here and in the Init loop, so an unassigned tab is never touched.
	    foreach (var kvp in m_TabByColor)
	    {
	        if (kvp.Value != null)
	        {
                m_TabByColor[kvp.Key].SetParentGrid(this);
	        }
	    }

        if (PowerUtil.m_CanScanLife)
        {
            FillPowerDataByColor(PowerUtil.GetAllPowersRegardlessOfRelease());
        }
        else
        {
            FillPowerDataByColor(PowerUtil.GetAllReleasedPower());
        }

        foreach (var kvp in m_TabByColor)
	    {
	        if (kvp.Value != null)
	        {
	            m_TabByColor[kvp.Key].Init();
	        }
	    }
	}

    /// <summary>
    /// SetupInitialPage removes itself from the event when it runs, so it runs once per call to
    /// this method.
    /// </summary>
    public void StartLoadPowersCoroutine()
    {
        this.OnPowerGridFinishedLoading += SetupInitialPage;
        StartCoroutine(LoadPowers());
    }

    /// <summary>
    /// Order matters: icons must exist before LoadNextPage fills them, and sprites must be loaded
    /// before states are set and listeners are told the grid is ready.
    /// </summary>
    IEnumerator LoadPowers()
    {
        yield return StartCoroutine(InstantiatePowerIconsCoroutine());

        LoadNextPage();
        yield return StartCoroutine(WaitPowerIconsReady());
        SetupAllPowerIconStates();


        // Navigation stays locked while onboarding points at a specific power, or during the
        // mastery tutorial sub-step 2 after the DialogAvaScanVideo step. The matching unlock happens in
        // OnClickPower or at the end of WaitForUnlockedFinish.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower
            || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower
            || (MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) == false
             && MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2
             && MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo))
        {
            LockNavigation();
        }
        else
        {
            UnlockNavigation();
        }

        // Raised last, so handlers such as SetupInitialPage see a drawn page with its states and
        // navigation already set.
        if (OnPowerGridFinishedLoading != null)
        {
            OnPowerGridFinishedLoading();
        }
    }

    /// <summary>
    /// Picks the power whose unlock sequence should play. Onboarding steps force Stronghold of
    /// Resolution or Rushing Strike. After the 2018 Monstrox cutscene, if the Staff of Merlok is
    /// still locked, it is granted along with its combo and notification, and the method returns
    /// early. Otherwise the power stored in PowerSelectorManager.PowerUnlocked is used.
    /// </summary>
    public void SetupInitialPage()
    {
        OnPowerGridFinishedLoading -= SetupInitialPage;

        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == 
            EOnboardingStep.ShowArrowOnPower
            || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep ==
            EOnboardingStep.DialogMerlokPowerIntro) // merlok unlock before icebreaker -> need to unlock stronghold for onboarding
        {
            PowerSelectorManager.PowerUnlocked = EPower.STRONGHOLD_OF_RESOLUTION;
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep ==
            EOnboardingStep.ShowArrowOnSecondPower) // same for rushing strike
        {
            PowerSelectorManager.PowerUnlocked = EPower.RUSHING_STRIKE;
        }
        else if (MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.CutsceneVideoMonstrox2018)
            && !MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(EPower.THE_STAFF_OF_MERLOK))
        {
            MonoSingleton<ProgressionManager>.Instance.ArenaProgression.ShowArenaScreenUponEnteringWorldMap = true;
            ProgressionManager.PowerProgressionManager.ScanPower(EPower.THE_STAFF_OF_MERLOK, 0, null, false);
            PowerSelectorManager.PowerUnlocked = EPower.THE_STAFF_OF_MERLOK;
            MonoSingleton<InventoryManager>.Instance.AddStaffComboPower();
            MonoSingleton<NotifIconManager>.Instance.AddFlow(ENotifIconFlow.NewMerlokCombo);
            StartCoroutine(ScannedPowerSequence(EPower.THE_STAFF_OF_MERLOK, false));
            return;
        }

        // PowerUnlocked is read only while the PowerCollection scene is loaded. It is reset to
        // NONE in Destroy.
        if (PowerSelectorManager.PowerUnlocked != EPower.NONE && MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.PowerCollection)
        {
            bool isPowerMasteryComplete = MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery);
            bool hasPoweReadyToMaster = !MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) && (ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() != EPower.NONE);
            // Skips the sequence while the unfinished mastery tutorial has a power ready to
            // master. It also skips when the tutorial is unfinished and at sub-step 2. For
            // example: tutorial unfinished, sub-step 1, and nothing ready to master gives true &&
            // (false || true), so the sequence plays.
            if (!hasPoweReadyToMaster && (isPowerMasteryComplete || MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep != 2))
            {
                EPower powerId = PowerSelectorManager.PowerUnlocked;

                PowerProgression power = ProgressionManager.PowerProgressionManager.GetProgression(powerId);

                // A quest unlock whose power has no progression record only has its quest flag
                // cleared; the sequence still starts below.
                if (power == null && PowerSelectorManager.PowerUnlockedFromQuest)
                {
                    PowerSelectorManager.PowerUnlockedFromQuest = false;
                }

                bool isRescan = false;

                bool incrementMerlokComboPowerSeen =
                    MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower ||
                    MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep ==
                    EOnboardingStep.DialogMerlokPowerIntro || // onboarding showing the second merlok power
                    MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower;

                // A rescan is played only when it was flagged and the onboarding is not showing
                // the first or second Merlok power. The flag is cleared either way so the next
                // visit does not repeat it.
                if (PowerSelectorManager.PowerIsRescan == true && !incrementMerlokComboPowerSeen)
                {
                    isRescan = true;
                }

                PowerSelectorManager.PowerIsRescan = false;

                StartCoroutine(ScannedPowerSequence(powerId, isRescan));
            }
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.GiveThirdPower)
        {
            if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.POISON_BURST) == false)
            {
                ProgressionManager.PowerProgressionManager.ScanPower(EPower.POISON_BURST, 0, null, false);
            }

            GenericPowerData power = EPowerMap.GetPowerData(EPower.POISON_BURST);
            SetNextPage(EPower.POISON_BURST, false);
            StartCoroutine(ScannedPowerSequence(power.PowerID, false));

            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
    }


    /// <summary>
    /// Unloads the recorded sound banks, detaches this grid's handlers from all 16 icons, pools any
    /// star effect in flight and resets PowerSelectorManager.PowerUnlocked. It indexes every icon,
    /// so it expects the icons to have been instantiated.
    /// </summary>
    public void Destroy()
	{
		for (int i = 0; i < mPowerSoundBankToUnload.Count; i++)
		{
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(mPowerSoundBankToUnload[i]);
		}

		for (int i = 0; i < NB_POWER_BY_PAGE; i++)
		{
			m_PowerIconArray[i].OnPowerSelected -= OnClickPower;
			m_PowerIconArray[i].OnPowerNotifRemoved -= PowerNotifRemoved;
		}

		if (m_MasterAnimatedStar != null)
		{
			m_MasterAnimatedStar.AddToPool();
			m_MasterAnimatedStar = null;
		}

		mPowerSoundBankToUnload.Clear();
		PowerSelectorManager.PowerUnlocked = EPower.NONE;
	}

	public event Action<EPowerColor> OnTabClicked;
	/// <summary>
	/// Always jumps to the first page of the chosen tab. If that tab is already shown at page 0,
	/// LoadNextPage does nothing. Listeners are told before the page changes.
	/// </summary>
	public void OnClickTabPressed(EPowerColor aColor)
	{
		// Update the wanted page and color
		m_WantedColor = aColor;
		m_WantedPage = 0;

		if (OnTabClicked != null)
		{
			OnTabClicked(aColor);
		}
		
		LoadNextPage();
	}

	public void OnClickNextPagePressed()
	{
		// Clamped to the last page. On the last of 3 pages, min(3, 2) = 2 leaves the page
		// unchanged, and LoadNextPage returns early.
		m_WantedPage = Math.Min(m_PageSelected + 1, CurrentTab.NbPages - 1);
		LoadNextPage();
	}

	public void OnClickPrevPagePressed()
	{
		// On page 0, max(-1, 0) = 0, so the call does nothing.
		m_WantedPage = Math.Max(m_PageSelected - 1, 0);
		LoadNextPage();
	}

	/// <summary>
	/// Ignored while an unlock sequence runs. Otherwise it restores the old icon's state, plays the
	/// power's callout, and advances the onboarding when the tapped power is the one the tutorial
	/// points at. It then selects the icon and raises OnPowerSelected.
	/// </summary>
	public virtual void OnClickPower(PowerIcon aPowerIconClicked)
	{
        if (m_IsInUnlockSequence)
        {
            return;
        }

		if (mPowerSelected != EPower.NONE)
		{
			UpdatePowerIconState(mPowerSelected);
		}

        MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(aPowerIconClicked.Power);
		
        // Tapping the power the arrow points at is what ends the navigation lock set in LoadPowers
        // for these two steps.
        if ((MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower && aPowerIconClicked.Power == EPower.STRONGHOLD_OF_RESOLUTION)
            || (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower && aPowerIconClicked.Power == EPower.RUSHING_STRIKE))
        {
            UnlockNavigation();
            MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }

        // In mastery tutorial sub-step 2, tapping the first power ready to master advances the
        // sub-step and moves the arrow to the info panel icon. This assumes m_powerInfoPanel is a
        // PowerCollectionInfoPanel; any other type throws InvalidCastException here.
        if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)
            && MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo
            && MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2
            && aPowerIconClicked.Power == ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster())
        {
            MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
            MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
            MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(((PowerCollectionInfoPanel)m_powerInfoPanel).m_PowerIcon.m_PowerIcon.transform, ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen).m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);
        }

		mPowerSelected = aPowerIconClicked.Power;
		aPowerIconClicked.SetIsCurrentlySelected();
		
		FireSelectedPowerEvent(aPowerIconClicked);

        // Bonus stats are flagged for Merlok powers and for powers linked to a Merlok power.
        if (m_MerlockPowerDisplay)
        {
            m_MerlockPowerDisplay.HandleBonusStats(aPowerIconClicked.Power, PowerUtil.GetLinkedMerlokPower(aPowerIconClicked.Power) != EPower.NONE || PowerUtil.IsMerlokPower(aPowerIconClicked.PowerData));
        }
	}

	protected void FireSelectedPowerEvent(PowerIcon aPowerIconClicked)
	{
		if(OnPowerSelected != null)
		{
			OnPowerSelected(aPowerIconClicked);
		}
	}

	/// <summary>
	/// Refreshes the notification dot on the all-powers tab and on the given color's tab. The
	/// color's tab must exist, since it is not null-checked. When no tab still shows a dot, the
	/// global PowerUnlocked notification flow is removed.
	/// </summary>
	public void PowerNotifRemoved(EPowerColor aColor)
	{
		if (m_TabByColor[EPowerColor.NONE] != null)
		{
			m_TabByColor[EPowerColor.NONE].UpdateNotifIconStatus();
		}
		m_TabByColor[aColor].UpdateNotifIconStatus();

		bool hasUnseenPowers = false;
		foreach (var kvp in m_TabByColor)
		{
			if (kvp.Value != null && kvp.Value.m_NotifIcon.activeInHierarchy)
			{
				hasUnseenPowers = true;
			}
		}
		if (!hasUnseenPowers)
		{
			MonoSingleton<NotifIconManager>.Instance.RemoveFlow(ENotifIconFlow.PowerUnlocked);
		}
	}

	/// <summary>
	/// Disables both page buttons and shows every tab's disabled-state image. Tab click handling
	/// itself is not changed here.
	/// </summary>
	public void LockNavigation()
	{
		m_IsNavigationLocked = true;

		NextPageButton.interactable = false;
		PrevPageButton.interactable = false;
		SetTabsEnabled(false);
	}

	/// <summary>
	/// Does not simply re-enable everything. It recomputes icon states and page buttons, so the
	/// first and last page still keep their limits.
	/// </summary>
	public void UnlockNavigation()
	{
		m_IsNavigationLocked = false;
		UpdateAllPowerIconState();
		UpdatePageButtons();
		SetTabsEnabled(true);
	}

	private void SetTabsEnabled(bool aValue)
	{
		foreach (var kvp in m_TabByColor)
		{
			if (kvp.Value != null)
			{
				kvp.Value.m_DisabledStateImage.SetActive(!aValue);
			}
		}
	}

	/// <summary>
	/// Searches only the 16 icons of the displayed page, so a power on another page returns null.
	/// NONE returns null early because hidden slots hold NONE and would otherwise match.
	/// </summary>
	public PowerIcon GetPowerIconById(EPower aPowerId)
	{
	    if (aPowerId == EPower.NONE)
	    {
	        return null;
	    }
        
        for (int i = 0; i < NB_POWER_BY_PAGE; ++i)
        {
            if (m_PowerIconArray[i].Power == aPowerId)
            {
                return m_PowerIconArray[i];
            }
        }
        return null;
	}

	/// <summary>
	/// Does nothing when the power is not on the displayed page.
	/// </summary>
	protected virtual void UpdatePowerIconState(EPower aPower)
	{
        PowerIcon powerIcon = GetPowerIconById(aPower);

        if (powerIcon)
        {
            UpdatePowerIconState(powerIcon);
        }
	}

    protected virtual void UpdatePowerIconState(PowerIcon aPowerIcon)
    {
        if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPowerIcon.Power))
        {
            aPowerIcon.SetIsLocked();
        }
        else
        {
            aPowerIcon.SetIsAvailable();
        }
    }

	/// <summary>
	/// With aChangePageInstantly false, this only records the target. The page is drawn on the next
	/// LoadNextPage call.
	/// </summary>
	public void OpenPageAndSelectPower(EPower aPower, bool aChangePageInstantly = false)
	{
		if (mPowerSelected != EPower.NONE)
		{
			UpdatePowerIconState(mPowerSelected);
		}

		mPowerSelected = aPower;
		SetNextPage(mPowerSelected, aChangePageInstantly);
    }

    /// <summary>
    /// In a colored tab, index 20 gives page 1. A power missing from the list gives IndexOf -1,
    /// which integer division turns into page 0. In the Merlok tab the index is the page itself,
    /// because that tab shows one power per page. Merlok powers go to their color tab when
    /// m_DisplayMerlockPowerTab is false.
    /// </summary>
    public void SetNextPage(EPower aPower, bool aChangePageInstantly = false)
    {
        GenericPowerData powerData = EPowerMap.GetPowerData(aPower);

        if (m_DisplayMerlockPowerTab && powerData.m_IsMerlokPower)
        {
            m_WantedColor = EPowerColor.NONE;
            m_WantedPage = m_TabByColor[m_WantedColor].PowerIdList.IndexOf(aPower);
        }
        else
        {
            m_WantedPage = m_TabByColor[powerData.PowerColor].PowerIdList.IndexOf(aPower) / NB_POWER_BY_PAGE;
            m_WantedColor = powerData.PowerColor;
        }

        if (aChangePageInstantly)
        {
            LoadNextPage();
        }
    }

	/// <summary>
	/// Applies the wanted color and page. When the tab changes, the tab being left becomes
	/// clickable again and the shown tab is made non-interactable. It then sets the localized
	/// title, page label and dots, and refills the icons.
	/// </summary>
	private void LoadNextPage()
	{
		if (m_WantedColor == m_ColorSelected && m_WantedPage == m_PageSelected)
		{
			return;
		}

		if (m_WantedColor != m_ColorSelected)
		{
			if (m_TabByColor[m_ColorSelected] != null)
			{
				m_TabByColor[m_ColorSelected].SetInteractable(true);
			}
			if (m_TabByColor[m_WantedColor] != null)
			{
				m_TabByColor[m_WantedColor].SetInteractable(false);
			}
		}

		m_ColorSelected = m_WantedColor;

        switch (m_ColorSelected)
        {
            case EPowerColor.BLUE:
                m_TabTitleText.text = LocalizationManager.GetTermTranslation(BLUE_POWERS_CATEGORY);
                break;
            case EPowerColor.GREEN:
                m_TabTitleText.text = LocalizationManager.GetTermTranslation(GREEN_POWERS_CATEGORY);
                break;
            case EPowerColor.RED:
                m_TabTitleText.text = LocalizationManager.GetTermTranslation(RED_POWERS_CATEGORY);
                break;
            case EPowerColor.WHITE:
                m_TabTitleText.text = LocalizationManager.GetTermTranslation(WHITE_POWERS_CATEGORY);
                break;
            case EPowerColor.YELLOW:
                m_TabTitleText.text = LocalizationManager.GetTermTranslation(YELLOW_POWERS_CATEGORY);
                break;
            case EPowerColor.NONE:
                // The NONE tab's title depends on whether it holds only Merlok powers or all
                // powers.
                m_TabTitleText.text = m_DisplayMerlockPowerTab ? LocalizationManager.GetTermTranslation(MERLOK_POWERS_CATEGORY) : LocalizationManager.GetTermTranslation(ALL_POWERS_CATEGORY);
                break;
        }

		m_PageSelected = m_WantedPage;
		// Shown as one-based: page index 1 of 5 pages reads "2/5".
		m_PageNumberLabel.text = (m_PageSelected + 1) + "/" + CurrentTab.NbPages;
		if (m_PageDisplayer != null)
		{
            // The displayer receives the last page index, NbPages - 1, not the page count.
            m_PageDisplayer.SetPageCount(m_PageSelected, CurrentTab.NbPages - 1);
		}

		UpdatePowerPage();
	}

	/// <summary>
	/// Fills the 16 icons for the shown page in one of three layouts: the single-power Merlok
	/// display, the all-powers tab, or a colored tab. It then refreshes buttons and states and
	/// restores the highlight.
	/// </summary>
	protected virtual void UpdatePowerPage()
	{
		// Asks for a range of one page, from m_PageSelected to m_PageSelected.
		List<EPower> powerList = CurrentTab.GetPowerListPerPageRange(m_PageSelected, m_PageSelected);
		if (m_ColorSelected == EPowerColor.NONE)
		{
            if (m_DisplayMerlockPowerTab)
            {
                // The Merlok layout hides all grid slots and lets m_MerlockPowerDisplay place the
                // icons. The page's power becomes the selection, and the icon returned by Setup is
                // announced as selected.
                for (int i = 0; i < NB_POWER_BY_PAGE; ++i)
                {
                    m_PowerIconArray[i].SetPower(EPower.NONE);
                    m_PowerIconArray[i].gameObject.SetActive(false);
                }

                mPowerSelected = m_TabByColor[m_ColorSelected].PowerIdList[m_PageSelected];
                PowerIconCollection selectedIcon = m_MerlockPowerDisplay.Setup(mPowerSelected, m_PowerIconArray);
                m_MerlockPowerDisplay.Show(true);

                UpdatePowerIconState(mPowerSelected);

                if (OnPowerSelected != null)
                {
                    OnPowerSelected(selectedIcon);
                }
            }
            else
            {
                // The used slots are shown in list order. The rest are emptied to NONE and hidden,
                // so GetPowerIconById cannot match them.
                for (int i = 0; i < NB_POWER_BY_PAGE; ++i)
                {
                    if (i < powerList.Count)
                    {
                        m_PowerIconArray[i].rectTransform.pivot = new Vector2(0.5f, 0.5f);
                        m_PowerIconArray[i].gameObject.SetActive(true);
                        m_PowerIconArray[i].SetPower(powerList[i]);
                        m_PowerIconArray[i].AutoSetMerlokBorder();
                    }
                    else
                    {
                        m_PowerIconArray[i].SetPower(EPower.NONE);
                        m_PowerIconArray[i].gameObject.SetActive(false);
                    }
                }
            }
		}
        else
        {
            if (mPowerSelected != EPower.NONE)
            {
                UpdatePowerIconState(mPowerSelected);
            }

            for (int i = 0; i < NB_POWER_BY_PAGE; ++i)
            {
                if (i < powerList.Count)
                {
                    // Reparenting out and back makes each icon the last child. Doing this in index
                    // order puts the layout in list order, and the scale is reset afterwards in
                    // case the moves changed it.
                    m_PowerIconArray[i].transform.SetParent(m_PowerIconTransform.parent);
                    m_PowerIconArray[i].rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    m_PowerIconArray[i].gameObject.SetActive(true);
                    m_PowerIconArray[i].SetPower(powerList[i]);
                    m_PowerIconArray[i].AutoSetMerlokBorder();
                    m_PowerIconArray[i].transform.SetParent(m_PowerIconTransform);
                    m_PowerIconArray[i].transform.localScale = Vector3.one;
                }
                else
                {
                    m_PowerIconArray[i].SetPower(EPower.NONE);
                    m_PowerIconArray[i].gameObject.SetActive(false);
                }
            }
        }

		// Refreshing all states here clears any old highlight before the selected power, if it is
		// on this page, is highlighted again.
		UpdatePageButtons();
        UpdateAllPowerIconState();

        if (mPowerSelected != EPower.NONE)
	    {
	        PowerIcon powerIcon = GetPowerIconById(mPowerSelected);

	        if (powerIcon)
	        {
	            powerIcon.SetIsCurrentlySelected();
	        }
	    }
	}

	/// <summary>
	/// Each button is disabled on its edge page or while navigation is locked. Its notification
	/// arrow shows when any page in that direction has dots: on page 2 of 4, the previous arrow
	/// checks pages 0 to 1 and the next arrow checks page 3.
	/// </summary>
	private void UpdatePageButtons()
	{
        if (m_PageSelected == 0 || IsNavigationLocked)
        {
            PrevPageButton.interactable = false;
            m_PreviousPageNotifIcon.SetActive(false);
        }
        else
        {
            PrevPageButton.interactable = true;
            m_PreviousPageNotifIcon.SetActive(CurrentTab.PagesHaveNotifIcons(0, m_PageSelected - 1));
        }

        if (m_PageSelected == CurrentTab.NbPages - 1 || IsNavigationLocked)
        {
            NextPageButton.interactable = false;
            m_NextPageNotifIcon.SetActive(false);
        }
        else
        {
            NextPageButton.interactable = true;
            m_NextPageNotifIcon.SetActive(CurrentTab.PagesHaveNotifIcons(m_PageSelected + 1, CurrentTab.NbPages - 1));
        }


    }

	/// <summary>
	/// Waits until the loading screen is gone, marks the power as seen, and opens the page that
	/// will show it. For a power linked to an unlocked Merlok power, that is the Merlok power's
	/// page. It then waits for the icon, unlocks it and runs the unlock animation.
	/// </summary>
	public IEnumerator ScannedPowerSequence(EPower aPowerId, bool aIsRescan)
	{
	    while (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.Loading].m_Screen))
	    {
	        yield return null;
	    }

        ProgressionManager.PowerProgressionManager.SetPowerHasBeenSeen(aPowerId);


	    var merlokPowerList = PowerUtil.GetAllMerlokPowerGenericData();

	    EPower merlokPowerToLoad = EPower.NONE;
	    if (PowerUtil.GetPowerData(aPowerId).m_IsMerlokPower)
	    {
	        merlokPowerToLoad = aPowerId;
	    }
	    else
	    {
	        // Locked Merlok powers are skipped. The loop stops at the first unlocked one whose
	        // links include this power.
	        foreach (var merlokPower in merlokPowerList)
	        {
	            if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(merlokPower.PowerID))
	            {
	                if (merlokPower.m_LinkedPowers.Any(LMP => aPowerId == LMP.LinkedPower))
	                {
	                    merlokPowerToLoad = merlokPower.PowerID; 
	                }

	                if (merlokPowerToLoad != EPower.NONE)
	                {
	                    break;
	                }
	            }
	        }
	    }
	

        SetNextPage(merlokPowerToLoad != EPower.NONE ? merlokPowerToLoad : aPowerId, true);

		PowerIcon icon = GetPowerIconById(aPowerId);
        // Polls every frame, because the page's icons may still be inactive or empty right after
        // the page change.
        while(icon == null || (icon.isActiveAndEnabled == false || icon.m_CurrentState == PowerIcon.EPowerIconState.EMPTY))
        {
            yield return null;
            icon = GetPowerIconById(aPowerId);
        }

        icon.SetIsUnlocked();
        PowerNotifRemoved(PowerUtil.GetPowerData(aPowerId).PowerColor);

        yield return WaitForUnlockedFinish(icon, aIsRescan);
        if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep != EOnboardingStep.ShowArrowOnPower && MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep != EOnboardingStep.ShowArrowOnSecondPower)
        {
            icon.SetIsCurrentlySelected();
        }
	}

	/// <summary>
	/// Sets m_IsInUnlockSequence so OnClickPower ignores taps. After one frame it locks every icon
	/// and all navigation, keeps the unlocked icon at full alpha, and shows the info panel. It then
	/// plays either the rescan XP gain or the scan animation, and ends by reopening navigation when
	/// the onboarding allows it.
	/// </summary>
	protected virtual IEnumerator WaitForUnlockedFinish(PowerIcon aPowerIcon, bool aIsRescan)
	{
        m_IsInUnlockSequence = true;

        if (OnPowerSelected != null)
        {
            OnPowerSelected(aPowerIcon);
        }

        yield return null;

        LockAllPowerIcon();
        LockNavigation();

        aPowerIcon.SetAlphaForEverythingExceptImage(1);

        if (LockAllNavigation != null)
        {
            LockAllNavigation();
        }

        //Show Info Panel
        if (m_powerInfoPanel != null)
        {
            m_powerInfoPanel.gameObject.SetActive(true);
            m_powerInfoPanel.SetPower(aPowerIcon.Power);
        }

        //Unlock Animation
        if (aIsRescan)
        {
            if (m_PowerIcon)
            {
                m_PowerIcon.m_RescanningPower = true;
            }

            // On a rescan there is no scan effect: after 0.6 s the icon is selected and the XP
            // gain plays.
            yield return new WaitForSeconds(0.6f);
            aPowerIcon.SetIsCurrentlySelected();
            yield return StartCoroutine(m_PowerIcon.ShowXPGain(aPowerIcon.Power));
        }
        else
        {
            PlayUnlockAnimation(aPowerIcon);
            yield return StartCoroutine(aPowerIcon.PlayUnlockAnimation());
            normalScanFx.SetActive(false);
            forbiddenScanFx.SetActive(false);
            merlokScanFx.SetActive(false);
            aPowerIcon.SetIsCurrentlySelected();
        }

        //Ready Animation
        mPowerSelected = aPowerIcon.Power;

        EPower linkedMerlokPower = PowerUtil.GetLinkedMerlokPower(mPowerSelected);

        // Uses the Merlok animation for a Merlok power, or for a power whose linked Merlok power
        // is already unlocked.
        bool displayInMerlokTab = PowerUtil.GetPowerData(mPowerSelected).m_IsMerlokPower || (linkedMerlokPower != EPower.NONE && MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(linkedMerlokPower));
        
        if (m_DisplayMerlockPowerTab && m_MerlockPowerDisplay != null && displayInMerlokTab)
        {
            yield return StartCoroutine(m_MerlockPowerDisplay.AnimateAllPowerUnlock(aPowerIcon));

            aPowerIcon.SetIsCurrentlySelected();
        }
        
        if(MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep != EOnboardingStep.ShowArrowOnPower && MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep != EOnboardingStep.ShowArrowOnSecondPower)
        {
            aPowerIcon.SetIsCurrentlySelected();
            // Navigation stays locked if the mastery tutorial is still waiting for a power to be
            // mastered after the DialogAvaScanVideo step. The tutorial flow then takes over.
            if (MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)
                || ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() == EPower.NONE
                || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep <= EOnboardingStep.DialogAvaScanVideo)
            {
                UnlockNavigation();
                if (UnlockAllNavigation != null)
                {
                    UnlockAllNavigation();
                }
            }
        }

        if (ForceOpenPanel != null)
        {
            ForceOpenPanel();
        }
        // The flag is cleared 0.2 s later by IsInUnlockSequenceDelay rather than at once, so taps
        // stay ignored during that window.
        StartCoroutine(IsInUnlockSequenceDelay());
    }

    /// <summary>
    /// The forbidden effect wins over the Merlok effect when both flags are set. The chosen effect
    /// is moved to the icon and set up with the power's data.
    /// </summary>
    private void PlayUnlockAnimation(PowerIcon aPowerIcon)
    {
        GameObject scanFxToPlay;
        if (aPowerIcon.PowerData.m_IsForbiddenPower)
        {
            scanFxToPlay = forbiddenScanFx;
        }
        else if (aPowerIcon.PowerData.m_IsMerlokPower)
        {
            scanFxToPlay = merlokScanFx;
        }
        else
        {
            scanFxToPlay = normalScanFx;
        }

        MonoSingleton<AudioManager>.Instance.PlaySound("Scan_SFX");

        scanFxToPlay.SetActive(true);

        scanFxToPlay.transform.position = aPowerIcon.transform.position;

        scanFxToPlay.GetComponentInChildren<ScanCelebrationTextureParticleDisplay>().Init(aPowerIcon.PowerData);
    }


    private IEnumerator IsInUnlockSequenceDelay()
    {
        yield return new WaitForSeconds(0.2f);
        m_IsInUnlockSequence = false;
    }

    /// <summary>
    /// Passes true for a Merlok unlock, so the power is added to its color tab before the tab is
    /// re-initialised.
    /// </summary>
    public void TriggerFamilyIconSequence(GenericPowerData aPowerData)
    {
        StartCoroutine(RescanFamilyIconSequence(aPowerData, true, false));
    }

    /// <summary>
    /// Plays a star effect on the color tab's star count text and waits 0.6 s. It then optionally
    /// adds the power, re-initialises the tab, pools the effect and updates the family level shown
    /// in the info panel. The tab for the power's color must exist.
    /// </summary>
    private IEnumerator RescanFamilyIconSequence(GenericPowerData aPowerData, bool aIsMerlokPowerUnlock = false, bool aIsMasteredPower = false)
    {
        PlayingFX readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.RESCAN_STAR, Vector3.zero, Vector3.zero, 3, "UISpecific");

        readyFX.gameObject.GetComponentInChildren<RescanStarEffect>().Activate_OnFamilyIcon();

        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(RESCAN_STAR_SFX);

        // Setting the parent keeps the world position. The two lines after it snap the effect onto
        // the label at unit scale.
        readyFX.transform.parent = m_TabByColor[aPowerData.PowerColor].m_StarCountText.transform;
        readyFX.transform.localPosition = Vector3.zero;
        readyFX.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.6f);


        if (aIsMerlokPowerUnlock)
        {
            m_TabByColor[aPowerData.PowerColor].AddPowedId(aPowerData.PowerID);
        }

        m_TabByColor[aPowerData.PowerColor].Init();
	    var fx = readyFX.gameObject.GetComponent<PlayingFX>();
        if (fx != null)
	    {
	        fx.AddToPool();
	        fx = null;
	    }

	    m_powerInfoPanel.UpdatePowerFamilyLevelDisplay(aPowerData, aIsMasteredPower);
    }

	/// <summary>
	/// Starts the mastery star flight from its current spot to the color tab's star count. A
	/// previous star that is still active is pooled first, so only one is tracked. The flag set
	/// here is cleared only at the end of OnFamilyAnimComplete.
	/// </summary>
	public void UpdatePowerMastered(GenericPowerData aPowerData, PlayingFX aStarFX)
	{
		m_IsMasteryAnimationInProgress = true;

		if (m_MasterAnimatedStar != null && m_MasterAnimatedStar.gameObject.activeInHierarchy)
		{
			m_MasterAnimatedStar.AddToPool();
			m_MasterAnimatedStar = null;
		}

		m_MasterAnimatedStar = aStarFX;
		m_MasterAnimatedPowerData = aPowerData;

		TweenPosition starTween = aStarFX.GetComponent<TweenPosition>();
		starTween.from = aStarFX.transform.position;
		starTween.to = m_TabByColor[aPowerData.PowerColor].m_StarCountText.transform.position;
		// When the root tween finishes, OnTweenComplete runs. GetComponentsInChildren includes the
		// root's own tween, so the loop starts it too.
		starTween.AddOnFinished(OnTweenComplete);

		MonoSingleton<GameAudioManager>.Instance.Play2DSound (POWER_MASTER_STAR_ANIMATION_SFX);

        TweenPosition[] starTweens =  aStarFX.GetComponentsInChildren<TweenPosition>();
        for(int i =0; i < starTweens.Length; i++)
        {
            starTweens[i].PlayForward();
        }

        PowerNotifRemoved(aPowerData.PowerColor);
    }

	/// <summary>
	/// Pools the star, then runs two coroutines at the same time: the family star effect, which
	/// takes 0.6 s, and the level-up sequence, which starts after 1 s. Both read
	/// m_MasterAnimatedPowerData, so a new UpdatePowerMastered call in between changes which power
	/// they use.
	/// </summary>
	private void OnTweenComplete()
	{
		m_MasterAnimatedStar.AddToPool();
		m_MasterAnimatedStar = null;

		StartCoroutine(RescanFamilyIconSequence(m_MasterAnimatedPowerData, false, true));

		PlayStarSystemLevelUpSFX ();

        StartCoroutine(OnFamilyAnimComplete());
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right. The target x is
    /// corner 0 minus corner 3, the negative world width. A width of 4 gives a tween from x 0 to x
    /// -4 at a fixed y and z.
    /// </summary>
    private void SetupStarSystemLevelUpVFXTween( PlayingFX rowFX)
    {
        RectTransform myRectTransform = GetComponent< RectTransform >();

        Vector3[] myWorldCorners = new Vector3[ 4 ];
        
        myRectTransform.GetWorldCorners( myWorldCorners );

        TweenPosition anTween = rowFX.GetComponentInChildren<TweenPosition>();
        anTween.from = new Vector3(0.0f, 0.05f, -1);
        anTween.to = new Vector3( (myWorldCorners[ 0 ] - myWorldCorners[ 3 ]).x, 0.05f, -1);
        
    }

	private static void PlayStarSystemLevelUpSFX ()
	{
			MonoSingleton<AudioManager>.Instance.PlaySound(POWER_MASTER_FAMILY_UPGRADE_LEVEL_SFX);
			MonoSingleton<GameAudioManager>.Instance.Play2DSound (POWER_MASTER_WAVE_ANIMATION_SFX);
	}

	/// <summary>
	/// Timeline: wait 1 s, play the icon's family increment animation for 0.8 s if the icon is on
	/// the page, then show the level-up popup for 2 s. It then updates the info panel's family
	/// level, which requires a PowerCollectionInfoPanel, and only then clears the mastery flag.
	/// </summary>
	private IEnumerator OnFamilyAnimComplete()
	{
		yield return new WaitForSeconds(1);
		PowerIcon icon = GetPowerIconById(m_MasterAnimatedPowerData.PowerID);

		if(icon != null)
		{
            StartCoroutine(icon.PlayFamilyIncrementAnimation());
            yield return new WaitForSeconds(0.8f);
        }

        m_PowerMasteryPopup.ShowLevelUp(m_MasterAnimatedPowerData);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound (POWER_MASTER_LEVELUP_CELEBRATION_SFX);

		yield return new WaitForSeconds(2);
		m_PowerMasteryPopup.HideLevelUp();

		//Update label in panel
		MonoSingleton<AudioManager>.Instance.PlaySound(POWER_MASTER_FAMILY_UPGRADE_LEVEL_SFX);
		yield return StartCoroutine(((PowerCollectionInfoPanel)m_powerInfoPanel).UpdateFamilyLevel(m_MasterAnimatedPowerData));

		// mastery animation is now complete
		m_IsMasteryAnimationInProgress = false;
	}

	/// <summary>
	/// Does nothing when the power is not on the displayed page.
	/// </summary>
	private void SetPowerIconSelected(EPower aPowerId)
	{
		PowerIcon icon = GetPowerIconById(aPowerId);
		if (icon != null)
		{
			icon.SetIsCurrentlySelected();
		}
	}

	/// <summary>
	/// Waits frame by frame for every slot holding a power until its sprite reports loaded. Empty
	/// slots are skipped, so the total wait lasts until the slowest sprite loads.
	/// </summary>
	IEnumerator WaitPowerIconsReady()
	{
        for(int i = 0; i < m_PowerIconArray.Length; i++)
		{
			PowerIconCollection powerIcon = m_PowerIconArray [i];

			if (powerIcon && powerIcon.Power != EPower.NONE)
			{
				while (!powerIcon.IsSpriteLoaded)
				{
					yield return null;
				}
			}
		}
	}

    public bool IsMasteryAnimationInProgress
    {
        get
        {
			return m_IsMasteryAnimationInProgress;
		}
    }

    public bool IsNavigationLocked
    {
        get
        {
            return m_IsNavigationLocked;
        }
    }

	/// <summary>
	/// Looks up the shown color. It returns null when that color's tab is unassigned, which callers
	/// here mostly do not check.
	/// </summary>
	public PowerGridTab CurrentTab
	{
		get
		{
			return m_TabByColor[m_ColorSelected];
		}
	}

    public bool IsPowerSelector
    {
        get
        {
            return this is PowerSelectorGrid;
        }
    }
    #region Non Virtual Methods
    /// <summary>
    /// Enabling is refused while navigation is locked, but disabling always applies.
    /// </summary>
    public void SetButtonsInteractable(bool aValue)
    {
        if(m_IsNavigationLocked && aValue)
        {
            return;
        }
        SetPrevButtonInteractable(aValue);
        SetNextButtonInteractable(aValue);
    }

    /// <summary>
    /// Passing true on the first page leaves the button as it is instead of disabling it. Only
    /// false forces it off.
    /// </summary>
    public void SetPrevButtonInteractable(bool aValue)
    {
        if (m_PageSelected != 0 && aValue)
        {
            PrevPageButton.interactable = true;
        }

        if(aValue == false)
        {
            PrevPageButton.interactable = false;
        }
    }

    /// <summary>
    /// Enables only when a tab is shown and it is not on the last page. As with the previous
    /// button, true never turns the button off.
    /// </summary>
    public void SetNextButtonInteractable(bool aValue)
    {
        if(aValue && CurrentTab != null && m_PageSelected < CurrentTab.NbPages - 1)
        {
            NextPageButton.interactable = true;
        }

        if(aValue == false)
        {
            NextPageButton.interactable = false;
        }
    }
    #endregion
    #region Instantiate Methods
    /// <summary>
    /// Creates the 16 icons under m_PowerIconTransform and subscribes to their selection and
    /// notification events, which Destroy removes. m_Parent is assigned one frame later.
    /// </summary>
    IEnumerator InstantiatePowerIconsCoroutine()
    {
        for(int i = 0; i < NB_POWER_BY_PAGE; i++)
        {
            m_PowerIconArray[i] = Instantiate(m_PowerIconPrefab, m_PowerIconTransform).GetComponent<PowerIconCollection>();
            m_PowerIconArray[i].transform.localScale = Vector3.one;
            m_PowerIconArray[i].rectTransform.pivot = new Vector2(0.5f, 0.5f);
            m_PowerIconArray[i].OnPowerSelected += OnClickPower;
            m_PowerIconArray[i].OnPowerNotifRemoved += PowerNotifRemoved;
        }

        yield return null;

		for(int i = 0; i < NB_POWER_BY_PAGE; i++)
		{
			m_PowerIconArray[i].m_Parent = this;
		}
    }

	/// <summary>
	/// Calls the PowerIcon overload directly, so empty slots also get a state.
	/// UpdateAllPowerIconState goes by power id instead, which skips NONE slots.
	/// </summary>
	public virtual void SetupAllPowerIconStates()
	{
		for(int i = 0; i < NB_POWER_BY_PAGE; i++)
		{
			UpdatePowerIconState(m_PowerIconArray[i]);
        }
	}

	/// <summary>
	/// Colorless powers are skipped. A power is kept when it is released or scanning is enabled,
	/// and it counts toward its tab's m_MaxPowersByColorCount before NeedToSkipPower runs, so
	/// skipped powers are still counted. Kept powers go into their color tab and, when that tab
	/// exists, into the NONE tab if it is a Merlok power or the Merlok tab mode is off.
	/// </summary>
	public void FillPowerDataByColor(List<GenericPowerData> aPowerList)
	{
		for(int i = 0; i < aPowerList.Count; ++i)
		{
			GenericPowerData genericData = aPowerList[i];
			if(genericData.PowerColor == EPowerColor.NONE)
			{
				continue;

			}

            if (PowerUtil.IsPowerReleased(genericData.PowerID) || PowerUtil.m_CanScanLife)
			{
				++m_TabByColor[genericData.PowerColor].m_MaxPowersByColorCount;

				if(NeedToSkipPower(genericData))
				{
					continue;
				}

				m_TabByColor[genericData.PowerColor].AddPowedId(genericData.PowerID);
				if (m_TabByColor[EPowerColor.NONE] != null)
				{
					if (aPowerList[i].m_IsMerlokPower || !m_DisplayMerlockPowerTab)
					{
						m_TabByColor[EPowerColor.NONE].AddPowedId(genericData.PowerID);
	}
				}
			}
		}

	}

	/// <summary>
	/// Highlights the icon only when aPower is the current selection. The icon must be on the
	/// displayed page, since the lookup result is used without a null check.
	/// </summary>
	protected virtual void SelectDefaultPower(EPower aPower)
	{
		if (mPowerSelected == aPower)
		{
			PowerIcon powerIcon = GetPowerIconById(mPowerSelected);
			powerIcon.SetIsCurrentlySelected();
		}
	}

	/// <summary>
	/// Loads the power's voice bank only when it is non-empty and not already loaded, and records
	/// it so Destroy unloads it. Banks loaded elsewhere are not recorded and stay loaded.
	/// </summary>
	protected IEnumerator LoadPowerVO(GenericPowerData aPowerData)
	{
		RData soundBankRData = PowerUtil.GetPowerVOSoundBank(aPowerData);

		if (RData.IsNullOrEmpty(soundBankRData) == false && MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(soundBankRData) == false)
		{
			mPowerSoundBankToUnload.Add(soundBankRData);
			SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());
			yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);
		}
	}

	/// <summary>
	/// Puts all 16 icons into the locked look with their locked alpha. UnlockNavigation restores
	/// their real states through UpdateAllPowerIconState.
	/// </summary>
	private void LockAllPowerIcon()
	{
		for (int i = 0; i < NB_POWER_BY_PAGE; i++)
		{
			PowerIcon powerIcon = m_PowerIconArray [i];
            powerIcon.SetIsLocked();
            powerIcon.SetAlphaForEverythingExceptImage(powerIcon.m_LockedAlpha);
        }
	}

    /// <summary>
    /// Goes by power id, so empty slots and powers not found on the page are skipped.
    /// </summary>
    public void UpdateAllPowerIconState()
	{
		for (int i = 0; i < m_PowerIconArray.Length; i++)
			UpdatePowerIconState(m_PowerIconArray[i].Power);
	}

	/// <summary>
	/// Subclass hook; the base grid keeps every power. Skipped powers still count toward the color
	/// totals in FillPowerDataByColor.
	/// </summary>
	protected virtual bool NeedToSkipPower(GenericPowerData aPowerData)
	{
		return false;
	}
	#endregion
}
