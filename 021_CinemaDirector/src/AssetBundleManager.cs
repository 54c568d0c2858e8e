using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using BelmeZa;
using UnityEngine;

public class AssetBundleManager : MonoSingleton<AssetBundleManager>
{

    //------------------------------------------------------------
    //DEBUG SETTINGS
    [HeaderAttribute("----Set These For Editor DebugNexing Only----")] [SerializeField]
    private AssetBundleManagerMode m_AssetBundleManagerMode;
    [SerializeField] private AssetBundleServer m_AssetBundleServerToUse;
    [SerializeField] private bool m_OverrideMinimumAssetBundleVersion;
    [SerializeField] private int m_MinimumBundleVersion;
    [HeaderAttribute("----Need to Override when using Igloo server or testing local----")] [SerializeField]
    private bool m_OverrideServerAssetBundleVersion;
    [SerializeField]
    private int m_AssetBundleServerVersion = 1;
    private float m_MaxDownloadProgress = 0.0f;
    private AssetBundleSettings m_Settings;
    private PreloaderScreen m_PreloaderScreen;
    private IEnumerator m_DownloadProgress;
    public const string CONFIG_PATH = "Assets/_iGloo/Shared/Editor/AssetBundle/AssetBundleConfig.asset";
    private Coroutine m_AssetBundleDownloadCoroutine;
    public enum AssetBundleManagerMode
    { 
        ForcedOff,
        DefaultReleaseSettings,
        DebugNexUsingLocalPath,
        DebugNexUsingServerPath
    }
    public enum AssetBundleServer
    {
        Akamai,
        Igloo
    }

    //----------------
    private const string IGLOO_SERVER_PATH_ROOT = "http://bundles-dev.example/bundles/LanguageBundle";
    private const string AKAMAI_SUBFOLDER = "/LanguageBundles";
    private const string FILE_TO_PING = "/FileToPing.txt";
    private const string ASSET_BUNDLE_ROOT_FORMAT = "{0}/{1}/V{2}/";
    private const string LOCAL_PATH_FORMAT = "file:///{0}/../ExportedAssetsBundle/V{1}/";
    private const string LOCALIZATION_BUNDLE_PATH = "{0}/SavedAssets/Localization-{1}.assetbundle";
    private const string LOCALIZATION_ASSET_NAME = "I2LanguagesAssetBundle";
    private const int BYTE_TO_MEGABYTE_CONVERSION = 1048576;
    private const string CURRENT_BUILD_TARGET = "Android";
    //----------------

    public string m_AssetBundlePath;
    public string m_BackupBundlePath;
    public AssetBundleRegex m_AssetBundleRegex;
    public LocalizationID m_PreloadingAssetBundleText;
    public bool m_IsDownloadingAssetBundle;
    public SoundBankVO m_LanguageDownloadedVOTest = null;

    public bool m_IsCheckingForBundleValidation;

    public bool m_HasDownloadedAssetBundle;

    public string CurrentRetinaValue
    {
        get { return m_AssetBundleRegex.CurrentRetinaValue; }
    }


    public Action<bool, ResourcesLoader.AssetBundleError> OnAssetBundleCheckDone;
    public int m_LanguageUpdateSize;

    // Used for validating what assetBundle server we intend to use, Used AssetBundleManager class
    [HideInInspector] public bool m_IsConnectedToAssetBundleServer;

    // Used for error processing
    [HideInInspector] public bool m_HasAssetBundleError;
    [HideInInspector] public bool m_HadLateError;

    public int AssetBundleServerVersion
    {
        get
        {
            if (!m_OverrideServerAssetBundleVersion)
            {
                m_AssetBundleServerVersion = Where2GoManager.HostConfig.m_AssetBundleVersion;
            }
            return m_AssetBundleServerVersion;
        }
    }

    private AssetBundleManagerMode GetAssetBundleManagerMode
    {
        get { return m_AssetBundleManagerMode; }
    }

