/*
 * Debug cheat panel whose button callbacks forward to singleton managers for consoles, save
 * deletion, profiling, analytics, quality scaling, a generated debug login name and device time.
 * While the component is enabled, the M and L keys also trigger a memory snapshot and an asset
 * unload. The only state kept here is a counter and the generated name. ChangeLegoIDDebug must run
 * at least once before CreateLegoIDDebug or MergeLegoIDDebug do anything, because both skip while
 * the name is null or empty.
 */
using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class SystemCheatPanel : CheatSectionPanel
{
    public Text m_LegoIDText;
    public GameObject m_LegoIDContainer;
    public InputField m_AnalyticsParameter;

    private string m_LegoIDDebugNexText;
    private int m_LegoIDIncrement;
    private bool m_IsFPSVisible;

    /// <summary>
    /// The LegoID container is made visible again each time the panel is enabled.
    /// </summary>
    void OnEnable()
    {
        m_LegoIDContainer.SetActive(true);
    }

    public void Update()
    {
        // Unity calls Update once per frame only while this component is enabled and its
        // GameObject is active, so these shortcuts work only while the panel is live.
        if (Input.GetKeyDown(KeyCode.M))
        {
            TakeMemorySnapshot();
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            ForceMemoryCleanup();
        }
    }

    public void OnShowConsoleClick()
    {
        ConsolePlusScreen.ActivateDebuggerDevice(true, true);
    }

    public void OnShowDebugNexConsole()
    {
        ScreenManager.Instance.ShowAndGetScreen(EScreenMap.GetValue(EScreen.DebugNexConsole).m_Screen);
        CheatManagerNex.Instance.HideCheats();
    }

    public void OnDeleteSaveGame()
    {
        SaveManager.Instance.DeleteSaveGame();
        QualityManagerNex.Instance.ClearInitialAutodetectQualitySettingCheck();
    }

    public void OnScanFeed()
    {
    }

    public void OnCustsceneSkippableClicked()
    {
        CheatManagerNex.Instance.m_CanSkipCustscene = true;
    }

    public void RestartGame() // Immediately restart application
    {
        ApplicationManager.Instance.RestarApp();
    }

    public void OnDisconnectClicked()
    {
    }

    public void ShowFps()
    {
        // Visibility is read from the screen manager rather than from the stored flag, so the
        // toggle still works if the overlay was shown or hidden elsewhere. Example: with no
        // overlay the first call shows it, and a second call finds the screen and hides it.
        m_IsFPSVisible = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.FpsCounterOverlay).m_Screen) != null;

        if (m_IsFPSVisible)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.GetValue(EScreen.FpsCounterOverlay).m_Screen);
        }
        else
        {
            ScreenManager.Instance.ShowAndGetScreen(EScreenMap.GetValue(EScreen.FpsCounterOverlay).m_Screen);
            m_IsFPSVisible = true;
        }
    }

    public void ToggleFrameRateSampling()
    {
        if (FrameRateProfiler.IsInstantiated)
        {
            // Sampling is flipped only when the profiler singleton already exists, so this call
            // never goes through Instance to create it.
            FrameRateProfiler.Instance.EnableSampling = !FrameRateProfiler.Instance.EnableSampling;
        }
    }

    public void ToggleMemorySampling()
    {
        MemoryProfiler memoryPofiler = ApplicationManager.Instance.MemoryProfiler;

        if (memoryPofiler != null)
        {
            memoryPofiler.EnableMemoryProfiling = !memoryPofiler.EnableMemoryProfiling;
        }
    }

    public void SendAnalyticsTestEvent()
    {
        AnalyticsManager.Instance.LogTestEvent(m_AnalyticsParameter.text);
    }

    public void TakeMemorySnapshot()
    {
        ApplicationManager.Instance.MemoryProfiler.TakeObjectsInMemorySnapshot();
    }

    public void ForceMemoryCleanup()
    {
        // The unload runs as a coroutine owned by this panel, so it stops early if this GameObject
        // is deactivated.
        StartCoroutine(ApplicationManager.UnloadUnusedAssets());
    }

    public void ReduceVertexBlendTextureMapping()
    {
        QualityManagerNex.Instance.IncrementHardwareScalingFactor();
    }

    public void ChangeLegoIDDebug()
    {
        // The counter advances before the name is built, so the first call yields "LegoID1" and
        // the second "LegoID2".
        m_LegoIDIncrement++;
        m_LegoIDDebugNexText = "LegoID" + m_LegoIDIncrement;
        m_LegoIDText.text = m_LegoIDDebugNexText;
    }

    public void CreateLegoIDDebug()
    {
        if (!String.IsNullOrEmpty(m_LegoIDDebugNexText))
        {
            // The generated name is set only around SaveCloudDebugData, so the save call sees that
            // name and the user name is empty again afterwards.
            LegoIdManager.Instance.UserName = m_LegoIDDebugNexText;
            SaveManager.Instance.SaveCloudDebugData();
            LegoIdManager.Instance.UserName = string.Empty;
        }
    }

    public void MergeLegoIDDebug()
    {
        if (!String.IsNullOrEmpty(m_LegoIDDebugNexText))
        {
            // Unlike CreateLegoIDDebug, the generated name stays set after SimulateLogging.
            LegoIdManager.Instance.UserName = m_LegoIDDebugNexText;
            LegoIdManager.Instance.SimulateLogging();
        }
    }

    public void FakeLegoIdLoginWithAppDebug()
    {
    }

    public void Subtract24HourstoDeviceTime()
    {
        // Each call moves the stored device time back a further 24 hours, so calls stack.
        ProgressionManager.Instance.m_DeviceDateTime = ProgressionManager.Instance.m_DeviceDateTime.AddHours(-24);
    }
}
