/*
 * Drives the Fortrex menu widget, a set of buttons that each hide the menu and then load another
 * scene or popup. Awake first runs the onboarding setup, which may lock every button but one and
 * point a tutorial arrow at it; Start then hides buttons whose features are off and registers the
 * back button handler. Each navigation click passes through CanClick, which refuses during a
 * screen transition or zone load and otherwise follows the lock state of the world map HUD or main
 * menu; on success it records which button was pressed and hides the menu. That recorded value is
 * sent to analytics when the screen is disabled.
 */
using System;
using BelmeZa;
using UnityEngine;
using BestHTTP;
using UnityEngine.UI;

public class FortrexHUD : UIScreen
{
	public ButtonIgloo m_PowerCollectionButton;
	public ButtonIgloo m_MechUpgradeButton;
    public ButtonIgloo m_GarageButton;
    public ButtonIgloo m_LeaderboardButton;
	public ButtonIgloo m_ChallengeButton;
	public ButtonIgloo m_CraftingButton;
    public ButtonIgloo m_KnightEquimentButton;
    public ButtonIgloo m_IPHubVideos;
    public ButtonIgloo m_CloseButton;

    enum ButtonClicked
    {
        NONE,
        CLOSE,
        POWER,
        KNIGHT,
        GARAGE,
        LEADERBOARD,
        CHALLENGE,
        CRAFTING,
        VIDEO,
        MECH
    }

    /// <summary>
    /// The last button that got through CanClick, or CLOSE from the close path. OnDisable reports
    /// it as its name plus "Button": POWER gives "POWERButton", and it stays NONE if the menu goes
    /// away with no click.
    /// </summary>
    private ButtonClicked m_ButtonClicked = ButtonClicked.NONE;

    protected void OnDestroy()
    {
        // Pairs with the registration in Start, so the back handler does not outlive this screen.
        InputManager.Instance.UnregisterBackButton(OnBackClick);
    }

    public void OnBackClick()
    {
        // While the tutorial is pointing at a button on this menu, back is refused with a popup
        // and the handler stays registered, so a later back press is checked again.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu || OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMechUpgrade ||
            OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu2 || OnboardingManager.Instance.CurrentSingleOnboardingSubStep == (int)EPowerMasteryStep.ClickPowerCollection ||
            IsSinglePowerMasteryTutorialOngoing())
        {
            PopupManagerGame.Instance.ShowForbiddenBackButton();
            return;
        }

        // Goes through the close button's own listeners. It then unregisters, so further back
        // presses no longer reach this menu.
        this.m_CloseButton.onClick.Invoke();