    private AssetBundleServer GetAssetBundleServer
    {
        get { return m_AssetBundleServerToUse; }
    }

    public string AssetBundleServerPathRoot
    {
        get
        {
            switch (GetAssetBundleServer)
            {
                case AssetBundleServer.Akamai:
                    return MonoSingleton<Where2GoManager>.Instance.AssetServerURL + AKAMAI_SUBFOLDER;
                case AssetBundleServer.Igloo:
                    return IGLOO_SERVER_PATH_ROOT;
                default:
                    return string.Empty;
            }
        }
    }

    protected override void Init()
    {
        m_AssetBundleManagerMode = AssetBundleManagerMode.DefaultReleaseSettings;
        m_AssetBundleServerToUse = AssetBundleServer.Akamai;
        m_OverrideMinimumAssetBundleVersion = false;
        m_OverrideServerAssetBundleVersion = false;
        if (!m_OverrideMinimumAssetBundleVersion)
        {
            m_MinimumBundleVersion = ApplicationManager.VersionData.MinimumBundleVersion;
        }

        m_AssetBundlePath = Application.persistentDataPath + "/SavedAssets/";
        m_BackupBundlePath = Application.persistentDataPath + "/BackupSavedAssets/";
    }

    public bool AssetBundleActive
    {
        get
        {
            switch (GetAssetBundleManagerMode)
            {
                case AssetBundleManagerMode.DebugNexUsingLocalPath:
                case AssetBundleManagerMode.DebugNexUsingServerPath:
                    return true;
                case AssetBundleManagerMode.ForcedOff:
                    return false;
                case AssetBundleManagerMode.DefaultReleaseSettings:
                    return true;
                default:
                    return false;
            }
        }
    }

    public void AssetBundleDownloadValidation()
    {
        if (m_AssetBundleDownloadCoroutine != null)
        {
            StopCoroutine(m_AssetBundleDownloadCoroutine);
        }

        // hack for language update
        bool downloading = PlayerPrefs.GetString("DownloadingBundles", "false") == "true";
        if (downloading)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCodeVO = I2.Loc.LocalizationManager.CurrentLanguageCode;  
            I2.Loc.LocalizationManager.CurrentLanguageVO = I2.Loc.LocalizationManager.GetVOFromWrittenLanguageCode(I2.Loc.LocalizationManager.CurrentLanguage);

            
            PlayerPrefs.SetInt("Bundle_" + I2.Loc.LocalizationManager.CurrentLanguageCodeVO, 0);
            PlayerPrefs.SetInt("Bundle_" + I2.Loc.LocalizationManager.ENGLISH_US, 0);
        }

