/// <summary>
/// The main menu (the hub): its items lock it while one of them is busy and check the lock before
/// acting; the account state is checked when it opens.
/// </summary>
public class MainMenuUI : UIScreenWithLogin
{
    public bool ButtonLocked { get; set; }

    private void Start()
    {
        AnalyticsManager.ScreenAnalytics.StartLogMainMenuScreenEvent();
        InitLogin();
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
