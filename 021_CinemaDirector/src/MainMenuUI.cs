using BelmeZa;

/// <summary>
/// The main menu (the hub): its items lock it while one of them is busy and check the lock before
/// acting; the account state is checked when it opens. Its buttons open the Fortrex menu, the
/// options and the world map.
/// </summary>
public class MainMenuUI : UIScreenWithLogin
{
    public bool ButtonLocked { get; set; }

    private void Start()
    {
        AnalyticsManager.ScreenAnalytics.StartLogMainMenuScreenEvent();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        InitLogin();
    }

    public void OnFortrexMenuClick()
    {
        if (!ButtonLocked)
        {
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
