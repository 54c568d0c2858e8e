using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map's HUD: its buttons, its compasses (one per type, pointing at a target) and the
/// entry to the boss gauntlet.
/// </summary>
public class WorldMapHUD : UIScreen
{
    public GameObject m_Content;
    public Button[] m_Buttons = new Button[0];
    public Compass m_CompassPrefab;
    public Transform m_CompassParent;
    public Camera m_WorldCamera;
    public GameObject m_QuestNotifIcon;
    public Button m_FortrexMenuButton;
    public Button m_QuestButton;
    /// <summary>
    /// The gauntlet's mission of each boss, by boss index.
    /// </summary>
    public RData[] m_GauntletMissions = new RData[0];

    [HideInInspector] public bool m_IsShown = true;

    public event Action WorldMapHUDVisible;

    private readonly Dictionary<Compass.EType, Compass> m_Compasses = new Dictionary<Compass.EType, Compass>();
    private bool m_ButtonsInteractables = true;

    public bool ButtonsInteractables
    {
        get { return m_ButtonsInteractables; }
        set { SetButtonsInteractability(value); }
    }

    /// <summary>
    /// The mission confirm being shown, or null.
    /// </summary>
    public MissionConfirm MissionConfirm
    {
        get { return ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MissionConfirm].m_Screen) as MissionConfirm; }
    }

    private void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        InitOnboarding();
    }

    /// <summary>
    /// Back from the onboarding's mission 1_3: Merlok's third power dialog, then the arrow on the Fortrex menu button.
    /// Back from mission 2_2: the mech upgrade teaser, then the arrow on the Fortrex menu button.
    /// Macy's, Aaron's and Lance's mech unlock popups: their close unlocks the mech.
    /// Back from mission 2_4: the quest intro popup, then the arrow on the quest button.
    /// The shop step: the world minimap, the Fortrex and the HUD held until its Aurumville zoom.
    /// </summary>
    private void InitOnboarding()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokThirdPower)
        {
            DialogManager.Instance.ShowDialog(EDialog.DialogMerlokThirdPower, OnStepDoneArrowOnFortrexMenu);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupMechUpgrade)
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PopupMechUpgradeTeaser, (Action)OnStepDoneArrowOnFortrexMenu);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupMacyMechUnlock)
        {
            PopupManagerGame.Instance.ShowMechUnlockPopup(EKnightType.Macy, () => OnMechUnlockPopupClosed(EKnightType.MacyMech));
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupAaronMechUnlock)
        {
            PopupManagerGame.Instance.ShowMechUnlockPopup(EKnightType.Aaron, () => OnMechUnlockPopupClosed(EKnightType.AaronMech));
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupQuest)
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.IntroQuestPopup, (Action)OnPopupQuestDone);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupShop)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls();
            SetButtonsInteractability(false);
            OnWorldMinimapClick(false);
        }
        else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupLanceMechUnlock)
        {
            PopupManagerGame.Instance.ShowMechUnlockPopup(EKnightType.Lance, () => OnMechUnlockPopupClosed(EKnightType.LanceMech));
        }
    }

    private void OnMechUnlockPopupClosed(EKnightType aMech)
    {
        ProgressionManager.Instance.UnlockCharacter(aMech);
        OnboardingManager.Instance.CompleteCurrentStep();
    }

    private void OnPopupQuestDone()
    {
        OnboardingManager.Instance.CompleteCurrentStep();
        OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_QuestButton.transform, m_ScreenCameras[0]);
    }

    private void OnStepDoneArrowOnFortrexMenu()
    {
        OnboardingManager.Instance.CompleteCurrentStep();
        OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_FortrexMenuButton.transform, m_ScreenCameras[0]);
    }

    public void SetButtonsInteractability(bool aInteractable)
    {
        m_ButtonsInteractables = aInteractable;
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].interactable = aInteractable;
        }
    }

    public void ShowHud()
    {
        m_Content.SetActive(true);
        m_IsShown = true;
        if (WorldMapHUDVisible != null)
        {
            WorldMapHUDVisible();
        }
    }

    public void HideHud()
    {
        m_Content.SetActive(false);
        m_IsShown = false;
    }

    /// <summary>
    /// Points the compass of aType at aTarget, making it if needed.
    /// </summary>
    public void AddCompass(Transform aTarget, Compass.EType aType)
    {
        Compass vCompass;
        if (!m_Compasses.TryGetValue(aType, out vCompass))
        {
            vCompass = Instantiate(m_CompassPrefab, m_CompassParent);
            vCompass.SetCompassType(aType);
            vCompass.SetCamera(m_WorldCamera);
            m_Compasses[aType] = vCompass;
        }
        vCompass.SetTarget(aTarget);
    }

    public void DestroyCompass(Compass.EType aType)
    {
        Compass vCompass;
        if (m_Compasses.TryGetValue(aType, out vCompass))
        {
            m_Compasses.Remove(aType);
            Destroy(vCompass.gameObject);
        }
    }

    /// <summary>
    /// Shows the quest button's notification while a quest needs the player.
    /// </summary>
    public void RefreshIcon()
    {
        m_QuestNotifIcon.SetActive(MonoSingleton<QuestManager>.Instance.HasNotifIcon());
    }

    /// <summary>
    /// Opens the world minimap, the teleport one with aIsTeleport.
    /// </summary>
    public void OnWorldMinimapClick(bool aIsTeleport)
    {
        UnityScreenManagerGame.Instance.ShowWidgetScreen(aIsTeleport ? EScreen.TeleportMinimap : EScreen.WorldMinimap);
    }

    /// <summary>
    /// Opens the Fortrex menu; the Fortrex stands still until the menu is closed.
    /// </summary>
    public void OnFortrexMenuClick()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu2
            || OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.HideTutorialArrow();
        }
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);
        UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.FortrexMenu);
    }

    public void OnMainMenuClick()
    {
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.Stop();
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.MainMenu, true, new ScreenInfo(EScreen.MainMenu));
    }

    public void OnQuestClick()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickQuestMenu)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.HideTutorialArrow();
        }
        MonoSingleton<PopupManagerGame>.Instance.ShowQuestMenuPopup();
    }

    public void OnGauntletClick()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowGauntletPopup(null);
    }

    public MissionData GetCurrentGauntletMissionData(int aBossId)
    {
        return m_GauntletMissions[aBossId].target as MissionData;
    }
}
