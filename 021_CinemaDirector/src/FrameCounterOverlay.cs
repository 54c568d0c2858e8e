/*
 * Shows a debug readout in a TextMeshPro label once per second. It holds the current frame rate,
 * optional frame-rate summaries for the current and previous scene, and optional memory figures,
 * with values wrapped in rich-text color tags. Start fetches the profilers and subscribes to save
 * events. Update adds up unscaled time to drive RefreshDisplay, which builds each string and
 * passes them to FillDisplayLabel. ShowLastLevelSampledData is called from outside to cache the
 * previous scene's summary, which every later refresh reuses. Save events start two-second
 * countdowns that keep the local and cloud save icons visible.
 */
using UnityEngine;
using TMPro;
using BelmeZa;


public class FrameCounterOverlay : BelmeZa.UIScreen
{
    #region Variables
    public TextMeshProUGUI m_FpsText;
   
    public GameObject m_LocalSaveIcon;
    public GameObject m_CloudSaveIcon;

    /// <summary>
    /// Unscaled seconds since the last refresh. It is reset to zero rather than reduced, so any
    /// time past one second is dropped.
    /// </summary>
    private float m_Dt = 0;
    /// <summary>
    /// Stays empty until ShowLastLevelSampledData runs with sampling enabled, then appears on every
    /// refresh until replaced.
    /// </summary>
    private string m_LastSceneFrameRateDataString = string.Empty;
    private FrameRateProfiler m_FrameRateProfiler = null;
    private MemoryProfiler m_MemoryProfiler = null;

    /// <summary>
    /// Bytes per megabyte, used with integer division, so 157286400 bytes shows as 150.
    /// </summary>
    private const int MBYTES = 1024 * 1024;
    private const string DATA_DISPLAY_FORMAT = "{0}\n{1}\n{2}\n{3}"; // FPS, current sample, last sample, memory info
    private const string FPS_FORMAT = "FPS:{0}";
    private const string FRAME_RATE_DATA_FORMAT = "{0} FPS: Avr:{1} Min:{2} Max:{3}";
    private const string TAG_FORMAT = "<color={0}>{1}</color>";
    private const string MEMORY_DATA_FORMAT = "Curr Mem: {0} Min Mem: {1} Max Mem: {2}";
    private const string GREEN_COLOR = "green";
    private const string YELLOW_COLOR = "yellow";
    private const string RED_COLOR = "red";
    private const string SPLASH_SCREEN_NAME = "SplashScreen";
    /// <summary>
    /// Memory thresholds in megabytes for GetMemoryColorTag: 300 and above gives yellow, 100 to 299
    /// gives red, below 100 gives green.
    /// </summary>
    private int m_MemoryLimitMax = 300;
    private int m_MemoryLimitMin = 100;
    /// <summary>
    /// Frame-rate thresholds for GetFrameRateColorTag: below 15 gives red, 15 to 19 gives yellow,
    /// 20 and above gives green.
    /// </summary>
    private int m_FrameRateGoodLimit = 20;
    private int m_FrameRateAverageLimit = 15;

    /// <summary>
    /// Seconds each save icon stays visible, set by the save callbacks and counted down in
    /// UpdateIconTiming.
    /// </summary>
    private float m_LocalSaveIconTotalTime = 0.0f;
    private float m_CloudSaveIconTotalTime = 0.0f;
    private const float MAX_DISPLAY_TIME_SAVE_ICON = 2.0f;
    #endregion


    #region Methods
    void Start()
    {
        // The frame-rate profiler reference is assigned only when its singleton already exists,
        // and its sampling switch is taken from a debug property here.
        if (MonoSingleton<FrameRateProfiler>.IsInstantiated)
        {
            m_FrameRateProfiler = MonoSingleton<FrameRateProfiler>.Instance;
            FrameRateProfiler.Instance.EnableSampling = EDebugProperty.ENABLE_FPS_SAMPLING.BoolValue;
        }

        m_MemoryProfiler = MonoSingleton<ApplicationManager>.Instance.MemoryProfiler;

        // These subscriptions are removed in OnDestroy so the save manager stops calling into a
        // destroyed overlay.
        MonoSingleton<SaveManager>.Instance.OnLocalSaveGame += OnLocalSaveGame;
        MonoSingleton<SaveManager>.Instance.OnCloudSaveGame += OnCloudSaveGame;
    }