        InputManager.Instance.UnregisterBackButton(OnBackClick);
    }


    void Awake()
    {
        // Onboarding setup runs in Awake, so the tutorial button locks are applied before Start
        // adjusts which buttons are visible.
        InitOnboarding();
    }

    /// <summary>
    /// True while power mastery is not yet done, the player is past DialogAvaScanVideo and
    /// some power is ready to master.
    /// </summary>
    bool IsSinglePowerMasteryTutorialOngoing()
    {
        bool singleOnboardingPowerMasteryCompleted = OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery);
        // Relies on the order of EOnboardingStep: any step declared after DialogAvaScanVideo
        // counts as past it.
        if (singleOnboardingPowerMasteryCompleted || OnboardingManager.Instance.CurrentOnboardingStep <= EOnboardingStep.DialogAvaScanVideo)
        {
            return false;
        }
        else
        {
            return ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() != EPower.NONE;
        }
    }

    /// <summary>
    /// The branches are checked in order and only the first match applies, so the power mastery
    /// sub-step takes precedence over the main onboarding steps. Each branch disables the buttons,
    /// re-enables the one the tutorial needs and anchors an arrow on it using the first screen
    /// camera.
    /// </summary>
    void InitOnboarding()
    {
        if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) && OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo &&
            ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() != EPower.NONE && OnboardingManager.Instance.CurrentSingleOnboardingSubStep == (int)EPowerMasteryStep.ClickPowerCollection)
        {
            // Same conditions as IsSinglePowerMasteryTutorialOngoing, but only at the
            // ClickPowerCollection sub-step.
            DeactivateAllbutton();
            m_PowerCollectionButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_PowerCollectionButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu)
        {
            DeactivateAllbutton();
            m_PowerCollectionButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_PowerCollectionButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMechUpgrade)
        {
            DeactivateAllbutton();
            m_MechUpgradeButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_MechUpgradeButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu2)
        {
            DeactivateAllbutton();
            m_PowerCollectionButton.interactable = true;
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_PowerCollectionButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }
    }

    /// <summary>
    /// Only interaction is turned off, and the buttons stay visible. In this class, only the
    /// tutorial target is switched back on.
    /// </summary>
    private void DeactivateAllbutton()
    {
        m_PowerCollectionButton.interactable = false;
        m_MechUpgradeButton.interactable = false;
        m_GarageButton.interactable = false;
        m_LeaderboardButton.interactable = false;
        m_ChallengeButton.interactable = false;
        m_CraftingButton.interactable = false;
        m_KnightEquimentButton.interactable = false;
        m_CloseButton.interactable = false;
    }

    void Start()
    {
        // The optional buttons are shown only when their feature flag on the onboarding manager is
        // set.
        m_MechUpgradeButton.gameObject.SetActive(OnboardingManager.Instance.IsMechUpgradeActive);
        m_LeaderboardButton.gameObject.SetActive(false); // Disabled for MVP
        m_ChallengeButton.gameObject.SetActive(OnboardingManager.Instance.IsChallengeActive);
        m_CraftingButton.gameObject.SetActive(OnboardingManager.Instance.IsCraftingActive);

        // Back handling starts here. It is removed either when a back press closes the menu or in
        // OnDestroy.
        InputManager.Instance.RegisterBackButton(OnBackClick);
    }

    void OnEnable()
    {
        // Opens the analytics timing for this menu. OnDisable closes it with the recorded button
        // name.
        AnalyticsManager.ScreenAnalytics.StartLogFortrexMenuScreenEvent();
    }

    void OnDisable()
    {
        AnalyticsManager.ScreenAnalytics.EndLogFortrexMenuScreenEvent(m_ButtonClicked.ToString() + "Button");
    }

    /// <summary>
    /// Gatekeeper for every navigation button. It returns false during a screen transition or while
    /// the world map is loading a zone. On the world map it follows the HUD's ButtonsInteractables
    /// and stops the Fortrex when the click is allowed. Otherwise it follows the main menu's
    /// ButtonLocked, and if neither screen is found the click is refused. A true result has already
    /// stored the button and hidden this menu, so callers only load their target.
    /// </summary>
    bool CanClick(ref Action aCallback, ButtonClicked aButtonClicked)
    {
        if (MonoSingleton<UnityScreenManagerGame>.Instance.IsTransitioning)
            return false;

        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_IsLoadingZone)
        {
            return false;
        }

        bool canClick = false;
        WorldMapHUD worldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
        if (worldMapHUD != null)
        {
            canClick = worldMapHUD.ButtonsInteractables;
            if (canClick)
                MonoSingleton<WorldMapManager>.Instance.m_Fortrex.Stop();
        }
        else
        {
            MainMenuUI mainMenuUI = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenu).m_Screen) as MainMenuUI;
            if (mainMenuUI != null)
            {
                canClick = !mainMenuUI.ButtonLocked;
            }
        }
        if (canClick)
        {
            m_ButtonClicked = aButtonClicked;
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.FortrexMenu);
        }
        return canClick;
    }

    bool CanClick_NoCallback(ButtonClicked aButtonClicked)
    {
        // CanClick takes the callback by ref, so a local variable is needed in order to pass null.
        Action aCallBack = null;
        return CanClick(ref aCallBack, aButtonClicked);
    }

    public void OnFortrexMenuClose()
    {
        // Set before hiding, so the value is already stored if hiding the widget disables this
        // screen and triggers OnDisable.
        m_ButtonClicked = ButtonClicked.CLOSE;

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.FortrexMenu);
        // Undoes the Fortrex stop that CanClick performs on the world map. It is skipped when no
        // world map manager exists.
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
            ReEnableFortrexControls();
    }

    public void OnClickPowerCollection()
    {
        if (CanClick_NoCallback(ButtonClicked.POWER))
        {
            // A tutorial step aimed at this button is completed and its arrow removed before the
            // scene change. The third branch repeats InitOnboarding's power mastery test but
            // advances a sub-step instead of the main step.
            if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu)
            {
                OnboardingManager.Instance.CompleteCurrentStep();
                OnboardingManager.Instance.HideTutorialArrow();
            }
            else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPowerCollectionMenu2)
            {
                OnboardingManager.Instance.CompleteCurrentStep();
                OnboardingManager.Instance.HideTutorialArrow();
            }
            else if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) && OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo &&
                    ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster() != EPower.NONE && OnboardingManager.Instance.CurrentSingleOnboardingSubStep == (int)EPowerMasteryStep.ClickPowerCollection)
            {
                OnboardingManager.Instance.CompleteSingleOnboardingSubStep();
                OnboardingManager.Instance.HideTutorialArrow();
            }


            ScreenInfo screenInfo = new ScreenInfo(EScreen.PowerCollectionScreen);
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerCollection, true, screenInfo, true, false, true);
        }
    }

    public void OnKnightEquipmentClick()
    {
        if (CanClick_NoCallback(ButtonClicked.KNIGHT))
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.KnightUpgradeRoom, true, null, true, false, true);
            // Looked up after the level change. When the world map HUD is absent but the main menu
            // exists, the main menu's analytics timing is also closed with "KnightUpgradeButton".
            WorldMapHUD worldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
            if (worldMapHUD == null)
            {
                MainMenuUI mainMenuUI = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenu).m_Screen) as MainMenuUI;
                if (mainMenuUI != null)
                    AnalyticsManager.ScreenAnalytics.EndLogMainMenuScreenEvent("KnightUpgradeButton");
            }
        }
    }

    public void OnMechUpgradeClick()
    {
        if (CanClick_NoCallback(ButtonClicked.MECH))
        {
            // Completes the mech upgrade tutorial step only if it is the current one, before
            // loading the upgrade room.
            if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMechUpgrade)
            {
                OnboardingManager.Instance.CompleteCurrentStep();
                OnboardingManager.Instance.HideTutorialArrow();
            }
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.MechUpgradeRoom, true, null, true, false, true);
        }
    }

    public void OnClickGarage()
    {
        if (CanClick_NoCallback(ButtonClicked.GARAGE))
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Garage, true, null, true, false, true);
        }
    }

    public void OnChallengeClicked()
    {
        Action aCallBack = null;
        if (CanClick(ref aCallBack, ButtonClicked.CHALLENGE))
        { 
            ScreenInfo screenInfo = new ScreenInfo(EScreen.ChallengePopup);
            // The challenge popup is opened inside the CraftGemScreen scene.
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.CraftGemScreen, true, screenInfo, true, false, true); 
        }
    }

    public void OnCraftingClicked()
    {
        Action aCallBack = null;
        if (CanClick(ref aCallBack, ButtonClicked.CRAFTING))
        {
            ScreenInfo screenInfo = new ScreenInfo(EScreen.CraftGemScreen, new object[] { false });
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.CraftGemScreen, true, screenInfo, true, false, true);
        }
    }

    public void OnLeaderboardClick()
    {
        Action aCallBack = null;
        if (CanClick(ref aCallBack, ButtonClicked.LEADERBOARD))
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GauntletPopup, new object[] { aCallBack, aCallBack });
        }
    }

    public void OnIpHubVideosClick()
    {
    }

    void ReEnableFortrexControls()
    {
        // Guards both the manager and its Fortrex before re-enabling controls.
        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

}
