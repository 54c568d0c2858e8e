/*
 * Loading screen that turns off the splash screen's initial loading and keeps the device awake
 * while it exists. It fills a loading bar from a progress value pushed in through
 * UpdateProgressionData. The bar is refreshed each frame only after SetLoadingTextAndBG has been
 * called.
 */
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreloaderScreen : UIScreen
{
    /// <summary>
    /// Public progress fractions named after loading phases. Nothing in this class reads them.
    /// </summary>
    public const float PROGRESS_BUNDLE_SETUP = .1f;
    public const float PROGRESS_BUNDLE_DOWNLOAD = .9f;
    public const float PROGRESS_VIDEO_DOWNLOAD = .65f;
    public const float PROGRESS_CALIBRATION = .05f;

    public ImageIgloo m_Background;
    public ImageIgloo m_LoadingBar;
    public TextMeshProUGUI m_LoadingBarText;
    public TextMeshProUGUI m_LoadingWarning;
    float m_ProgressionPercent;
    bool m_DoUpdate;

    // Use this for initialization
    void Awake()
    {
        SplashScreen SplashScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.SplashScreen].m_Screen) as SplashScreen;

        if (SplashScreen != null)
        {
            SplashScreen.ActivateInitialLoading(false);
        }


        m_DoUpdate = false;
        m_LoadingBar.fillAmount = 0;
        m_ProgressionPercent = 0;

        // OnDestroy restores the system sleep setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    protected void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }


    /// <summary>
    /// Shows the background with both texts blank. The bar and its update flag are left unchanged.
    /// </summary>
    public void DisplayEmptyScreen()
    {
        m_Background.gameObject.SetActive(true);
        m_LoadingBarText.text = string.Empty;
        m_LoadingWarning.text = string.Empty;
    }

    public void SetLoadingTextAndBG(string aLoadingText, bool aDisplayBackground = false)
    {
        m_Background.gameObject.SetActive(aDisplayBackground);
        m_LoadingBarText.text = aLoadingText;
        m_LoadingWarning.text = LocalizationManager.GetTermTranslation("InitialLoading/02");
        // Turns on the per-frame bar refresh. Until this call the bar stays at 0, even if progress
        // has been reported.
        m_DoUpdate = true;
    }

    void Update()
    {
        if (m_DoUpdate)
        {
            // Progress reported between frames appears on the next Update. The value is used as
            // given, so callers pass a fraction such as 0.5 for a half-filled bar.
            m_LoadingBar.fillAmount = m_ProgressionPercent;
        }
    }

    public void UpdateProgressionData(float aProgressionPercent)
    {
        m_ProgressionPercent = aProgressionPercent;
    }
}