    void OnDestroy()
    {
        MonoSingleton<SaveManager>.Instance.OnLocalSaveGame -= OnLocalSaveGame;
        MonoSingleton<SaveManager>.Instance.OnCloudSaveGame -= OnCloudSaveGame;

        base.OnDestroy();
    }


    void Update()
    {
        // Unscaled time keeps the one-second refresh running even when the time scale is zero.
        m_Dt += Time.unscaledDeltaTime;
        if (m_Dt >= 1.0f)
        {
            RefreshDisplay();
            m_Dt = 0.0f;
        }

        UpdateIconTiming();
    }


    void UpdateIconTiming()
    {
        // Each icon is hidden first and shown again only while its timer is positive, so it
        // disappears on the first frame after the countdown runs out.
        m_LocalSaveIcon.SetActive(false);

        if (m_LocalSaveIconTotalTime > 0.0f)
        {
            m_LocalSaveIcon.SetActive(true);
            // The countdown uses scaled delta time, so with a time scale of zero a shown icon
            // stays up.
            m_LocalSaveIconTotalTime -= Time.deltaTime;
        }

        m_CloudSaveIcon.SetActive(false);

        if (m_CloudSaveIconTotalTime > 0.0f)
        {
            m_CloudSaveIcon.SetActive(true);
            m_CloudSaveIconTotalTime -= Time.deltaTime;
        }
    }


    void OnLocalSaveGame()
    {
        // A save during a running countdown restarts it at the full two seconds rather than adding
        // to it.
        m_LocalSaveIconTotalTime = MAX_DISPLAY_TIME_SAVE_ICON;
    }


    void OnCloudSaveGame()
    {
        m_CloudSaveIconTotalTime = MAX_DISPLAY_TIME_SAVE_ICON;
    }

    private void RefreshDisplay()
    {
        FrameRateSampledData sampledData = m_FrameRateProfiler.SampledData;
        string framerateString = string.Format(FPS_FORMAT, m_FrameRateProfiler.CurrentFrameRate);
        // The current-scene summary is built only while sampling is enabled; otherwise an empty
        // string fills its slot.
        string actualSampledData = (m_FrameRateProfiler.EnableSampling) ? CreateFpsStringDisplay(GetCurrentSceneName(), sampledData) : string.Empty;
        string memorySampledData = string.Empty;
        if (m_MemoryProfiler != null && m_MemoryProfiler.EnableMemoryProfiling)
        {
            int currentMemory = m_MemoryProfiler.TotalResourcesMemoryInMb;
            // Current memory already arrives in megabytes, while min and max are converted from
            // bytes here.
            int minMemory = m_MemoryProfiler.MinMemoryInBytes / MBYTES;
            int maxMemory = m_MemoryProfiler.MaxMemoryInBytes / MBYTES;
            memorySampledData = string.Format(MEMORY_DATA_FORMAT, CreateMemoryColoredEntry(currentMemory), CreateMemoryColoredEntry(minMemory), CreateMemoryColoredEntry(maxMemory));
        }

        FillDisplayLabel(framerateString, actualSampledData, m_LastSceneFrameRateDataString, memorySampledData);
    }


    private string GetCurrentSceneName()
    {
        EScene levelScene = UnityScreenManagerGame.Instance.CurrentLevel;
        // A level of NONE is shown under the splash screen name; other names lose their
        // underscores, so A_B shows as AB.
        return (levelScene == EScene.NONE) ? SPLASH_SCREEN_NAME : levelScene.ToString().Replace("_", string.Empty);
    }


