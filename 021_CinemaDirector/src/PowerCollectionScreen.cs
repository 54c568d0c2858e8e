/*
 * Drives the power collection menu: it extends PowerCollection with a scan button, a back button
 * and a Merlock panel shown for the grid's NONE tab, and it steers the scripted onboarding through
 * a chain of step checks. Awake registers the UI effect pools and the back-key handler, and tab
 * clicks are wired up only once those pools have loaded. Start runs InitOnboarding for the current
 * step and, while onboarding is active, again on each completed step. The scan, friend-scan and
 * try-it buttons lead to other scenes or to combat. OnDestroy removes the handlers added in Awake,
 * Start and the pool callback, and saves if a power was mastered.
 */
using System;
using BelmeZa;
using UnityEngine;

/// <summary>
/// The screens shows the player's powers, allowing to view data about them and can switch powers.
/// </summary>
public class PowerCollectionScreen : PowerCollection
{
    /// <summary>
    /// Its interactable flag is set by onboarding branches, by SetButtonsInteractable and by the
    /// navigation lock overrides.
    /// </summary>
    public ButtonIgloo ScanButton;

    public ButtonIgloo m_BackButton;
    public RectTransform m_ScreenSize;
    public MerlockPowerDisplay m_MerlockPowerDisplay;

    public const string CHANGE_TAB_SFX = "MenuScroll_SFX";
    private const string LINE_UNLOCK_SFX = "LinetoStar_SFX";

    /// <summary>
    /// Set by OnPowerMastered; OnDestroy saves game data only when it is true.
    /// </summary>
    private bool m_HaveMasteredPower;
    /// <summary>
    /// One shared line-unlock sound; the counter below tracks how many StartLineSound calls still
    /// await a StopLineSound, so overlapping lines share a single playing sound.
    /// </summary>
    private AudioObject m_MerlokLinesProgressSound;
    private int m_MerlokLinesProgressCount = 0;

    /// <summary>
    /// When not NONE, OnPowerGridFinishedLoading opens the grid on this power and then resets it to
    /// NONE, so it applies only once.
    /// </summary>
    public EPower FirstPowerToSelect { get; set; }

