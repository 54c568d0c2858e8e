using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first screen: shows the initial loading while the game boots, then enables its buttons
/// (play, account) once the game is launched; the account state is checked from then on.
/// </summary>
public class SplashScreen : UIScreenWithLogin
{
    public Button[] m_Buttons = new Button[0];
    public GameObject m_InitialLoading;

    private bool m_IsLoginInitialized;

    private void Start()
    {
        AnalyticsManager.ScreenAnalytics.StartLogSplashScreenEvent();
    }

    protected override EErrorCode GetTryConnectErrorCode()
    {
        return EErrorCode.SPLASHSCREEN_TRYCONNECT;
    }

    protected override string GetLoginSourceName()
    {
        return "SplashScreen";
    }

    public void ActivateButtons(bool aActive)
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].interactable = aActive;
        }
        if (aActive && !m_IsLoginInitialized)
        {
            m_IsLoginInitialized = true;
            InitLogin();
        }
    }

    /// <summary>
    /// Play: a first launch starts the onboarding with its intro video, a returning player goes to the world map.
    /// </summary>
    public void OnPlayClick()
    {
        ActivateButtons(false);
        AnalyticsManager.ScreenAnalytics.EndLogSplashScreenEvent();
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PlayIntroVideo)
        {
            OnboardingManager.Instance.PlayIntroVideo();
        }
        else
        {
            UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap);
        }
    }

    public void ActivateInitialLoading(bool aActive)
    {
        if (m_InitialLoading != null)
        {
            m_InitialLoading.SetActive(aActive);
        }
    }
}
