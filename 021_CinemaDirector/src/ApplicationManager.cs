using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BelmeZa;
using I2.Loc;
using I2.Loc.SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The application's state: versions, the app config loaded from the game server, the debug ini,
/// camera and language restrictions. It is ready to launch once the managers are launched.
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager>
{
    /// <summary>
    /// The running app's version ("3.1.0"), and the oldest asset bundle version it accepts.
    /// </summary>
    public static class VersionData
    {
        public static int MinimumBundleVersion = 0;

        public static string CompleteVersion
        {
            get { return Application.version; }
        }

        /// <summary>
        /// The version as one number, major*10000 + minor*100 + patch ("3.1.0" gives 30100).
        /// </summary>
        public static int CompleteVersionDigit
        {
            get { return ToDigit(CompleteVersion); }
        }

        /// <summary>
        /// Negative when the running app is older than aVersion, 0 when equal, positive when newer.
        /// </summary>
        public static int CompareVersion(string aVersion)
        {
            return CompleteVersionDigit.CompareTo(ToDigit(aVersion));
        }

        private static int ToDigit(string aVersion)
        {
            string[] vParts = aVersion.Split('.');
            int vDigit = 0;
            for (int i = 0; i < 3; i++)
            {
                int vPart = 0;
                if (i < vParts.Length)
                {
                    int.TryParse(vParts[i], out vPart);
                }
                vDigit = vDigit * 100 + vPart;
            }
            return vDigit;
        }
    }

    private const string APP_CONFIG_RESOURCE = "appconfig";
    private const string CYPHER_KEY = "<APP_CYPHER_KEY>";
    private const string CYPHER_IV = "<APP_CYPHER_IV>";

    public event Action<bool> OnAppConfigLoaded;

    [HideInInspector] public bool m_GameLaunched;
    [HideInInspector] public bool m_IsOnTab3Lite;
    [HideInInspector] public Texture m_CurrentScreenshot;
    public bool m_IsCameraAllowed = true;
    public List<string> m_ActiveLanguageCodes = new List<string>();

    private AESCypherUtil m_CypherUtil;
    private ApplicationConfiguration.Config m_ApplicationConfig = new ApplicationConfiguration.Config();
    private MemoryProfiler m_MemoryProfiler = new MemoryProfiler();
    private bool m_IsValidateCameraRestrictionCoroutineRunning;

    public ApplicationConfiguration.Config ApplicationConfig
    {
        get { return m_ApplicationConfig; }
    }

    public MemoryProfiler MemoryProfiler
    {
        get { return m_MemoryProfiler; }
    }

    public bool IsApplicationReadyToLaunch
    {
        get { return ManagerLauncher.IsInstantiated && ManagerLauncher.Instance.IsInit; }
    }

    public bool IsCameraAllowed
    {
        get { return m_IsCameraAllowed; }
    }

    public bool IsValidateCameraRestrictionCoroutineRunning
    {
        get { return m_IsValidateCameraRestrictionCoroutineRunning; }
    }

    public string CurrentPlatform
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"; }
    }

    protected override void Init()
    {
        DontDestroyOnLoad(gameObject);
        m_CypherUtil = new AESCypherUtil(CYPHER_KEY, CYPHER_IV);
        AppDebugIniUtility.CreateInstance(m_CypherUtil);
        m_IsOnTab3Lite = SystemInfo.deviceModel.Contains("SM-T11");
        // The launcher makes the managers; the application is ready once it is done.
        DontDestroyOnLoad(ManagerLauncher.InstanceOrCreate.gameObject);
    }

    public static IEnumerator UnloadUnusedAssets()
    {
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void CreateMandatoryFoldersInAppPersistantDataFolder()
    {
        Directory.CreateDirectory(Application.persistentDataPath + "/Resources/Configs/CloudDebug");
    }

    /// <summary>
    /// Fetches {game server}/appconfig; the power release dates may come encrypted. Reports false
    /// when the request fails or the config does not parse.
    /// </summary>
    public void LoadAppConfig()
    {
        string vUrl = string.Format("{0}/{1}", Where2GoManager.Instance.GameServerURL, APP_CONFIG_RESOURCE);
        Dictionary<string, string> vHeaders = new Dictionary<string, string>();
        WebRequestManager.Instance.AddGameServerHeader(ref vHeaders);
        WebRequestManager.Instance.Request(vUrl, vHeaders, null, (aResult, aText, aBytes) =>
        {
            bool vSuccess = aResult == EAsyncResult.SUCCESS;
            if (vSuccess)
            {
                try
                {
                    ApplicationConfiguration vConfiguration = new ApplicationConfiguration();
                    vConfiguration.Init(JSON.Parse(aText));
                    ApplicationConfiguration.Config vConfig = vConfiguration.configuration;
                    if (vConfig.m_Encrypted)
                    {
                        vConfig.m_PowerData = m_CypherUtil.DecryptBase64String(vConfig.m_PowerData);
                    }
                    if (!string.IsNullOrEmpty(vConfig.m_PowerData))
                    {
                        vConfig.ParsePowerData();
                    }
                    if (vConfig.m_BundleData != null)
                    {
                        vConfig.ParseBundleSizes();
                    }
                    m_ApplicationConfig = vConfig;
                }
                catch (Exception)
                {
                    vSuccess = false;
                }
            }
            if (OnAppConfigLoaded != null)
            {
                OnAppConfigLoaded(vSuccess);
            }
        });
    }

    public bool IsLanguageCodeActive(string aLanguageCode)
    {
        return m_ActiveLanguageCodes.Contains(aLanguageCode);
    }

    /// <summary>
    /// Next frame, calls aOnSuccess if the camera may be used and aScreen is still there; otherwise
    /// tells the player and calls aOnFail once the popup is closed.
    /// </summary>
    public void ValidateCameraRestriction(Action aOnSuccess, UIScreen aScreen, Action aOnFail = null)
    {
        if (!m_IsValidateCameraRestrictionCoroutineRunning)
        {
            StartCoroutine(ValidateCameraRestrictionCoroutine(aOnSuccess, aScreen, aOnFail));
        }
    }

    private IEnumerator ValidateCameraRestrictionCoroutine(Action aOnSuccess, UIScreen aScreen, Action aOnFail)
    {
        m_IsValidateCameraRestrictionCoroutineRunning = true;
        yield return null;
        m_IsValidateCameraRestrictionCoroutineRunning = false;
        if (aScreen == null)
        {
            yield break;
        }
        if (IsCameraAllowed)
        {
            aOnSuccess();
        }
        else
        {
            PopupManagerGame.Instance.ShowInfoPopup(LocalizationManager.GetTermTranslation("ID_POWERSHARE_INVALID_CAMERA_TITLE"),
                LocalizationManager.GetTermTranslation("ID_POWERSHARE_INVALID_CAMERA_DESC"), aOnFail);
        }
    }

    /// <summary>
    /// Starts the application again from the boot scene.
    /// </summary>
    public void RestarApp()
    {
        m_GameLaunched = false;
        SceneManager.LoadScene(0);
    }
}
