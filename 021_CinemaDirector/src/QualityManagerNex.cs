/*
 * Chooses and persists the graphics quality level and derives the screen resolution from it, on
 * top of a shared quality manager. Init records the startup screen size and subscribes to quality
 * changes. SetupInitialQuality then restores the saved level from PlayerPrefs, applies it and
 * reads whether the first calibration has run. Every quality change rescales from the startup
 * size, switches resolution only when the size differs, and saves the current level. Calibration
 * shows the preloader, starts the manager's FPS test and animates the last 5% of the progress bar;
 * when the test ends it marks calibration done, persists that, applies the result and cleans up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;	

public class QualityManagerNex : MonoSingleton<QualityManagerNex>
{
    /// <summary>
    /// Captured once in Init and never changed, so repeated scaling always starts from the startup
    /// size instead of compounding on an already reduced one.
    /// </summary>
    private Vector2 m_InitialScreenResolution = new Vector2();
    private Vector2 m_NewScreenResolution = new Vector2();
    /// <summary>
    /// Applied only at the Fastest level, and kept between 0.25 and 1.0 in 0.05 steps by the
    /// increment and decrement methods.
    /// </summary>
    private float   m_HardwareScalingFactor = 0.6f;
    private bool    m_IsFirstCalibrationDone;

    /// <summary>
    /// PlayerPrefs keys: the first stores the quality level as an int, the second stores 1 once a
    /// calibration has finished.
    /// </summary>
    private string QUALITY_KEY = "NexQualitySetting";
    private string FIRST_QUALITY_TEST_KEY = "NexFirstQualityTestDone";

    private List<string> m_SD_Forced_Devices = new List<string>()
    {
        "samsung SM-T580",
    };

    // Loc
    private const string FAST_QUALITY_LOC_ID ="Option/GraphicQuality/Lowest";
    private const string LOW_QUALITY_LOC_ID = "Option/GraphicQuality/Low";
    private const string MEDIUM_QUALITY_LOC_ID = "Option/GraphicQuality/Medium";
    private const string HIGH_QUALITY_LOC_ID = "Option/GraphicQuality/High";
    private const string POPUP_TITLE_LOC_ID = "Option/GraphicQuality";
    private const string CALIBRATION_START_LOC_ID = "DeviceCalibration/Merlok/Starting";
    private const string CALIBRATION_PROGRESS_LOC_ID = "DeviceCalibration/Merlok/InProgress";
           
    public bool IsFirstCalibrationDone
    {
        get
        {
            return m_IsFirstCalibrationDone;
        }
    }


    #region MonoSingleton
	protected override void Init()
	{
        // Get the initial max possible resolution for the current device
        m_InitialScreenResolution.x = Screen.width;
        m_InitialScreenResolution.y = Screen.height;

        // Register callback for quality change
        QualityManager.OnQualityChange += OnQualityChange;
    }

    public void SetupInitialQuality()
    {      
        // Quality has been found using the QualityManager during an app boot or has been changed manually by the player
        EQualitySettings l_InitialQuality;
        // Without a saved value the lowest level is used, so a first launch starts at Fastest
        // until calibration overrides it.
        if (PlayerPrefs.HasKey(QUALITY_KEY))
        {
            l_InitialQuality = (EQualitySettings)PlayerPrefs.GetInt(QUALITY_KEY, (int)EQualitySettings.Fastest);
        }
        else
        {
            l_InitialQuality = EQualitySettings.Fastest;
        }

        // Apply the initial quality setting
        SetQuality(l_InitialQuality);       
        // Called directly so the resolution is applied and the level saved whether or not
        // ForceQuality raises the change event itself.
        OnQualityChange((int)l_InitialQuality, null);
      
        // First time the player starts the app and the quality test is not done,
        // the system automatically checks the FPS and override the quality settings
        if (PlayerPrefs.HasKey(FIRST_QUALITY_TEST_KEY))
        {
            // Any nonzero stored value counts as done; a missing key, for example after
            // ClearInitialAutodetectQualitySettingCheck, means not done.
            m_IsFirstCalibrationDone = PlayerPrefs.GetInt(FIRST_QUALITY_TEST_KEY, 0) != 0 ? true : false; ;
        }
        else
        {
            m_IsFirstCalibrationDone = false;
        }
    }

    protected void OnDestroy()
    {
        QualityManager.OnQualityChange -= OnQualityChange;
        base.OnDestroy();
    }
    #endregion

    public string GetQualityLocalizedSettingName( EQualitySettings aNewQualitySetting ) 
    {
        string l_Key = string.Empty;
        // Fastest maps to the Low term rather than the Lowest one, and any value not listed falls
        // through to the High term.
        switch (aNewQualitySetting)
        {
            case EQualitySettings.Fastest:
                l_Key = LOW_QUALITY_LOC_ID;
                break;
            case EQualitySettings.Mid:
                l_Key = MEDIUM_QUALITY_LOC_ID;
                break;
            case EQualitySettings.High:
            default:
                l_Key = HIGH_QUALITY_LOC_ID;
                break;
        }

        return I2.Loc.LocalizationManager.GetTermTranslation(l_Key);
    }

    public void ClearInitialAutodetectQualitySettingCheck()
    {
        // After the key is deleted, the next SetupInitialQuality reports calibration as not done.
        PlayerPrefs.DeleteKey(FIRST_QUALITY_TEST_KEY);
    }


    public void SetQuality( EQualitySettings aNewQualitySetting )
    {
        // Any exception from ForceQuality is caught and discarded, so callers never see a failure
        // here.
        try
        {      
            BelmeZa.MonoSingleton<BelmeZa.QualityManager>.Instance.ForceQuality((int)aNewQualitySetting); 
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Takes the level as an int and does not read the settings argument. Example: a 1920x1080
    /// startup size at Fastest with factor 0.6 gives 1152x648, and any other level restores
    /// 1920x1080.
    /// </summary>
    public void OnQualityChange(int aQuality, BelmeZa.QualitySettings aQualitySettings)
    {
        m_NewScreenResolution.x = 0;
        m_NewScreenResolution.y = 0;

        //  Scaled-down hardware resolution
        if (aQuality == (int)EQualitySettings.Fastest)
        {
            m_NewScreenResolution.x = m_InitialScreenResolution.x * m_HardwareScalingFactor;
            m_NewScreenResolution.y = m_InitialScreenResolution.y * m_HardwareScalingFactor;
        }
        //  Full hardware support
        else 
        {
            m_NewScreenResolution.x = (int)m_InitialScreenResolution.x;
            m_NewScreenResolution.y = (int)m_InitialScreenResolution.y;
        }

        SetResolution(m_NewScreenResolution);

        // Saves the manager's current level rather than aQuality, so the stored value is whatever
        // the manager reports after the change.
        PlayerPrefs.SetInt(QUALITY_KEY, BelmeZa.MonoSingleton<BelmeZa.QualityManager>.Instance.CurrentQuality);
        PlayerPrefs.Save();
    }


    public System.Action OnResolutionChanged;

    /// <summary>
    /// Skips the switch and the OnResolutionChanged notification when the target already equals the
    /// current screen size, so repeating the same level costs nothing. The call reads the field
    /// rather than the argument; in every caller here both hold the same values.
    /// </summary>
    private void SetResolution(Vector2 aNewRes)
    {
        bool isRealResolutionChange = (aNewRes.x != Screen.width) || (aNewRes.y != Screen.height);
        if (isRealResolutionChange)
        {
            // The third argument requests full screen.
            Screen.SetResolution((int)m_NewScreenResolution.x, (int)m_NewScreenResolution.y, true);
            if (OnResolutionChanged != null)
            {
                OnResolutionChanged();
            }
        }
    }

    public EQualitySettings GetQuality()
    {
        return (EQualitySettings)BelmeZa.MonoSingleton<BelmeZa.QualityManager>.Instance.CurrentQuality;
    }

    public float GetHardwareScalingFactor()
    {
        return m_HardwareScalingFactor;
    }

    public void IncrementHardwareScalingFactor()
    {
        // Example: 0.6 becomes 0.65, and at 0.98 the sum 1.03 is clamped to 1.0. The change is
        // applied at once through OnQualityChange with the current level, which resizes only at
        // Fastest.
        m_HardwareScalingFactor += 0.05f;
        m_HardwareScalingFactor = Mathf.Min(1.0f, m_HardwareScalingFactor);

        OnQualityChange(MonoSingleton<QualityManager>.Instance.CurrentQuality, null /* Not used */);
    }

    public void DecrementHardwareScalingFactor()
    {
        // Example: 0.6 becomes 0.55, and at 0.27 the result 0.22 is raised to 0.25.
        m_HardwareScalingFactor -= 0.05f;
        m_HardwareScalingFactor = Mathf.Max(0.25f, m_HardwareScalingFactor);

        OnQualityChange(MonoSingleton<QualityManager>.Instance.CurrentQuality, null /* Not used */);
    }

    //  Start/Promt Diag Calibration
    public void StartQualityQualibration(bool aShowInitialPopup = false)
    {
        // Start popup
        if (aShowInitialPopup)
        {
            // With the popup, calibration starts only after the player confirms it through
            // OnCalibrationPopupConfirmation; without it the coroutine starts at once.
            string l_QualityPopupTitle = I2.Loc.LocalizationManager.GetTermTranslation(POPUP_TITLE_LOC_ID);
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(l_QualityPopupTitle,
                                                          I2.Loc.LocalizationManager.GetTermTranslation(CALIBRATION_START_LOC_ID), OnCalibrationPopupConfirmation);
        }
        else
        {
            StartCoroutine(InternalStartQualityCalibration());
        }
    }

    private void OnCalibrationPopupConfirmation()
    {
        StartCoroutine(InternalStartQualityCalibration());
    }

    private IEnumerator InternalStartQualityCalibration()
    {
        // Preloader for monitoring the FPS and grant the good performance
        PreloaderScreen l_Preloader = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;
        // Reuses a preloader that is already shown; otherwise it waits for the screen manager to
        // show one and takes it from the coroutine's result.
        if (l_Preloader == null)
        {
            BelmeZa.Coroutine<BelmeZa.UIScreen> l_AsyncShowPreloader = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
            yield return l_AsyncShowPreloader;
            l_Preloader = l_AsyncShowPreloader.Value as PreloaderScreen;
        }

        // Updating the preloader: the calibration fills the bar's last share, from 0.95 to 1.0
        m_ProgressInitialDownload = 0.95f;
        l_Preloader.SetLoadingTextAndBG(I2.Loc.LocalizationManager.GetTermTranslation(CALIBRATION_PROGRESS_LOC_ID), false);

        // Real Calibration
        // Forcing Quality Manager otherwise it won't do its default autodetection behavior
        MonoSingleton<QualityManager>.Instance.StartQualityCalibration(true);

        // Registering callback on the Quality meansurements
        QualityManager.OnQualityTestEnd += OnQualityTestEnd;

        // Reset before the progress coroutine starts, because that loop runs only while this flag
        // is false; OnQualityTestEnd later sets it to true and so ends the loop.
        m_IsFirstCalibrationDone = false;

        // Updating the preloader with fake data
        StartCoroutine(FakeCalibrationProgression(l_Preloader));
    }

    /// <summary>
    /// Starting point of the progress bar during calibration, shared by
    /// InternalStartQualityCalibration and FakeCalibrationProgression.
    /// </summary>
    private float m_ProgressInitialDownload = 0.95f;

    private IEnumerator FakeCalibrationProgression(PreloaderScreen aPreloader)
    {
        // The bar moves by elapsed time, not by real test progress, and assumes the test takes at
        // most four FPS sampling periods. Example: a 2 s period gives an 8 s window.
        float l_MaximumExpectedCalibrationTime = 4.0f * BelmeZa.MonoSingleton<BelmeZa.QualityManager>.Instance.m_TimeForFpsCalculator;

        float l_StartTime = Time.unscaledTime;
        float l_Dt = 0.0f;
        float l_ProgressionPercent = 0.0f;
        // Exits when calibration finishes or the window runs out, whichever comes first; after a
        // timeout the bar stays where it stopped.
        while (!m_IsFirstCalibrationDone && l_Dt < l_MaximumExpectedCalibrationTime)
        {           
            l_ProgressionPercent = l_Dt / l_MaximumExpectedCalibrationTime;
            // Example: 4 s into an 8 s window gives 0.5, so the bar shows 0.95 + 0.025 = 0.975.
            // Unscaled time keeps the bar moving even when the game's time scale is zero.
            aPreloader.UpdateProgressionData(m_ProgressInitialDownload + (l_ProgressionPercent * 0.05f));
            yield return new WaitForEndOfFrame();

            l_Dt = Time.unscaledTime - l_StartTime;
        }
    }

    public System.Action OnCalibrationCompleted;

    private void OnQualityTestEnd(int aQuality, BelmeZa.QualitySettings aQualitySettings)
    {
        bool l_ShowPopup = true;

        // For a minimum warranty of support, disabling specific message popup
        l_ShowPopup = false;

        // Ends the progress loop on its next frame.
        m_IsFirstCalibrationDone = true;

        PlayerPrefs.SetInt(FIRST_QUALITY_TEST_KEY, 1);
        PlayerPrefs.Save();

        // Forcing Lower resolution for specific devices
        if (m_SD_Forced_Devices.Contains(SystemInfo.deviceModel)) 
        {

            // For models in the forced list, the measured result is replaced with Fastest and
            // saved right away.
            MonoSingleton<QualityManager>.Instance.ForceQuality( (int)EQualitySettings.Fastest );
            PlayerPrefs.SetInt(QUALITY_KEY, (int)EQualitySettings.Fastest);
            PlayerPrefs.Save();
        }

        // Reapplies the resolution for whatever level is now current, measured or forced, and
        // saves it.
        OnQualityChange(MonoSingleton<QualityManager>.Instance.CurrentQuality, null);
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);

        // Unsubscribed here so a later test end does not repeat this work.
        QualityManager.OnQualityTestEnd -= OnQualityTestEnd;

        // l_ShowPopup is always false at this point, so the popup appears only when debug mode is
        // enabled.
        if (l_ShowPopup || AppDebugIniUtility.Instance.IsDebugEnabled)
        {
            string l_PopupTitle ="DEBUG POPUP";

            string l_InfoPopupTextFormat = "Calibration Complete, Current Quality: {0}";
            l_InfoPopupTextFormat = string.Format(l_InfoPopupTextFormat, GetQualityLocalizedSettingName(GetQuality()));
            
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(l_PopupTitle, l_InfoPopupTextFormat);
        }

        // Removing FPS_MEASURE game object
        GameObject l_GO = GameObject.Find(BelmeZa.MonoSingleton<BelmeZa.QualityManager>.Instance.m_FPSSaturatorItem.name + "(Clone)");
        if (l_GO != null)
        {
            Object.DestroyImmediate(l_GO);
        }

        // Flush the resources for a clean start
        StartCoroutine(ApplicationManager.UnloadUnusedAssets());

        // Listeners run last, after the preloader is hidden and the measuring object removed.
        if (OnCalibrationCompleted != null)
        {
            OnCalibrationCompleted();
        }
    }
}