    private void Awake()
    {
        m_HaveMasteredPower = false;
        // Each UI effect gets a pool of size 1, and all of them are loaded together by
        // LoadUISPecificPools below, whose callback finishes the setup.
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 1);
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.RESCAN_STAR], 1);
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.STAR_SYSTEM_LEVELUP_STAR], 1);
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.STAR_SYSTEM_PIXEL_BURST], 1);
        ToastManager.Instance.PrePoolToast();
        FXManager.Instance.LoadUISPecificPools(OnUISpecificPoolLoaded);

        // The hardware back key is routed to OnClickBack, so the same interactable check gates it.
        InputManager.Instance.RegisterBackButton(OnClickBack);
        ((PowerCollectionInfoPanel)m_PowerInfoPanel).OnPowerMastered += OnPowerMastered;
        // The Merlock panel starts hidden and the power icons visible; OnTabClicked swaps the two.
        m_MerlockPowerDisplay.Show(false);
        m_PowerGrid.m_PowerIconTransform.gameObject.SetActive(true);

    }

    private void OnUISpecificPoolLoaded(PoolGroup aPoolGroup)
    {
        QuestManager.Instance.RefreshToastSystem();
        // Tab clicks are only handled after the pools load, so a tab clicked earlier plays no
        // sound and switches no panel.
        m_PowerGrid.OnTabClicked += OnTabClicked;
    }

    private void OnTabClicked(EPowerColor aColor)
    {
        GameAudioManager.Instance.Play2DSound(CHANGE_TAB_SFX);
        // The NONE tab shows the Merlock display and hides the icon area; any color tab does the
        // reverse.
        m_MerlockPowerDisplay.Show(aColor == EPowerColor.NONE);
        m_PowerGrid.m_PowerIconTransform.gameObject.SetActive(aColor != EPowerColor.NONE);
    }

    protected override void Start()
    {
        if (OnboardingManager.Instance.IsOnboardingActive)
        {
            // Subscribing before base.Start makes InitOnboarding run again for each newly
            // completed step while this screen exists.
            OnboardingManager.Instance.OnOnboardingStepCompleted += InitOnboarding;
        }

        base.Start();

        // Called directly as well, so the current step is handled on entry; the final branch also
        // covers power mastery after the scripted steps.
        InitOnboarding();

        UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ToastScreen);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            // Pressing H queues one quest toast for each quest type value from 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                ToastManager.Instance.AddQuestToast((EQuestType)i);
            }
        }
    }

    /// <summary>
    /// Checks the current step against each scripted step in turn and runs at most one branch,
    /// which may lock buttons, show a dialog or a tutorial arrow, or complete the step at once. If
    /// none match, mastery is not yet taught, a power is ready to master and the flow is past
    /// DialogAvaScanVideo, it locks the buttons until OnPowerMastered releases them.
    /// </summary>
    private void InitOnboarding()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokPowerIntro)
        {
            // SetButtonsInteractable locks the back, scan and grid buttons; the friend-share and
            // try-it buttons are held by onboarding disablers instead.
            SetButtonsInteractable(false);
            OnboardingManager.Instance.AddButtonDisabler(FriendShareButton.gameObject);
            OnboardingManager.Instance.AddButtonDisabler(m_TryItButton.gameObject);

            DialogManager.Instance.ShowDialog(
                                       EDialog.DialogMerlokPowerIntro,
                                       null,
                                       null, 
                                       true,
                                       EDialogDirection.Left);
            // Completed right after the dialog opens, because no close callback is passed.
            OnboardingManager.Instance.CompleteCurrentStep();
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.WaitPowerVO)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokClickBack)
        {
            // The step is completed first; then only the back button is left usable and the arrow
            // points at it.
            OnboardingManager.Instance.CompleteCurrentStep();

            SetButtonsInteractable(false);
            m_BackButton.interactable = true;

            OnboardingManager.Instance.AddButtonDisabler(FriendShareButton.gameObject);
            OnboardingManager.Instance.AddButtonDisabler(m_TryItButton.gameObject);

            DialogManager.Instance.ShowDialog(EDialog.DialogMerlokClickBack,
                                       null,
                                       null, 
                                       true,
                                       EDialogDirection.Left);
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_BackButton.transform, m_ScreenCameras[0],
                                                                        TutorialArrowScreen.ArrowOrientation.Up);
        
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_2)
        {
            OnboardingManager.Instance.AddButtonDisabler(FriendShareButton.gameObject);
            OnboardingManager.Instance.AddButtonDisabler(m_TryItButton.gameObject);

            // Let's keep the return button interactable though
            m_BackButton.interactable = true;
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogAvaRealScan)
        {
            // OnDialogDone completes this step when the dialog closes.
            m_BackButton.interactable = false;
            DialogManager.Instance.ShowDialog(EDialog.DialogAvaRealScan,
                                              OnDialogDone,
                                              null,
                                              true,
                                              EDialogDirection.Left);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PlayFakeScanPowerVideo)
        {
            m_BackButton.interactable = false;
            // The press that follows goes to OnClickScanButton, which plays the fake scan video
            // for this step.
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(ScanButton.transform, m_ScreenCameras[0],
                                                                    TutorialArrowScreen.ArrowOrientation.Up);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower)
        {
            SetButtonsInteractable(false);
            // Everything is locked except the scan button.
            ScanButton.interactable = true;
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogAvaScanVideo)
        {
            m_BackButton.interactable = false;
            DialogManager.Instance.ShowDialog(EDialog.DialogAvaScanVideo,
                                              OnDialogDone,
                                              null,
                                              true,
                                              EDialogDirection.Left);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnRealScanButton)
        {
            m_BackButton.interactable = false;
            // The second power's unlock sequence locked the scan button the arrow points at.
            ScanButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(ScanButton.transform, m_ScreenCameras[0],
                                                                    TutorialArrowScreen.ArrowOrientation.Up);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnBackButton)
        {
            // Completed at once; the back button is unlocked and marked by the arrow so leaving
            // the screen is the next action.
            OnboardingManager.Instance.CompleteCurrentStep();
            // Back button needs to be interactible for the onboarding
            m_BackButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_BackButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Up);
        }
        else if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) &&
                 ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() != EPower.NONE &&
                 OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo)
        {
            // Only chowing the power mastery popup once
            if (OnboardingManager.Instance.CurrentSingleOnboardingSubStep != 2)
            {
                // Sub-step 2 is written when the popup closes, so a later visit skips the popup
                // while the buttons below are still locked.
                Action OnPowerMastereyPopupCloseDelegate = OnPowerMasteryPopupClosed;
                UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.IntroPowerMasteryPopup, OnPowerMastereyPopupCloseDelegate);
            }
            OnboardingManager.Instance.AddButtonDisabler(FriendShareButton.gameObject);
            OnboardingManager.Instance.AddButtonDisabler(m_TryItButton.gameObject);
            SetButtonsInteractable(false);
        }
    }

    /// <summary>
    /// Marks the popup as seen, jumps the grid to the first power ready to master and locks grid
    /// navigation, which stays locked until OnPowerMastered unlocks it.
    /// </summary>
    private void OnPowerMasteryPopupClosed()
    {
        OnboardingManager.Instance.CurrentSingleOnboardingSubStep = 2;
        EPower eType = ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster();
        m_PowerGrid.SetNextPage(eType, true);
        m_PowerGrid.LockNavigation();
    }

    private void OnDialogDone()
    {
        // Both dialog steps end the same way: the step is completed only when its dialog closes.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogAvaScanVideo)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogAvaRealScan)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
        }
        
    }

    public void OnClickCollection()
    {
        // Ignored while the camera restriction check is running, like the other button handlers
        // below.
        if (ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning)
        {
            return;
        }

        m_PowerGrid.gameObject.SetActive(true);
        ((PowerCollectionInfoPanel)m_PowerInfoPanel).SetPowerInfoInteractivity(true);
    }

    protected override void OnPowerSelected(PowerIcon aPowerIcon)
    {
        base.OnPowerSelected(aPowerIcon);
    }

    protected override void OnLockAllNavigation()
    {
        base.OnLockAllNavigation();

        // Null-checked because the navigation lock hooks may run when no scan button is assigned.
        if (ScanButton != null)
        {
            ScanButton.interactable = false;
        }
    }

    protected override void OnUnlockAllNavigation()
    {
        base.OnUnlockAllNavigation();

        if (ScanButton != null)
        {
            ScanButton.interactable = true;
        }
    }

    public void OnClickScanButton()
    {
        // There are three paths: the fake video at PlayFakeScanPowerVideo; the real scan at
        // ShowArrowOnRealScanButton, with mission data cleared and a failure callback; and
        // otherwise a plain camera check with no failure callback.
        if(OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PlayFakeScanPowerVideo)
        {
            OnboardingManager.Instance.HideTutorialArrow();
            OnboardingManager.Instance.PlayFakeVideoScan();
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnRealScanButton)
        {
            CombatTransitionManager.Instance.CurrentMissionData = null;
            OnboardingManager.Instance.HideTutorialArrow();
            ApplicationManager.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, this, ValidateCameraRestrictionFail);
        }
        else
        {
            ApplicationManager.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, this);
        }
    }

    private void ValidateCameraRestrictionFail()
    {
        // A failed camera check still completes this step, so the flow advances as it does on
        // success, but no scan begins.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnRealScanButton)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
        }
    }


    private void ValidateCameraRestrictionSuccess()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnRealScanButton)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
        }

        // The scan begins only on success, after any step completion.
        CombatTransitionManager.Instance.BeginScan();
    }

    public void OnClickFriendScan()
    {
        if (ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning)
        {
            return;
        }

        // Puts the selected power in slot 0: it is swapped there if equipped elsewhere, or written
        // there if not equipped. Nothing changes when GetEquippedPowers returns null.
        if (InventoryManager.Instance.GetEquippedPowers() != null)
        {
            if (InventoryManager.Instance.IsPowerEquipped(mSelectedPower))
            {
                int oPowerIndex = InventoryManager.Instance.GetEquippedPowerIndex(mSelectedPower);
                if (oPowerIndex != 0)
                {
                    InventoryManager.Instance.SwapPower(0,oPowerIndex);    
                }
            }
            else
            {
                InventoryManager.Instance.SetPowerAtIndex(0, mSelectedPower);
            }  
        }
        

        // Subscribed before the scene change so the selected power can be handed to the friend
        // scan screen once it loads.
        ScreenManager.OnScreenLoaded += OnFriendScanScreenLoaded;

        GameAudioManager.Instance.PlayMusic(EMusic.FriendScan);
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.FriendScan);
    }

    private void OnFriendScanScreenLoaded(RData aRData, UIScreen aScreen)
    {
        // Other screens loading in between are ignored; the handler unsubscribes itself only on
        // the friend scan screen.
        if (aRData == EScreenMap.Value[EScreen.FriendScanScreen].m_Screen)
        {
            ScreenManager.OnScreenLoaded -= OnFriendScanScreenLoaded;

            FriendScanScreen ScanScreen = (FriendScanScreen)aScreen;
            ScanScreen.SetPower(mSelectedPower);
        }
    }

    public void OnClickTryPowerButton()
    {
        if (ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning)
        {
            return;
        }

        // The party is reset to the last first-used knight alone, and only the selected power is
        // equipped, in slot 0, before the try-it mission starts.
        EKnightType eKnight = ProgressionManager.Instance.GetLastFirstUsedKnight();
        ProgressionManager.Instance.ClearParty();
        ProgressionManager.Instance.AddPlayerToParty(eKnight);
        InventoryManager.Instance.ClearEquipedPower();
        InventoryManager.Instance.SetPowerAtIndex(0, mSelectedPower);

        // 2147483647f is int.MaxValue written as a float, passed as the charge amount.
        PowerActivationManager.Instance.ChargePower(2147483647f);

        CombatTransitionManager.Instance.BeginCombat(CombatManager.Instance.m_TryItNowMissionData.target as MissionData);
        // For GREATEST_HITS, slot 1 gets STRONGHOLD_OF_RESOLUTION and it is recorded as last used;
        // this happens after BeginCombat has been called.
        if (mSelectedPower == EPower.GREATEST_HITS)
        {
            InventoryManager.Instance.SetPowerAtIndex(1, EPower.STRONGHOLD_OF_RESOLUTION);
            PowerActivationManager.Instance.LastUsedPower = EPower.STRONGHOLD_OF_RESOLUTION;
        }
        
    }

    public override void OnClickBack()
    {
        // Both the on-screen button and the back key are blocked while onboarding has locked the
        // back button or the camera check is running.
        if (m_BackButton.interactable && ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning == false)
        {
            base.OnClickBack();
        }
    }

    protected void OnDestroy()
    {
        //Reset the Onboarding Delegate just in case
        //Reset the completed delegate for the next tutorial
        OnboardingManager.Instance.OnOnboardingStepCompleted -= InitOnboarding;

        // A line sound still playing is stopped with a plain Stop(), unlike StopLineSound.
        if (m_MerlokLinesProgressSound != null && m_MerlokLinesProgressSound.IsPlaying())
        {
            m_MerlokLinesProgressSound.Stop();
            m_MerlokLinesProgressSound = null;
        }

        m_PowerGrid.OnTabClicked -= OnTabClicked;

        OnboardingManager.Instance.HideTutorialArrow();
        InputManager.Instance.UnregisterBackButton(OnClickBack);
        FXManager.Instance.RemoveUISpecificPools();
        ((PowerCollectionInfoPanel)m_PowerInfoPanel).OnPowerMastered -= OnPowerMastered;
        // Only saves when a power was mastered during this visit.
        if (m_HaveMasteredPower) 
        {
            SaveManager.Instance.SaveGameData(null);
        }
        // Checked with IsInstantiated, so no screen manager is accessed through Instance unless
        // one exists.
        if (UnityScreenManagerGame.IsInstantiated)
        {
            UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.ToastScreen);
        }
        base.OnDestroy();
    }

    private void OnPowerMastered(GenericPowerData aPowerData, PlayingFX aStarFX)
    {
        // Sets the save flag and updates the grid with the star effect. If mastery onboarding is
        // pending and the flow is past ShowArrowOnRealScanButton, it completes that step and
        // undoes the locks set by InitOnboarding and OnPowerMasteryPopupClosed.
        m_HaveMasteredPower = true;
        m_PowerGrid.UpdatePowerMastered(aPowerData, aStarFX);
        // Onboarding complete
        if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) &&
            OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.ShowArrowOnRealScanButton)
        {
            OnboardingManager.Instance.HideTutorialArrow();
            OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.PowerMastery, true);

            SetButtonsInteractable(true);
            OnboardingManager.Instance.RemoveButtonDisabler(FriendShareButton.gameObject);
            OnboardingManager.Instance.RemoveButtonDisabler(m_TryItButton.gameObject);
            m_PowerGrid.UnlockNavigation();
        }
    }

    private void SetButtonsInteractable(bool aValue)
    {
        // Covers the back button, the scan button and the grid buttons; the friend-share and
        // try-it buttons are not included.
        m_BackButton.interactable = aValue;
        ScanButton.interactable = aValue;
        m_PowerGrid.SetButtonsInteractable(aValue);
    }

    public AudioObject PlaySound(string aSoudName)
    {
        return GameAudioManager.Instance.Play2DSound(aSoudName);
    }

    public void StartLineSound()
    {
        // Only the first of overlapping calls starts the sound, and a negative count is reset to 0
        // first. Example: Start, Start, Stop, Stop plays one sound, and it is stopped on the
        // second Stop.
        if (m_MerlokLinesProgressCount <= 0)
        {
            m_MerlokLinesProgressSound = PlaySound(LINE_UNLOCK_SFX);
            m_MerlokLinesProgressCount = 0;
        }
        m_MerlokLinesProgressCount++;
    }

    public void StopLineSound()
    {
        // Pre-decrement: a Stop with no matching Start takes the count to -1, which is then
        // clamped back to 0.
        if ((--m_MerlokLinesProgressCount) <= 0)
        {
            m_MerlokLinesProgressCount = 0;
            if (m_MerlokLinesProgressSound != null)
            {
                m_MerlokLinesProgressSound.Stop(0.25f);
            }
            m_MerlokLinesProgressSound = null;
        }
    }

    public override void OnPowerGridFinishedLoading()
    {
        base.OnPowerGridFinishedLoading();
        // Applied after the grid has loaded: the selection, the grid page and the info panel are
        // all set to the requested power, which is then cleared.
        if (FirstPowerToSelect != EPower.NONE)
        {
            mSelectedPower = FirstPowerToSelect;
            m_PowerGrid.OpenPageAndSelectPower(FirstPowerToSelect);
            m_PowerInfoPanel.SetPower(FirstPowerToSelect);
            FirstPowerToSelect = EPower.NONE;
        }
    }

}
