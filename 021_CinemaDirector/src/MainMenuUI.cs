using BelmeZa;
using UnityEngine.UI;

/// <summary>
/// The main menu (the hub): its items lock it while one of them is busy and check the lock before
/// acting; the account state is checked when it opens. Its buttons open the Fortrex menu, the
/// options and the world map.
/// </summary>
public class MainMenuUI : UIScreenWithLogin
{
    public Button m_FortrexMenuButton;

    public bool ButtonLocked { get; set; }

    private void Start()
    {
        AnalyticsManager.ScreenAnalytics.StartLogMainMenuScreenEvent();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        InitLogin();
        InitOnboarding();
    }

    /// <summary>
    /// The onboarding's first mission ends here: Merlok's dialog, then the arrow on the Fortrex menu button.
    /// </summary>
    private void InitOnboarding()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.LoadMainMenu)
        {
            OnboardingManager.Instance.CompleteCurrentStep();
            DialogManager.Instance.ShowDialog(EDialog.DialogMerlokFortrexMenu, OnDialogMerlokFortrexMenuDone);
        }
    }

    private void OnDialogMerlokFortrexMenuDone()
    {
        OnboardingManager.Instance.CompleteCurrentStep();
        OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_FortrexMenuButton.transform, m_ScreenCameras[0]);
    }

    public void OnFortrexMenuClick()
    {
        if (!ButtonLocked)
        {
            if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ClickFortrexMenu)
            {
                OnboardingManager.Instance.CompleteCurrentStep();
                OnboardingManager.Instance.HideTutorialArrow();
            }
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.FortrexMenu);
        }
    }

    public void OnOptionsClick()
    {
        if (!ButtonLocked)
        {
            AnalyticsManager.ScreenAnalytics.EndLogMainMenuScreenEvent("OptionsButton");
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.OptionsScreen, null, true);
        }
    }

    public void OnWorldMapClick()
    {
        if (!ButtonLocked)
        {
            AnalyticsManager.ScreenAnalytics.EndLogMainMenuScreenEvent("WorldMapButton");
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap);
        }
    }

    protected override EErrorCode GetTryConnectErrorCode()
    {
        return EErrorCode.MAINMENU_TRYCONNECT;
    }

    protected override string GetLoginSourceName()
    {
        return "MainMenu";
    }
}