    private string CreateMemoryColoredEntry(int aMemoryValue)
    {
        return GetMemoryColorTag(m_MemoryLimitMax, m_MemoryLimitMin, aMemoryValue);
    }


    private string GetMemoryColorTag(int aWarningMemorySpot, int aCriticalMemorySpot, int aValue)
    {
        string color = GREEN_COLOR;
        // Checks run from the higher threshold down: with limits 300 and 100, 350 gives yellow,
        // 150 gives red and 50 gives green.
        if (aValue >= aWarningMemorySpot)
        {
            color = YELLOW_COLOR;
        }
        else if (aValue >= aCriticalMemorySpot)
        {
            color = RED_COLOR;
        }

        return string.Format(TAG_FORMAT, color, aValue.ToString());
    }


    private string CreateFPSColoredEntry(int aFPSValue)
    {
        return GetFrameRateColorTag(m_FrameRateGoodLimit, m_FrameRateAverageLimit, aFPSValue);
    }


    private string GetFrameRateColorTag(int aWarningFPSSpot, int aCriticalFPSSpot, int aValue)
    {
        string color = GREEN_COLOR;
        // The lowest band is checked first: with limits 20 and 15, 12 gives red, 17 gives yellow
        // and 25 gives green.
        if (aValue < aCriticalFPSSpot)
        {
            color = RED_COLOR;
        }
        else if (aValue < aWarningFPSSpot)
        {
            color = YELLOW_COLOR;
        }

        return string.Format(TAG_FORMAT, color, aValue.ToString());
    }


    public void ShowLastLevelSampledData(string aLastSceneName, FrameRateSampledData aSampledData)
    {
        if (m_FrameRateProfiler.EnableSampling)
        {
            // Uses the same naming rule as GetCurrentSceneName, but compares the name string with
            // the text of EScene.NONE. With sampling off, the cached string is left as it was.
            aLastSceneName = aLastSceneName == EScene.NONE.ToString() ? SPLASH_SCREEN_NAME : aLastSceneName.Replace("_", string.Empty);
            m_LastSceneFrameRateDataString = CreateFpsStringDisplay(aLastSceneName, aSampledData);
        }
    }


    public string CreateFpsStringDisplay(string aSceneName, FrameRateSampledData aSampledData)
    {
        return string.Format(FRAME_RATE_DATA_FORMAT, aSceneName, CreateFPSColoredEntry(aSampledData.AverageFrameRate), CreateFPSColoredEntry(aSampledData.MinFrameRate), CreateFPSColoredEntry(aSampledData.MaxFrameRate));
    }



    private void FillDisplayLabel(string aFPSString, string aActualSampledFPSString, string aLastSceneSampledFPSString, string aMemorySampledString)
    {
        string labelText = string.Empty;

        // The label always has four lines, and empty leading lines push the content to the bottom.
        // With only memory profiling on, the text is two blank lines, then the FPS line, then the
        // memory line.
        if (m_FrameRateProfiler.EnableSampling && m_MemoryProfiler != null && m_MemoryProfiler.EnableMemoryProfiling)
        {
            labelText = string.Format(DATA_DISPLAY_FORMAT, aFPSString, aActualSampledFPSString, aLastSceneSampledFPSString, aMemorySampledString);
        }
        else if (m_FrameRateProfiler.EnableSampling)
        {
            labelText = string.Format(DATA_DISPLAY_FORMAT, string.Empty, aFPSString, aActualSampledFPSString, aLastSceneSampledFPSString);
        }
        else if (m_MemoryProfiler != null && m_MemoryProfiler.EnableMemoryProfiling)
        {
            labelText = string.Format(DATA_DISPLAY_FORMAT, string.Empty, string.Empty, aFPSString, aMemorySampledString);
        }
        else
        {
            labelText = string.Format(DATA_DISPLAY_FORMAT, string.Empty, string.Empty, string.Empty, aFPSString);
        }

        m_FpsText.text = labelText;
    }
    #endregion
}
