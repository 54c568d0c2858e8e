using UnityEngine.UI;

/// <summary>
/// The main menu (the hub): its buttons can be locked while an item of the hub is busy; the
/// account state is checked when it opens.
/// </summary>
public class MainMenuUI : UIScreenWithLogin
{
    public Button[] m_Buttons = new Button[0];

    private bool m_ButtonLocked;

    public bool ButtonLocked
    {
        get { return m_ButtonLocked; }
        set
        {
            m_ButtonLocked = value;
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].interactable = !value;
            }
        }
    }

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
