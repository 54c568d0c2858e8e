/*
 * Drives application startup as a chain of coroutines and event callbacks. The chain waits for the
 * managers, checks free storage, loads the language font and splash screen, fetches server
 * configuration, loads the app config, and on Android handles storage permission and file moves.
 * It then initializes the ID SDK and analytics, validates asset bundles, loads design, audio,
 * power and knight data, loads the save, calibrates quality and launches. Network steps share a
 * retry budget, and each failure shows one of two popups. A popup's retry reruns the failed step
 * or restarts the configuration fetch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using System;
using I2.Loc;
using TMPro;

[FrimaManager]
public class Starter : MonoBehaviour {
    private DateTime m_LastDateTime = default(DateTime);
    /// <summary>
    /// Free-space threshold checked once in OnManagersLaunched before any further boot step.
    /// </summary>
    private const int MIN_SPACE_TO_BOOT = 500;

    private SplashScreen m_SplashScreen;

    private const int MAX_RETRY_COUNT = 4;
    private bool m_IsReportingServicesInitialized = false;
    /// <summary>
    /// Retry budget shared by the configuration, app config and bundle steps. Starting at 4,
    /// failures one to three leave 3, 2 and 1 and show the connection error popup. The fourth
    /// leaves 0 and shows the "something went wrong" popup instead.
    /// </summary>
    private int m_RetryRemainingCount = MAX_RETRY_COUNT;
    
    /// <summary>
    /// These two flags keep at most one of the two error popups on screen, because each show method
    /// checks both.
    /// </summary>
    private bool m_IsSomethingWentWrongPopupVisible = false;
    private bool m_IsConnectionErrorPopupVisible = false;
    /// <summary>
    /// Step to rerun when the connection error popup's retry is pressed; when null, the
    /// configuration fetch is rerun.
    /// </summary>
    private Action m_ConnectionFlowRetryCallback = null;
    /// <summary>
    /// Ensures InitializeLegoIDSDK is called only once; on any later pass the ready handler is
    /// invoked directly.
    /// </summary>
    private bool m_LegoSDKIsInitialized = false;

    #region Monobehaviour methods
    private void Awake() {
        // Keeps the screen awake during boot; LaunchGame restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        InitApplicationLog();
        // Init specific only for secure migration.
        if(PlayerPrefs.GetString("2017FirstBootDone", "false") == "false"){
            DeleteOldRDataReference();
            DeleteOldQCARReference();
        }
    }
    private void InitApplicationLog(){
        if(EDebugProperty.ENABLE_LOG_FILE.BoolValue){
            LogCatcher vTemp = MonoSingleton<LogCatcher>.InstanceOrCreate;
            vTemp.EnableLogFile = true;
            DontDestroyOnLoad(vTemp);
        }else{
            // With file logging off, the default logger is disabled entirely, not just the file
            // output.
            Debug.logger.logEnabled = false;
        }
        
        if (EDebugProperty.ENABLE_STACK_TRACE.BoolValue){
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.Full);
        }else{
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
	private void Start() {
        StartCoroutine(WaitManagersInitialization());
	}

    private IEnumerator WaitManagersInitialization()
    {
        while (!ApplicationManager.Instance.IsApplicationReadyToLaunch)
        {
            // Polls once per frame until the application manager reports it is ready.
            yield return null;
        }
        OnManagersLaunched();
    }

    private void OnManagersLaunched()
    {
        GameAudioManager.Instance.PlayMusic(EMusic.InFortexMenuMusic);
        FXManager.Instance.PrePoolGenericFX();

        if (!ObreVik.CurrentDevice.HasStorageFreeSpace(MIN_SPACE_TO_BOOT))
        {
            // Boot stops here; nothing in this class resumes it after the space popup.
            PopupManagerGame.Instance.ShowDeviceSpaceMissingPopup(true);
            return;
        }

        ApplicationManager.Instance.CreateMandatoryFoldersInAppPersistantDataFolder();
        StartCoroutine(LoadSelectedLanguageFont());
    }
    private IEnumerator LoadSelectedLanguageFont() {
        // Font validation for the current language finishes before the splash screen is requested.
        yield return StartCoroutine(FontConfigManager.Instance.ValidateLanguageFontLoading(LocalizationManager.CurrentLanguageCode));
        yield return StartCoroutine(LoadSplashScreen());
    }
    private IEnumerator LoadSplashScreen() {
        Coroutine<UIScreen> model = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.SplashScreen].m_Screen);
        // Yielding the wrapper waits for the screen to load; Value then holds it.
        yield return model;
        m_SplashScreen = model.Value as SplashScreen;
        // Unity resumes a coroutine yielding a plain bool on the next frame, whatever the value,
        // so this is a one-frame wait.
        yield return m_SplashScreen.isActiveAndEnabled;

        // Buttons stay off until DelayedSplashScreenActivateButtons runs after launch.
        m_SplashScreen.ActivateButtons(false);
        if(ObbBackground.Instance != null){
            ObbBackground.Instance.Remove();
        }
        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.FrimaLogo);

        FetchWhere2GoData();
    }

    private void FetchWhere2GoData()
    {
        // Skipped when the budget is spent or either popup is up; the popups' retry handlers clear
        // their flag before calling this again.
        if (IsThereAnyRetryAttemptRemaining() && !m_IsConnectionErrorPopupVisible && !m_IsSomethingWentWrongPopupVisible)
        {
            // The handler is subscribed before loading starts, and OnServerConfigurationCompleted
            // removes it, so each attempt holds one subscription.
            Where2GoManager.Instance.OnWhere2GoCompleted += OnServerConfigurationCompleted;
            Where2GoManager.Instance.LoadWhere2GoData();
        }
    }

    private void ResetRetryCount()
    {
        m_RetryRemainingCount = MAX_RETRY_COUNT;
    }

    /// <summary>
    /// Decrements first, then checks. A true result means retries remain and the caller should show
    /// the connection popup. A false result means the budget hit 0 and the other popup is already
    /// shown.
    /// </summary>
    private bool ValidateRetryCount()
    {
        bool vIsThereAnyRetryAttemptRemaining = true;
        m_RetryRemainingCount--;
        if (!IsThereAnyRetryAttemptRemaining())
        {
            ShowSomethingWentWrongIssue();
            vIsThereAnyRetryAttemptRemaining = false;
        }

        return vIsThereAnyRetryAttemptRemaining;
    }

    private bool IsThereAnyRetryAttemptRemaining()
    {
        return m_RetryRemainingCount > 0; // Returns false if the retry count is reached
    }

    private void ShowSomethingWentWrongIssue()
    {
        if (!m_IsSomethingWentWrongPopupVisible && !m_IsConnectionErrorPopupVisible)
        {
            string vTitle = LocalizationManager.GetTermTranslation("ConnectionIssue/Title");
            string vDescription = LocalizationManager.GetTermTranslation("ConnectionIssue/Desc");

            GenericPopupInfo.EButtonId[] vPopupButtons = new GenericPopupInfo.EButtonId[] { GenericPopupInfo.EButtonId.SMALL_RETRY, GenericPopupInfo.EButtonId.QUIT };
            // Retry goes to OnPopupActionCallbackRetry and Quit exits the application.
            PopupManagerGame.Instance.ShowInfoPopup(vTitle, vDescription, OnPopupActionCallbackRetry, vPopupButtons, OnPopupActionCallbackQuit);
            m_IsSomethingWentWrongPopupVisible = true;
        }
    }

    private void OnPopupActionCallbackQuit()
    {
        Application.Quit();
    }

    private void OnPopupActionCallbackRetry()
    {
        // The flag guard makes repeated retry callbacks act only once. Retry restores the full
        // budget and restarts from the configuration fetch.
        if (m_IsSomethingWentWrongPopupVisible)
        {
            m_IsSomethingWentWrongPopupVisible = false;
            ResetRetryCount();
            FetchWhere2GoData();
        }
    }

    private void OnServerConfigurationCompleted(bool aSuccess)
    {
        Where2GoManager.Instance.OnWhere2GoCompleted -= OnServerConfigurationCompleted;
        if (aSuccess)
        {
            ApplicationManager.Instance.OnAppConfigLoaded += OnAppConfigLoaded;
            ApplicationManager.Instance.LoadAppConfig();
        }
        else if (ValidateRetryCount())
        {
            // The retry callback is FetchWhere2GoData, which resubscribes the completion handler
            // itself.
            ShowConnectionErrorPopup(FetchWhere2GoData, EErrorCode.WHERE_TO_GO_UNABLE_TO_REACH);
        }
    }

    private void ShowConnectionErrorPopup(Action aCallbackFunction, EErrorCode aErrorCode)
    {
        if (!m_IsConnectionErrorPopupVisible && !m_IsSomethingWentWrongPopupVisible)
        {
            string vTitle = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Title");
            string vDescription = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Desc");
            m_ConnectionFlowRetryCallback = aCallbackFunction;
            m_IsConnectionErrorPopupVisible = true;
            GenericPopupInfo.EButtonId[] vPopupButtons = new GenericPopupInfo.EButtonId[] { GenericPopupInfo.EButtonId.SMALL_RETRY, GenericPopupInfo.EButtonId.QUIT };
            // Retry runs OnConnectionErrorPopupClosed, which invokes the stored callback; Quit
            // exits.
            PopupManagerGame.Instance.ShowInfoPopup(vTitle, vDescription, OnConnectionErrorPopupClosed, vPopupButtons, OnPopupActionCallbackQuit);
        }
    }

    private void OnConnectionErrorPopupClosed()
    {
        if (m_IsConnectionErrorPopupVisible)
        {
            m_IsConnectionErrorPopupVisible = false;
            if (m_ConnectionFlowRetryCallback != null)
            {
                m_ConnectionFlowRetryCallback();
                m_ConnectionFlowRetryCallback = null;
            }
            else
            {
                FetchWhere2GoData();
            }
        }
    }


    private void OnAppConfigLoaded(bool aSuccess)
    {
        ApplicationManager.Instance.OnAppConfigLoaded -= OnAppConfigLoaded;
        if (aSuccess)
        {
            StartCoroutine(ValidatePermissionsThenInitializeLegoIdManager());
        }
        else if (ValidateRetryCount())
        {
            // LoadAppConfig does not subscribe on its own, so the handler removed above is
            // re-added before the popup can trigger a retry.
            ApplicationManager.Instance.OnAppConfigLoaded += OnAppConfigLoaded;
            ShowConnectionErrorPopup(ApplicationManager.Instance.LoadAppConfig, EErrorCode.UNABLE_TO_VALIDATE_APP_CONFIG);
            
        }
    }
    
    private IEnumerator ValidatePermissionsThenInitializeLegoIdManager()
    {
        // Waits one frame at a time until both singletons exist.
        while (!AndroidPermissionGranter.IsInstantiated || !PopupManagerGame.IsInstantiated)
        {
            yield return null;
        }

        AndroidPermissionGranter vAndroidPermissionGranter = AndroidPermissionGranter.Instance;
        if (vAndroidPermissionGranter.IsAndroidVersionAtLeast6)
        {
            bool hasPermissionInitially;
            bool vHasPermission = vAndroidPermissionGranter.GetWriteExternalStoragePermissionStatus() == AndroidPermissionGranter.EAndroidPermissionStatus.GRANTED;
            hasPermissionInitially = vHasPermission;
            // Requests the permission again every 0.5 seconds until it is granted; this loop has
            // no other exit.
            while (!vHasPermission)
            {
                vAndroidPermissionGranter.RequestPermission(AndroidPermissionGranter.EAndroidPermission.WRITE_EXTERNAL_STORAGE);

                yield return new WaitForSeconds(0.5f);
                vHasPermission = vAndroidPermissionGranter.GetWriteExternalStoragePermissionStatus() == AndroidPermissionGranter.EAndroidPermissionStatus.GRANTED;                
            }

            // File move direction depends on whether permission was already granted at the first
            // check.
            if (hasPermissionInitially)
            {
                // we start game first time WITH permission => move files apk -> external
                yield return StartCoroutine(FileMover.ThreadedMoveFilesInternalToExternal());
            }else{
                // we start game first time WITHOUT permission => move files external -> apk
                yield return StartCoroutine(FileMover.ThreadedMoveFilesExternalToInternal());
            }
        }

        // Ready and error both lead to InitializeGame, so boot continues even if SDK
        // initialization fails.
        LegoIdManager.Instance.OnAppConfigurationReady += OnLegoIdInitialized;
        LegoIdManager.Instance.OnAppConfigurationError += OnLegoIdInitError;

        if (m_LegoSDKIsInitialized)
        {
            OnLegoIdInitialized();
        }
        else
        {
            LegoIdManager.Instance.InitializeLegoIDSDK();
            m_LegoSDKIsInitialized = true;
        }

    }

    private void OnLegoIdInitialized()
    {
        InitializeGame();
    }

    private void OnLegoIdInitError()
    {
        InitializeGame();
    }

    private void InitializeGame()
    {        
        // Both handlers are removed together, since either one may be the one that fired.
        LegoIdManager.Instance.OnAppConfigurationReady -= OnLegoIdInitialized;
        LegoIdManager.Instance.OnAppConfigurationError -= OnLegoIdInitError;

        // Analytics initialization and the launch event happen at most once per Starter instance.
        if (!m_IsReportingServicesInitialized)
        {
            AnalyticsManager.Instance.CompleteInitialization();
            AnalyticsManager.Instance.LogEvent(AnalyticsEvent.ApplicationLaunch);
            m_IsReportingServicesInitialized = true;
        }

        Input.multiTouchEnabled = false;
        // The bundle step starts with a full retry budget, independent of failures before it.
        ResetRetryCount();
        AssetBundleDownloadValidation();
    }

    private void DeleteOldRDataReference()
    {
        // Old RData reference
        if (System.IO.File.Exists(Application.persistentDataPath + "/ResourcesLoader_Qu.svg"))
        {
            System.IO.File.Delete(Application.persistentDataPath + "/ResourcesLoader_Qu.svg");
        }
    }

    private void DeleteOldQCARReference()
    {
        string vPath = Application.persistentDataPath + "/QCAR";
        FileMover.DeleteDirectory(vPath);
    }

    private void OnCheckAssetBundleUpdate(bool aSucceed, ResourcesLoader.AssetBundleError aError)
    {
        // Unsubscribing first keeps AssetBundleDownloadValidation, which subscribes again on
        // retry, from stacking handlers.
        AssetBundleManager.Instance.OnAssetBundleCheckDone -= OnCheckAssetBundleUpdate;
        if (aSucceed)
        {
            // Stores the bundle server version under the current voice-over language code, then
            // saves the first-boot and download flags.
            PlayerPrefs.SetInt("Bundle_" + LocalizationManager.CurrentLanguageCodeVO, AssetBundleManager.Instance.AssetBundleServerVersion);
            PlayerPrefs.SetString("2017FirstBootDone", "true");
            PlayerPrefs.SetString("DownloadingBundles", "false");
            PlayerPrefs.Save();
            
            StartCoroutine(LoadAssets());
        }
        else if (aError == ResourcesLoader.AssetBundleError.NOT_ENOUGH_SPACE)
        {
            // A lack of space shows its own popup and does not count against the retry budget.
            PopupManagerGame.Instance.ShowDeviceSpaceMissingPopup(true);
        }
        else if (ValidateRetryCount())
        {
            ShowConnectionErrorPopup(AssetBundleDownloadValidation, EErrorCode.ASSET_BUNDLE_DOWNLOADING_ERROR);
        }
    }

    private void AssetBundleDownloadValidation()
    {
        AssetBundleManager.Instance.OnAssetBundleCheckDone += OnCheckAssetBundleUpdate;
        AssetBundleManager.Instance.AssetBundleDownloadValidation();
    }

    private IEnumerator LoadAssets()
    {
        // Load language files. Must be loaded first since mostly everything relies on it.
        yield return StartCoroutine(AssetBundleManager.Instance.LoadLocalizationBundle());

        // Design bundles are opened one after another, each waiting for the previous.
        yield return StartCoroutine(LoadDesignData());
        DialogManager.Instance.LoadDialogPopup();
        OnboardingManager.Instance.LoadTutorialArrowScreen();

        yield return StartCoroutine(ProgressionManager.Instance.InitProgression());
        
        // Caching speacial videos
        yield return StartCoroutine(VideoCachingManager.Instance.ValidateVideoCache(false));

        ChallengeManager.Instance.InitChallengeManager();
        yield return StartCoroutine(LoadSoundBanks());
        yield return StartCoroutine(LoadPowerData());
        yield return StartCoroutine(PreLoadKnightData());

        // Waits until the end of the current frame before the gameplay managers initialize.
        yield return new WaitForEndOfFrame();

        LootManager.Instance.Initialize();
        CombatManager.Instance.Initialize();
        ShopManager.Instance.Initialize();
        QuestManager.Instance.Initialize();

        // The ready flag is set before LoadGameData is called; HandleSavegameLoaded continues the
        // boot.
        SaveManager.Instance.m_SaveGameReadyToLoad = true;
        SaveManager.Instance.LoadGameData(HandleSavegameLoaded);
    }

    private void HandleSavegameLoaded()
    {
        OnboardingManager.Instance.Initialize();

        AnalyticsManager.OncePerSessionAnalytics.LogAllOncePerSessionEvents();

        QualityManagerNex.Instance.SetupInitialQuality();
        // Calibration runs only when it has never completed; otherwise launch proceeds directly.
        if (QualityManagerNex.Instance.IsFirstCalibrationDone)
        {
            CheckIOSLowEndDevices();
        }
        else
        {
            StartDeviceCalibration();
        }
    }

    private void StartDeviceCalibration()
    {
        QualityManagerNex.Instance.StartQualityQualibration();
        QualityManagerNex.Instance.OnCalibrationCompleted += OnCalibrationCompleted;
    }

    private void OnCalibrationCompleted()
    {
        // Unsubscribes so the handler fires once per calibration.
        QualityManagerNex.Instance.OnCalibrationCompleted -= OnCalibrationCompleted;
        CheckIOSLowEndDevices();
    }

    private void CheckIOSLowEndDevices()
    {
        // This step currently forwards straight to launch.
        CheckIOSLowEndDevicesDone();
    }

    private void CheckIOSLowEndDevicesDone()
    {
        LaunchGame();
    }

    private IEnumerator LoadDesignData()
    {
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/DesignData"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Element"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Item"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Loot"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Mission"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Progression"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/RandomBattle"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Zone"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("DesignBalancing/Shop"));
        yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle("ComboCategory/Design/Data"));
    }
    
    /** Prepare the SoundBanks */
    private IEnumerator LoadSoundBanks() {
        List<RData> vSoundBankToLoad = new List<RData>() {
            SoundPrefab.SFX_UI.ToRData()
        };

        yield return AudioManager.Instance.LoadSoundBanks(vSoundBankToLoad);
    }

    /// <summary>
    /// Loads the power RData and sets the remote manager's reference datas to each GenericPowerData.
    /// </summary>
    private IEnumerator LoadPowerData () {
		yield return StartCoroutine( AssetBundleManager.Instance.OpenBundle( "Power/Design/Data" ) );

		List<RData> vPowerDataList = EPowerMap.GetPowerRDataList();
		// Each non-empty entry holding a GenericPowerData is initialized and registered. A power
		// with no configured release date gets the current unbiased UTC time as its date.
		for ( int i = vPowerDataList.Count - 1; i >= 0; i-- ) {
			Dictionary<EPower, DateTime> vReleaseDateByPowerDictionary = ApplicationManager.Instance.ApplicationConfig.m_ReleaseDateByPower; 

			if ( !RData.IsNullOrEmpty( vPowerDataList[i] ) ) {
				GenericPowerData vPowerData = vPowerDataList[i].target as GenericPowerData;
				if ( vPowerData != null ) {
					DateTime vReleaseDateTime = vReleaseDateByPowerDictionary.ContainsKey( vPowerData.PowerID ) ? vReleaseDateByPowerDictionary[vPowerData.PowerID] : UnbiasedTime.Instance.UtcNow();
					vPowerData.Init( vReleaseDateTime );
					PowerUtil.AddPower( vPowerData.PowerID, vPowerData );

					if ( vPowerData.m_IsMerlokPower ) {
						// Powers flagged m_IsMerlokPower are also passed to SetLinkedMerlokPower
						// after registration.
						PowerUtil.SetLinkedMerlokPower( vPowerData );
					}
				}
			}
		}
	}


    private IEnumerator PreLoadKnightData()
    {
        List<RData> vKnightDataList = EKnightMap.GetKnightRDataList();
        foreach (var vKnightData in vKnightDataList)
        {
            // Knight data loads one entry at a time, waiting on each Load.
            yield return vKnightData.Load();
        }
    }

    private void LaunchGame() {
		ApplicationManager.Instance.m_GameLaunched = true;

		// From preloader: preloading finished.
		if( UnityScreenManagerGame.Instance.ContainsActiveScreen( EScreenMap.Value[ EScreen.Preloader ].m_Screen ) ){
			// The preloader screen is hidden only if it is still active.
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
		}
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
		// Any exception from the time offset update is swallowed, so launch continues.
		try {
            UnbiasedTime.Instance.UpdateTimeOffset();
        }catch(Exception){
        }
        // Requires the splash screen from LoadSplashScreen, which
        // DelayedSplashScreenActivateButtons clears afterwards.
        m_SplashScreen.ActivateInitialLoading(false);
        
        StartCoroutine(DelayedSplashScreenActivateButtons());

        if (EDebugProperty.DISPLAY_FPS.BoolValue) {
            ScreenManager.Instance.ShowAndGetScreen(EScreenMap.GetValue(EScreen.FpsCounterOverlay).m_Screen);
        }

        if (FrameRateProfiler.IsInstantiated)
        {
            FrameRateProfiler.Instance.EnableSampling = EDebugProperty.ENABLE_FPS_SAMPLING.BoolValue;        
        }
    }
    
    private IEnumerator DelayedSplashScreenActivateButtons() {
        // Waits three frames before enabling the splash buttons, then drops the splash screen
        // reference.
        yield return null;
        yield return null;
        yield return null;
        m_SplashScreen.ActivateButtons(true);
        m_SplashScreen = null;
    }
	#endregion

    #region Update & OnDestroy Logic
    private void Update() {
        // Records the current unbiased UTC time every frame.
        m_LastDateTime = UnbiasedTime.Instance.UtcNow();
        
    }

    private void OnDestroy() {
        
    }
    #endregion
}