        if (PlayerPrefs.HasKey("Bundle_" + I2.Loc.LocalizationManager.CurrentLanguageCodeVO))
        {
            int languageBundleVersion = PlayerPrefs.GetInt("Bundle_" + I2.Loc.LocalizationManager.CurrentLanguageCodeVO, 0);
            if (languageBundleVersion >= MonoSingleton<AssetBundleManager>.Instance.AssetBundleServerVersion)
            {
                CheckAssetBundleUpdate();
            }
            else
            {
                //Do Bundle Update Check
                if (I2.Loc.LocalizationManager.IsFullEnglishUser() || I2.Loc.LocalizationManager.IsFullChineseUser())
                {
                    CheckAssetBundleUpdate();
                }
                else
                {
                    if (I2.Loc.LocalizationManager.CurrentLanguageCodeVO != I2.Loc.LocalizationManager.ENGLISH_US && I2.Loc.LocalizationManager.CurrentLanguageCodeVO != I2.Loc.LocalizationManager.CHINESE_CN) //US doesn't has language selection
                    {
                        MonoSingleton<AssetBundleManager>.Instance.m_IsCheckingForBundleValidation = true;
                        StartCoroutine(CheckForAssetBundleUpdateSize());
                    }
                    else
                    {
                        CheckAssetBundleUpdate();
                    }
                }
                
            }
        }
        else
        {
            if (I2.Loc.LocalizationManager.IsFullEnglishUser() || I2.Loc.LocalizationManager.IsFullChineseUser())
            {
                CheckAssetBundleUpdate();
            }
            else
            {
                if (I2.Loc.LocalizationManager.CurrentLanguageCodeVO != I2.Loc.LocalizationManager.ENGLISH_US && I2.Loc.LocalizationManager.CurrentLanguageCodeVO != I2.Loc.LocalizationManager.CHINESE_CN) //US doesn't has language selection
                {
                    MonoSingleton<AssetBundleManager>.Instance.m_IsCheckingForBundleValidation = true;
                    StartCoroutine(CheckForAssetBundleUpdateSize());
                }
                else
                {
                    CheckAssetBundleUpdate();
                }
            }
        }
    }

    private void ShowLanguageDownloadPopup(string aBundleSize)
    {
        string title = I2.Loc.LocalizationManager.GetTermTranslation("LanguageDetectionPopup/Title");
        string message = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("LanguageDetectionPopup/Desc"),
            aBundleSize);
        string itemGrabed = I2.Loc.LocalizationManager.GetTermTranslation("InitialLoading/04");
        GenericPopupInfo.EButtonId[] buttons =
        {
            GenericPopupInfo.EButtonId.CONFIRM,
            GenericPopupInfo.EButtonId.CANCEL
        };
        MonoSingleton<PopupManagerGame>.Instance.ShowOptionLanguagePopup(title, message, itemGrabed,
            OnChangeLanguageSelected, buttons, OnCancelChangeLanguageSelected);

    }
    private void OnChangeLanguageSelected()
    {
        CheckAssetBundleUpdate();
    }

    private void OnCancelChangeLanguageSelected()
    {
        I2.Loc.LocalizationManager.CurrentLanguageCodeVO = I2.Loc.LocalizationManager.ENGLISH_US;
        I2.Loc.LocalizationManager.CurrentLanguageVO = "English(UnitedStates)";
        PlayerPrefs.SetInt("Bundle_" + I2.Loc.LocalizationManager.CurrentLanguageCodeVO, 0);
        CheckAssetBundleUpdate();
        
    }

    public void CheckAssetBundleUpdate(string aChangeLanguage = "")
    {
        m_HasAssetBundleError = false;
        m_HadLateError = false;
        m_IsDownloadingAssetBundle = true;
		
        if (AssetBundleActive)
        {
            StopCoroutine("UpdateCheckAssetBundleUpdate");
            StartCoroutine("UpdateCheckAssetBundleUpdate", aChangeLanguage);
        }
        else
        {
            CheckAssetBundleUpdateDone(aSuccess: true, aError: ResourcesLoader.AssetBundleError.None);
        }
    } 

    public IEnumerator LoadLocalizationBundle()
    {
        if (AssetBundleActive)
        {
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(GetLocalizationBundlePath());
            yield return bundleLoadRequest;
            AssetBundle loadedAssetBundle = bundleLoadRequest.assetBundle;
            if (loadedAssetBundle == null)
            {
                yield break;
            }
            AssetBundleRequest assetLoadRequest = loadedAssetBundle.LoadAssetAsync<GameObject>(LOCALIZATION_ASSET_NAME);
            yield return assetLoadRequest;
            GameObject prefab = assetLoadRequest.asset as GameObject;
            yield return StartCoroutine(InstantiateLocalizationPrefab(prefab));
            loadedAssetBundle.Unload(false);
        }
    }

    private IEnumerator InstantiateLocalizationPrefab(GameObject aPrefab)
    {
        if (aPrefab == null)
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowFatalErrorNeedRestartPopup();
            while (true)
            {
                yield return null;//Forbit the game to continue
            }
        }
        I2.Loc.LocalizationManager.RegisterExternalSource(aPrefab.GetComponent<I2.Loc.LanguageSource>());
    }

    private string GetLocalizationBundlePath()
    {
        return string.Format(LOCALIZATION_BUNDLE_PATH, Application.persistentDataPath, GetBundlePlatformName());
    }


	private string GetBundlePlatformName()
    { 
        string platformName = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                platformName = "iOS";
                break;
            default:
                platformName = Application.platform.ToString();
                break;
        }

        return platformName;
    }

    private IEnumerator UpdateCheckAssetBundleUpdate(string aChangeLanguage = "")
    {
		string wantedLanguage = aChangeLanguage != string.Empty ? aChangeLanguage : I2.Loc.LocalizationManager.CurrentLanguageCodeVO;
        yield return StartCoroutine(MonoSingleton<ResourcesLoader>.Instance.LoadConfigAsync());
        GC.Collect();
        yield return StartCoroutine(ConnectToAssetBundleServer());
        GC.Collect();
        m_Settings = null;
        m_Settings = CreateAssetBundleConfiguration(aChangeLanguage != string.Empty
            ? aChangeLanguage
            : I2.Loc.LocalizationManager.CurrentLanguageCodeVO);
        GC.Collect();
        int languageBundleVersion = 0;
        if (PlayerPrefs.HasKey("Bundle_" + wantedLanguage))
        {
            languageBundleVersion = PlayerPrefs.GetInt("Bundle_" + wantedLanguage, 0);
        }
        
        if (m_IsConnectedToAssetBundleServer && (languageBundleVersion < AssetBundleServerVersion || aChangeLanguage != string.Empty || PlayerPrefs.GetString("DownloadingBundles", "false") == "true"))
        {
            m_PreloaderScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;
            if (m_PreloaderScreen == null)
            {
                Coroutine<UIScreen> getPreloaderScreen = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
                yield return getPreloaderScreen;
                m_PreloaderScreen = getPreloaderScreen.Value as PreloaderScreen;
            }
            m_PreloaderScreen.SetLoadingTextAndBG(m_PreloadingAssetBundleText.Text, aChangeLanguage != string.Empty);
            m_AssetBundleDownloadCoroutine = StartCoroutine(DownloadAssetBundle(aChangeLanguage));
            yield return m_AssetBundleDownloadCoroutine;
        }
        else //ignore the bundle update
        {
            if (aChangeLanguage != string.Empty)
            {
                CheckAssetBundleUpdateDone(false, ResourcesLoader.AssetBundleError.None);
            }
            else if(languageBundleVersion < m_MinimumBundleVersion)
            {
                
                CheckAssetBundleUpdateDone(false, ResourcesLoader.AssetBundleError.None);
            } 
            else
            {
                CheckAssetBundleUpdateDone(aSuccess: true, aError: ResourcesLoader.AssetBundleError.None);
            }
            

        }
    }

    public IEnumerator ConnectToAssetBundleServer()
    {
        m_IsConnectedToAssetBundleServer = false;
        if (GetAssetBundleManagerMode == AssetBundleManagerMode.DebugNexUsingLocalPath)
        {
            m_IsConnectedToAssetBundleServer = true;
            yield break;
        }
        WWW pingRequest;
        switch (GetAssetBundleServer)
        {
            case AssetBundleServer.Akamai:
                pingRequest = new WWW(MonoSingleton<Where2GoManager>.Instance.AssetServerURL + AKAMAI_SUBFOLDER +
                                      FILE_TO_PING + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
                break;
            case AssetBundleServer.Igloo:
            default:
                pingRequest = new WWW(IGLOO_SERVER_PATH_ROOT + FILE_TO_PING + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
                break;
        }
        yield return StartCoroutine(MonoSingleton<WebRequestManager>.Instance.AsyncPing(pingRequest,
            MonoSingleton<LegoIdManager>.Instance.ConnectionTimeout));
        m_IsConnectedToAssetBundleServer = MonoSingleton<WebRequestManager>.Instance.AsyncPingSucceeded(pingRequest);
        new Thread(() =>
        {
            pingRequest.Dispose();
        }).Start();
    }

    private IEnumerator CheckForAssetBundleUpdateSize()
    {
        yield return StartCoroutine(MonoSingleton<ResourcesLoader>.Instance.LoadConfigAsync());
        GC.Collect();
         
        string bundleSize = MonoSingleton<ApplicationManager>.Instance.ApplicationConfig.m_BundleDownloadSizes[I2.Loc.LocalizationManager.CurrentLanguageCodeVO];
        ShowLanguageDownloadPopup(bundleSize);
    }
     
    private IEnumerator DownloadAssetBundle(string aLanguage = "")
    {
        ResourcesLoader.OnAssetBundleError += HandleOnAssetBundleLoadError;
        ResourcesLoader.OnCheckForUpdatesDone += OnUpdateAssetBundleDone;
        m_Settings.m_IncludedAssetbundles.Clear();
        m_Settings.m_IncludedAssetbundles = m_AssetBundleRegex.GetAllAssetBundleRegex(aLanguage != string.Empty
            ? aLanguage
            : I2.Loc.LocalizationManager.CurrentLanguageCodeVO);
        MonoSingleton<ResourcesLoader>.Instance.m_DownloadInnactivityTimeout = Where2GoManager.HostConfig.m_BundleDownloadTimeout;
        MonoSingleton<ResourcesLoader>.Instance.m_ParallelDownloadNb = Where2GoManager.HostConfig.m_BundleSimultaneousDownloadNb; 
        yield return MonoSingleton<ResourcesLoader>.Instance.UpdateRData(m_Settings);
        GC.Collect();
        yield return MonoSingleton<ResourcesLoader>.Instance.CheckForUpdates(m_Settings);
        GC.Collect();
        m_PreloaderScreen.UpdateProgressionData(0.1f);
        if (MonoSingleton<ResourcesLoader>.Instance.UpdateSize > 0)
        {
            if (ObreVik.CurrentDevice.HasStorageFreeSpace(MonoSingleton<ResourcesLoader>.Instance.UpdateSize))
            {
                m_MaxDownloadProgress = 0.0f;
                m_DownloadProgress = UpdateDownloadProgressBar();
                StartCoroutine(m_DownloadProgress);       
                yield return MonoSingleton<ResourcesLoader>.Instance.UpdateAllBundle();
                StopCoroutine(m_DownloadProgress);
            }
            else
            {
                HandleOnAssetBundleLoadError(ResourcesLoader.AssetBundleError.NotEnoughDiskSpace, string.Empty, string.Empty);
            }
        }
        m_PreloaderScreen.UpdateProgressionData(1.0f);
        if (MonoSingleton<ResourcesLoader>.Instance.AssetBundleVersion < m_MinimumBundleVersion && !m_HasAssetBundleError)
        {
            CheckAssetBundleUpdateDone(false, ResourcesLoader.AssetBundleError.OnCheckForUpdatesFailed);
            m_HasAssetBundleError = true;
        }
        ResourcesLoader.OnAssetBundleError -= HandleOnAssetBundleLoadError;
        ResourcesLoader.OnCheckForUpdatesDone -= OnUpdateAssetBundleDone;
        if(!m_HasAssetBundleError)
        {
            StartCoroutine(FailSafeFinishDownload());
        }
    }

    private IEnumerator FailSafeFinishDownload()
    {
        ResourcesLoader.OnAssetBundleError += HandleLateError;
        // How long can we wait for late requests to error out ?
        yield return new WaitForSeconds(1.0f);
        ResourcesLoader.OnAssetBundleError -= HandleLateError;
        if(!m_HadLateError)
        {
            CheckAssetBundleUpdateDone(aSuccess: true, aError: ResourcesLoader.AssetBundleError.None);
        }
    }

    private void HandleLateError(ResourcesLoader.AssetBundleError aErrorType, string aFile, string aMessage)
    {
        string errorTrace = aErrorType.ToString() + " on file : " + aFile + ", error : " + aMessage;
        Debug.Log(errorTrace);
        if(!m_HadLateError)
        {
            CheckAssetBundleUpdateDone(aSuccess: false, aError: aErrorType);
            m_HadLateError = true;
        }
    }

    private IEnumerator UpdateDownloadProgressBar()
    {
        while (MonoSingleton<ResourcesLoader>.Instance.DownloadProgress < 1.0f)
        {
            if (m_MaxDownloadProgress < MonoSingleton<ResourcesLoader>.Instance.DownloadProgress)
            {
                m_MaxDownloadProgress = MonoSingleton<ResourcesLoader>.Instance.DownloadProgress;
            }
            m_PreloaderScreen.UpdateProgressionData(0.1f + (m_MaxDownloadProgress * 0.9f));
            yield return null;
        }
    }

    private void OnUpdateAssetBundleDone()
    {
    }

    AssetBundleSettings CreateAssetBundleConfiguration(string aChangeLanguage = "")
    {
        AssetBundleSettings assetBundleSettings = ScriptableObject.CreateInstance<AssetBundleSettings>();
        assetBundleSettings.m_AssetsBundleName = string.Format("AssetsBundle-{0}.bytes", CURRENT_BUILD_TARGET);
        if (GetAssetBundleManagerMode == AssetBundleManagerMode.DebugNexUsingLocalPath)
        {
            assetBundleSettings.m_AssetsBundleRoot = string.Format(LOCAL_PATH_FORMAT, Application.dataPath, AssetBundleServerVersion);
        }
        else
        {
            assetBundleSettings.m_AssetsBundleRoot = string.Format(ASSET_BUNDLE_ROOT_FORMAT, AssetBundleServerPathRoot, aChangeLanguage != string.Empty ? aChangeLanguage : I2.Loc.LocalizationManager.CurrentLanguageCodeVO, AssetBundleServerVersion);
        }

        return assetBundleSettings;
    }

    private void CheckAssetBundleUpdateDone(bool aSuccess, ResourcesLoader.AssetBundleError aError)
    {
        if (OnAssetBundleCheckDone != null)
        {
            OnAssetBundleCheckDone(aSuccess, aError);
            m_IsDownloadingAssetBundle = false;
        }
        ResourcesLoader.OnAssetBundleError -= HandleOnAssetBundleLoadError;
        ResourcesLoader.OnCheckForUpdatesDone -= OnUpdateAssetBundleDone;
    }

    private void HandleOnAssetBundleLoadError(ResourcesLoader.AssetBundleError aErrorType, string aFile, string aMessage)
    {
        string errorTrace = aErrorType.ToString() + " on file : " + aFile + ", error : " + aMessage;
        Debug.Log(errorTrace);
        if (!m_HasAssetBundleError)
        {
            CheckAssetBundleUpdateDone(aSuccess: false, aError: aErrorType);
            m_HasAssetBundleError = true;
        }
    }


    public IEnumerator OpenBundle(string aBundleKey)
    {
        if (AssetBundleActive && MonoSingleton<ResourcesLoader>.Instance.IsBundleAvailable(aBundleKey))
        {
            WWW assetBundle = MonoSingleton<ResourcesLoader>.Instance.OpenBundle(aBundleKey);
            yield return assetBundle;
        }
    }

    public void CloseBundle(string aBundleKey)
    {
        if (AssetBundleActive)
        {
            MonoSingleton<ResourcesLoader>.Instance.CloseBundle(aBundleKey);
        }
    }
}
