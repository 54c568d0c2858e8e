/*
 * Loads the app's remote configuration and tracks LEGO ID sign-in for a Unity singleton.
 * InitializeLegoIDSDK sets up the SDK, checks for a cached session and starts InitCoroutine. That
 * coroutine takes the configuration JSON from the SDK, the PlayerPrefs cache or a packaged
 * TextAsset, parses it into the nested Configuration structs, and then raises
 * OnAppConfigurationReady or OnAppConfigurationError. Login, register and cached-session callbacks
 * all end in OnAuthenticationDone, which snapshots the user profile and, when the user is
 * authenticated and has no token, fetches one before raising OnLoggedIn. A separate connectivity
 * path (TryConnection, DetectServerVerification and the connection-lost popup) lets only one
 * attempt run at a time through m_CanTryConnect and subscribes the caller's callbacks for the
 * length of that attempt.
 */
using BelmeZa;
using I2.Loc;
using LEGO;
using LEGO.CoreSDK;
using LEGO.LEGOIDSDK;
using LEGO.LEGOIDSDK.NetworkLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton component that also takes part in save games through ISavedGameDataApplicator, which
/// persists only m_LegoIDPopupActivated.
/// </summary>
public class LegoIdManager : MonoSingleton<LegoIdManager>, ISavedGameDataApplicator
{
    /// <summary>
    /// Parsed form of the "configuration" JSON node, filled by Init inside InitCoroutine's try
    /// block, so any exception raised while reading it becomes RetrieveConfigurationFailed.
    /// </summary>
    public struct Configuration
	{
		public string name;

		public string contentlanguage;

		public int version;

		public string country;

		public string experience;

		public string minimumversion;

		public bool killswitch;

		public bool tracking;

		public CommonConfigurations commonconfigurations;

		public CustomValues customValues;

		public EndPoints endPoints;

        internal void Init(I2.Loc.SimpleJSON.JSONNode jsonObject, bool aIsUsingPackagedConfiguration, ref LegoIDDebugDisplayInfo aDebugInfo)
		{
			// Keys with an "@" prefix are read as attributes of the node; the remaining keys are
			// plain children.
			this.name = (string)jsonObject["@name"];
			this.contentlanguage = (string)jsonObject["@contentlanguage"];
			// int.Parse throws on a value that is not an integer, which sends InitCoroutine into
			// its catch branch.
			this.version = int.Parse((string)jsonObject["@version"]);
			this.country = (string)jsonObject["@country"];
            // The detected country goes into the debug info in upper case, for example "cn"
            // becomes "CN".
            aDebugInfo.m_DetectedCountry = this.country.ToUpper();
			this.experience = (string)jsonObject["experience"];
			this.minimumversion = (string)jsonObject["minimumversion"];
			// Any nonzero integer turns the flag on: "1" gives true and "0" gives false. The
			// tracking flag on the next line follows the same rule.
			this.killswitch = (int.Parse((string)jsonObject["killswitch"]) != 0);
			this.tracking = (int.Parse((string)jsonObject["tracking"]) != 0);
			// These are struct fields, so calling init on them fills the stored values in place
			// rather than a copy.
			this.commonconfigurations.init(jsonObject["commonconfigurations"]);
            this.customValues.init(jsonObject["customvalues"], ref aDebugInfo);
			this.endPoints.init(jsonObject["endpoints"]);
		}
	}

	public struct CommonConfigurations
	{
		public AppDialogue appdialogue;

		public PrivacyPolicy privacypolicy;

		public LegoId legoid;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject)
		{
			this.appdialogue.init(jsonObject["appdialogue"]);
			this.privacypolicy.init(jsonObject["privacypolicy"]);
            this.legoid.init(jsonObject["legoid"]);
		}
	}

    public struct AppDialogue
	{
		public string killswitchtext;

		public string minimumversiontext;

		public string ok;

		public string warning;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject)
		{
			// The dialogue texts come from a "customvalues" node nested under "appdialogue", not
			// from the top-level customvalues node. OnError uses warning as the popup title and
			// killswitchtext or minimumversiontext as its body.
			I2.Loc.SimpleJSON.JSONNode node = jsonObject["customvalues"];
			this.killswitchtext = (string)node["killswitchtext"];
			this.minimumversiontext = (string)node["minimumversiontext"];
			this.ok = (string)node["ok"];
			this.warning = (string)node["warning"];
		}
	}

	public struct PrivacyPolicy
	{
		public string cookiepolicy;

		public string privacypolicy;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject)
		{
			// Both policy addresses are read from an "endpoints" node nested under
			// "privacypolicy".
			I2.Loc.SimpleJSON.JSONNode node = jsonObject["endpoints"];
			this.cookiepolicy = (string)node["cookiepolicy"];
			this.privacypolicy = (string)node["privacypolicy"];
		}
	}

	public struct LegoId
	{
		public string legoidconfiguration;

		public string legoiddeletedaccountsfeed;

		public string legoidmyfriends;

		public string legoidmyfriendswebpage;

		public string legoidtoken;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject)
		{
			// The LEGO ID addresses come from a nested "endpoints" node. legoidtoken is the base
			// address that RetrieveToken later uses.
			I2.Loc.SimpleJSON.JSONNode node = jsonObject["endpoints"];
			this.legoidconfiguration = (string)node["legoidconfiguration"];
			this.legoiddeletedaccountsfeed = (string)node["legoiddeletedaccountsfeed"];
			this.legoidmyfriends = (string)node["legoidmyfriends"];
			this.legoidmyfriendswebpage = (string)node["legoidmyfriendswebpage"];
			this.legoidtoken = (string)node["legoidtoken"];
		}
	}

	public struct EndPoints
	{
		public string newsfeedendpoint;

		public string videofeedendpoint;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject)
		{
			this.newsfeedendpoint = (string)jsonObject["newsfeedendpoint"];
			// Spaces in the news feed address are percent-encoded, so "a b" becomes "a%20b". The
			// video feed address is kept exactly as read.
			this.newsfeedendpoint = this.newsfeedendpoint.Replace(" ", "%20");
			this.videofeedendpoint = (string)jsonObject["videofeedendpoint"];
		}
	}

	/// <summary>
	/// The two deep-link dictionaries stay null when their key is missing from the configuration,
	/// because they are only created inside the matching branch.
	/// </summary>
	public struct CustomValues
	{
		public string gameassetshost;
		public string gameassetshost_cn;

		public Dictionary<string, string> m_DeepLinkGoogleDict;

		public Dictionary<string, string> m_DeepLinkiOSDict;

		public string previewfolder;

		internal void init(I2.Loc.SimpleJSON.JSONNode jsonObject, ref LegoIDDebugDisplayInfo aDebugInfo)
		{
			this.gameassetshost = (string)jsonObject["gameassetshost"];
			this.gameassetshost_cn = (string)jsonObject["gameassetshost_cn"];

			// This value is itself a JSON document stored as a string, so it is parsed a second
			// time. Its "ids" object maps each key to a string id.
			var deeplinkGoogleJson = (string)jsonObject["promotionvideosgoogleplay"];

			if (deeplinkGoogleJson != null)
			{
				I2.Loc.SimpleJSON.JSONNode jSONDeepLinkGoogle = I2.Loc.SimpleJSON.JSON.Parse(deeplinkGoogleJson);
				this.m_DeepLinkGoogleDict = new Dictionary<string, string>();
				foreach (var lKey in jSONDeepLinkGoogle["ids"].Keys)
				{
					this.m_DeepLinkGoogleDict.Add(lKey,(string) jSONDeepLinkGoogle["ids"][lKey]);
				}
			}

			var deeplinkiOSJson = (string)jsonObject["promotionvideosios"];

			if (deeplinkiOSJson != null)
			{
				I2.Loc.SimpleJSON.JSONNode jSONDeepLinkiOS = I2.Loc.SimpleJSON.JSON.Parse(deeplinkiOSJson);
				this.m_DeepLinkiOSDict = new Dictionary<string, string>();
				foreach (var lKey in jSONDeepLinkiOS["ids"].Keys)
				{
					this.m_DeepLinkiOSDict.Add(lKey, (string)jSONDeepLinkiOS["ids"][lKey]);
				}
			}

            // The asset server path shown in debug comes from Where2GoManager, not from the
            // gameassetshost values read above.
            aDebugInfo.m_AssetServerPath = Where2GoManager.Instance.AssetServerURL;
			
			this.previewfolder = (string)jsonObject["previewfolder"];
		}
	}

	/// <summary>
	/// ConnectionInfo.init always sets success to true, so isAuthenticated in OnCurrentUserSet
	/// depends only on the profile's Authenticated flag.
	/// </summary>
	public struct ConnectionInfo
	{
		public bool success;

		public UserData data;

        internal void init()
		{
            this.success = true;
            this.data.init();
		}
	}
	public struct UserData
	{
		public string userName;

		public bool authenticated;

		public bool needToActivate;

		public bool isChild;

		public int age;

        internal void init()
		{
            // Copies the SDK user profile at the moment of the call; later profile changes are not
            // reflected until OnCurrentUserSet runs again.
            ILEGOID lLIDsdk = ModulesLEGOID.LEGOID (LEGOSDK.Modules);

            userName = lLIDsdk.ProfileService.UserProfile.Username;
            authenticated = lLIDsdk.ProfileService.UserProfile.Authenticated;
            needToActivate = lLIDsdk.ProfileService.UserProfile.NeedToActivate;
            isChild = lLIDsdk.ProfileService.UserProfile.IsChild;
            age = lLIDsdk.ProfileService.UserProfile.Age;
		}
	}

	/// <summary>
	/// Only KillSwitchOn and MinimumVersion lead to visible UI in OnError; the other values pass
	/// through silently.
	/// </summary>
	public enum LegoIDError
	{
		RetrieveConfigurationFailed,
		RetrieveTokenFailed,
		SetupFailed,
		CurrentUserFailed,
		LogOutFailed,
		GetRequestFailed,
		KillSwitchOn,
		MinimumVersion
	}

    /// <summary>
    /// Diagnostic snapshot of the configuration and token flow. ResetDebugNexDisplayInfo clears it,
    /// but only when debug is enabled. The flags that record where the configuration was loaded
    /// from are set whether or not debug is enabled.
    /// </summary>
    public struct LegoIDDebugDisplayInfo
    {
        public bool m_IsConfigurationLoadedFromServer;
        public bool m_IsConfigurationLoadedFromCache;
        public bool m_IsConfigurationLoadedFromInApp;
        public string m_DetectedCountry;
        public bool m_IsChinaDetected;
        public bool m_IsChinaForcedDebug;
        public bool m_IsAssetServerPathModified;
        public string m_AssetServerPath;
        public bool m_SetupConfigurationAndURLRequested;
        public string m_TokenRequest;
        public bool m_TokenRequested;
        public bool m_TokenRequestCompleted;
        public bool m_TokenResponseValid;
        public string m_TokenRequestResponse;
        public string m_ConfigurationEndpoint;
        public string m_ConfigurationContent;

        /// <summary>
        /// Checks server first and cache second; when neither flag is set it reports the packaged
        /// configuration.
        /// </summary>
        public string GetFetchConfigurationString()
        {
            if (m_IsConfigurationLoadedFromServer)
            {
                return "Server.";
            }
            else if (m_IsConfigurationLoadedFromCache)
            {
                return "Cache (last valid server request).";
            }
            else
            {
                return "In App Packaged Config.";
            }
        }
    }

    public delegate void OnLogCancelDelegate();

	public delegate void OnLoggedInDelegate();

	public delegate void OnLoggedOutDelegate();

	public delegate void OnTokenRetrievedDelegate();

    public event OnLogCancelDelegate OnLogCancel;

    public event OnLoggedInDelegate OnLoggedIn;

    public event OnLoggedOutDelegate OnLoggedOut;

    public event OnTokenRetrievedDelegate OnTokenReceived;

    public event System.Action OnAppConfigurationReady;

    public event System.Action OnAppConfigurationError;

    /// <summary>
    /// Ping timeout in seconds. It starts at 20 and becomes 30 once OnConnectionRetry runs, and
    /// nothing shown here lowers it again.
    /// </summary>
    private float m_ConnectionTimeout = 20f;
    private const float SECOND_TRY_CONNECTION_TIMEOUT = 30f;

    public const float MINIMUM_TIMEOUT = 5f;

    public const float TIMEOUT_BUFFER = 5f;

    /// <summary>
    /// PlayerPrefs key that holds the last configuration JSON, used when the SDK provides none.
    /// </summary>
    private const string CONFIG_CACHE_KEY = "LegoIDConfig";

    private const string CHINA_COUNTRY_TAG = "CN";

    /// <summary>
    /// {0} is filled with the platform and {1} with the binary form of the current UTC time in
    /// InitializeLegoIDSDK.
    /// </summary>
    private const string LEGO_CONFIG_URL_FORMAT = "https://config.example/go/203/{0}/1/?format=json&v={1}";

    public System.Action OnLegoPolicyClosed;
    private GameObject m_PolicyCallback;

    public bool m_IsInLegoLegalScreens;

    private bool m_OnRegisteredInitializing;

	private string m_Token;

	private LegoIdManager.Configuration m_Config;

	private LegoIdManager.ConnectionInfo m_ConnectionInfo;

    /// <summary>
    /// Gate for the connection flow. It is false from InitTryConnect until EndTryConnection or
    /// DelayedCanTryConnect, and while false, new attempts and popups are refused.
    /// </summary>
    private bool m_CanTryConnect = true;
    private bool m_QuitConnect;
    private EErrorCode m_ErrorCode;
    public System.Action OnConnectionSucceeded;
    public System.Action OnConnectionFailed;
    public System.Action OnConnectionPopupClosed;
    private System.Action m_ConnectionFailedFunc;
    private System.Action m_ConnectionSucceededFunc;
    private System.Action m_ConnectionOnPopupCloseFunc;

    /// <summary>
    /// Source label sent to analytics when a token arrives. Cached sessions use this default, while
    /// LogIn and Register overwrite it.
    /// </summary>
    private string m_LoginFrom = "LoginFromSaveGame";

    public string UserName
    {
        get
        {
            // Falls back to the guest save id whenever the SDK reports no logged-in user.
            return (ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).LoggedIn ? ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).ProfileService.UserProfile.Username : LocalStorage.GUEST_SAVE_ID);
        }
        set{}
    }

    public float ConnectionTimeout
    {
        get
        {
            return (this.m_ConnectionTimeout);
        }
        set
        {
            this.m_ConnectionTimeout = value;
        }
    }

	public bool IsInitialized
	{
		get;
		private set;
	}

	public bool IsTokenRetrieved
	{
        get
        {
            // The token is empty from Init until RequestLegoToken stores one; LogOut and
            // OnGetRequestFailed set it back to empty.
            return (this.m_Token != string.Empty);
        }
	}

	public bool IsLoggedIn
	{
		get { return ModulesLEGOID.LEGOID(LEGOSDK.Modules).LoggedIn; }
	}

	public string Token
	{
		get
		{
			return this.m_Token;
		}
	}

	public LegoIdManager.Configuration Config
	{
		get
		{
			return this.m_Config;
		}
	}

	public LegoIdManager.ConnectionInfo ConInfo
	{
		get
		{
			return this.m_ConnectionInfo;
		}
	}

    public LegoIDDebugDisplayInfo DebugDisplayInfo
    {
        get
        {
            // The debug info is a struct, so callers receive a copy and changing it does not
            // affect the manager.
            return this.m_DebugNexDisplayInfo;
        }
    }

    [HideInInspector]
    public bool m_LegoIDPopupActivated = false;

    /// <summary>
    /// True while the configuration loads, until OnAppConfigurationReady or OnAppConfigurationError.
    /// </summary>
    [HideInInspector]
    public bool m_IsInitializeConfiguration;

    public bool m_FakeUrl;

    /// <summary>
    /// Packaged configuration used only when both the SDK value and the PlayerPrefs cache are
    /// missing.
    /// </summary>
    public TextAsset m_OfflineConfig;

    private string m_DebugNexUserName = string.Empty;
    private LegoIDDebugDisplayInfo m_DebugNexDisplayInfo;


    /// <summary>
    /// Starts with an empty token so IsTokenRetrieved is false, and reloads the configuration
    /// whenever the language changes.
    /// </summary>
    protected override void Init()
    {
        this.m_OnRegisteredInitializing = false;
        IsInitialized = false;
        this.m_Token = string.Empty;

        MonoSingleton<OptionsManager>.Instance.OnLanguageChangedEvent += OnLanguageChanged;
    }


    /// <summary>
    /// Reads the "configuration" entry from the SDK's raw application configuration. InitCoroutine
    /// treats a null or empty result as unavailable and moves on to the cache.
    /// </summary>
    public static string GetEndpointConfiguration()
    {
        var lAppSettings = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration;
        var lRawJson =  lAppSettings.RawJson;
        var lParsedSettings = I2.Loc.SimpleJSON.JSON.Parse(lRawJson.ToString());
        var lConfiguration = lParsedSettings["configuration"];
        return (string)lConfiguration;
    }



    public void SimulateLogging()
    {
    }  

    private void ResetDebugNexDisplayInfo()
    {
        this.m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromServer = false;
        this.m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromCache = false;
        this.m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromInApp = false;
        this.m_DebugNexDisplayInfo.m_DetectedCountry = string.Empty;
        this.m_DebugNexDisplayInfo.m_IsChinaDetected = false;
        this.m_DebugNexDisplayInfo.m_IsAssetServerPathModified = false;
        this.m_DebugNexDisplayInfo.m_AssetServerPath = string.Empty;
        this.m_DebugNexDisplayInfo.m_SetupConfigurationAndURLRequested = false;
        this.m_DebugNexDisplayInfo.m_TokenRequest = string.Empty;
        this.m_DebugNexDisplayInfo.m_TokenRequested = false;
        this.m_DebugNexDisplayInfo.m_TokenRequestCompleted = false;
        this.m_DebugNexDisplayInfo.m_TokenRequestResponse = string.Empty;
        this.m_DebugNexDisplayInfo.m_TokenResponseValid = false;
        this.m_DebugNexDisplayInfo.m_ConfigurationEndpoint = string.Empty;
        this.m_DebugNexDisplayInfo.m_ConfigurationContent = string.Empty;
    }

	public void Initialize()
    {
        // Each call starts a separate run of InitCoroutine.
        StartCoroutine(InitCoroutine());
    }

    void OnLanguageChanged()
    {
        Initialize();
    }

    /// <summary>
    /// The SDK must be initialised before the LEGO ID module is fetched and the cached session is
    /// checked. Initialize then loads the configuration without waiting for the session check to
    /// finish.
    /// </summary>
    public void InitializeLegoIDSDK() {
        LEGOSDK.Log.LogLevel = LogLevel.Trace;
        
        DateTime date = UnbiasedTime.Instance.UtcNow();
        string platform = "android";
        string configUrl = String.Format(LEGO_CONFIG_URL_FORMAT, platform, date.ToBinary());
        LEGOSDK.Initialize(delegate(CoreConfiguration config) {
            config.ApplicationConfigurationURL = configUrl;
            config.SupportedLocales = new string[] {
                "en_US", "en_GB", "de_DE", "es_ES", "nl_NL", "ja_JP", "ko_KR",
                "fr_FR", "da_DK", "fi_FI", "sv_SE", "nb_NO", "zh-CN", "cs_CZ",
                "hu_HU", "it_IT", "pl_PL", "ru_RU", "es_AR", "fr_BE", "nl_BE"
            };
            config.FallbackLocale = "en_US";
        });

        ILEGOID legoID = ModulesLEGOID.LEGOID(LEGOSDK.Modules);

        // The session check reports through OnAuthenticationDone, the same path used by LogIn and
        // Register.
        legoID.CheckValidCachedSession((bool success, AuthorizationLevel authLevel) => {
            OnAuthenticationDone(success);
        });

        Initialize();
    }

    private IEnumerator InitCoroutine()
    {
        m_IsInitializeConfiguration = true;
       
        if (AppDebugIniUtility.Instance.IsDebugEnabled)
        {
            ResetDebugNexDisplayInfo();
        }
        string configurationContent = GetEndpointConfiguration();
        bool isUsingPackagedConfig = false;
        if (AppDebugIniUtility.Instance.IsDebugEnabled)
        {
            m_DebugNexDisplayInfo.m_ConfigurationContent = configurationContent;
        }
        // Sources are tried in order: the SDK value, then the cache, then the packaged asset.
        // Content from the SDK is cached immediately.
        if (configurationContent != null && !string.IsNullOrEmpty(configurationContent))
        {
            m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromServer = true;
            if (AppDebugIniUtility.Instance.IsDebugEnabled)
            {
                m_DebugNexDisplayInfo.m_ConfigurationContent = configurationContent;
            }
            PlayerPrefs.SetString(CONFIG_CACHE_KEY, configurationContent);
        }
        else if (PlayerPrefs.HasKey(CONFIG_CACHE_KEY))
        {
            configurationContent = PlayerPrefs.GetString(CONFIG_CACHE_KEY);
            m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromCache = true;
        }
        else
        {
            m_DebugNexDisplayInfo.m_IsConfigurationLoadedFromInApp = true;
            configurationContent = m_OfflineConfig.text;
            isUsingPackagedConfig = true;
        }
        // Content can only be empty here when the fallback source was empty. The coroutine then
        // waits until the connection popup reopens the gate, and afterwards reaches the branch
        // that sends the error event.
        if (string.IsNullOrEmpty(configurationContent))
        {
            yield return StartCoroutine(ShowConnectionErrorPopupCoroutine(EErrorCode.APPCONFIG_ERROR));
        }
        if (configurationContent != null && !string.IsNullOrEmpty(configurationContent))
        {
            bool lSuccess = false;
            try
            {
                I2.Loc.SimpleJSON.JSONNode jSONNode = I2.Loc.SimpleJSON.JSON.Parse(configurationContent);
                // The content is cached before its fields are read, so content from any source,
                // including the packaged asset, becomes the cached fallback.
                PlayerPrefs.SetString(CONFIG_CACHE_KEY, configurationContent);
                // Resetting to default keeps fields from an earlier run from surviving. For
                // example, the deep-link dictionaries return to null when the new configuration
                // lacks them.
                this.m_Config = default(Configuration);
                this.m_Config.Init(jSONNode["configuration"], isUsingPackagedConfig, ref m_DebugNexDisplayInfo);
                // The kill switch shows a blocking popup and ends the coroutine; neither
                // configuration event is raised.
                if (this.m_Config.killswitch)
                {
                    OnError(LegoIDError.KillSwitchOn);
                    yield break;
                }
                // A non-empty debug property replaces the configured minimum version before the
                // comparison.
                if (!string.IsNullOrEmpty(EDebugProperty.FORCED_LEGOID_APP_MIN_VERSION.StringValue))
                {
                    this.m_Config.minimumversion = EDebugProperty.FORCED_LEGOID_APP_MIN_VERSION.StringValue;
                }
                // A negative result from CompareVersion stops with the MinimumVersion popup, and
                // again neither event is raised.
                if (ApplicationManager.VersionData.CompareVersion(Config.minimumversion) < 0)
                {
                    OnError(LegoIDError.MinimumVersion);
                    yield break;
                }
                if (AppDebugIniUtility.Instance.IsDebugEnabled)
                {
                    m_DebugNexDisplayInfo.m_SetupConfigurationAndURLRequested = true;
                }
                lSuccess = true;
            }
            catch (Exception)
            {
               OnError(LegoIDError.RetrieveConfigurationFailed);
                SendAppConfigurationError();
            }
            if (lSuccess)
            {
                SendAppConfigurationReady();
            }
        }
        else
        {
            SendAppConfigurationError();
        }
    }

    private void SendAppConfigurationReady()
    {
        // The loading flag is cleared before listeners run, so a handler that reads it sees
        // loading as finished.
        m_IsInitializeConfiguration = false;
        if (OnAppConfigurationReady != null)
        {
            OnAppConfigurationReady();
        }
    }

    private void SendAppConfigurationError()
    {
        m_IsInitializeConfiguration = false;
        if(OnAppConfigurationError != null)
        {
            OnAppConfigurationError();
        }
    }

    /// <summary>
    /// Connection Lost Popup
    /// </summary>
    public bool TryConnection(EErrorCode aErrorCode, bool aQuit, bool aForceShowErrorPopup = true, Action aOnConnectionSucceeded = null, Action aOnConnectionFailed = null, Action aOnConnectionPopupClosed = null)
    {
        // Returns false when another attempt holds the gate. On an exception it also calls the
        // failure callback directly, because that callback may not be subscribed yet.
        try
        {
            if (!InitTryConnect(aErrorCode, aQuit, aOnConnectionSucceeded, aOnConnectionFailed, aOnConnectionPopupClosed))
                return false;

            // Restarts the ping coroutine with the popup preference that was passed in.
            this.StopCoroutine(this.DetectServerVerification(aForceShowErrorPopup));
            this.StartCoroutine(this.DetectServerVerification(aForceShowErrorPopup));
            return true;
        }
        catch (Exception)
        {
            if(aOnConnectionFailed != null)
            {
                aOnConnectionFailed();
            }
            return false;
        }
       
    }

    /// <summary>
    /// Detect the Wifi avalible on the device.
    /// </summary>
    IEnumerator DetectServerVerification(bool aForceShowErrorPopup = true)
    {
		// Pings a public site, waiting up to ConnectionTimeout seconds.
		WWW request = new WWW ("https://google.com");

        float timeBeforePing = Time.time;

        yield return StartCoroutine(MonoSingleton<WebRequestManager>.Instance.AsyncPing(request, this.ConnectionTimeout));

        // trick to add some delay if the ping is finished too quickly and lost connection popup was shown
        if (MonoSingleton<PopupManagerGame>.Instance.IsConnectionLostVisible && Time.time - timeBeforePing < 0.5f)
        {
            // For example, a ping that finishes in 0.2 s while the popup is visible waits another
            // 0.5 s, about 0.7 s in total.
            yield return new WaitForSeconds(0.5f);
        }

        bool success = MonoSingleton<WebRequestManager>.Instance.AsyncPingSucceeded(request);

        // On success the caller's callback runs first, then EndTryConnection unsubscribes it and
        // reopens the gate. If there is no token yet, the configuration is loaded again.
        if (success)
        {
            if(OnConnectionSucceeded != null)
            {
                OnConnectionSucceeded();
            }

            EndTryConnection();

            if (!IsTokenRetrieved)
            {
                m_Token = string.Empty;
                Initialize();
            }
        }
        else
        {
            if (OnConnectionFailed != null)
            {
                OnConnectionFailed();
            }

            // Unsubscribing here reopens the gate, so the ShowConnectionErrorPopup call below can
            // pass InitTryConnect again with the stored callbacks.
            EndTryConnection();

            // Only show conenctionError once per epsiode, popup will remain on until retrying otherwise other errors will show
            if (aForceShowErrorPopup)
            {
                ShowConnectionErrorPopup(m_ErrorCode, m_QuitConnect, m_ConnectionSucceededFunc, m_ConnectionFailedFunc, m_ConnectionOnPopupCloseFunc);
            }
            else
            {
                m_CanTryConnect = true;
            }
        }
    }

    /// <summary>
    /// Returns silently while another attempt holds the gate. Otherwise it stores the callbacks and
    /// shows the popup with retry and close handlers.
    /// </summary>
    public void ShowConnectionErrorPopup(EErrorCode aErrorCode, bool aQuit, Action aOnConnectionSucceeded = null, Action aOnConnectionFailed = null, Action aOnConnectionPopupClosed = null)
    {
        if (!InitTryConnect(aErrorCode, aQuit, aOnConnectionSucceeded, aOnConnectionFailed, aOnConnectionPopupClosed))
            return;

        MonoSingleton<PopupManagerGame>.Instance.ShowConnectionLostPopup(aQuit, OnConnectionRetry, OnConnectionClose, aErrorCode);
    }

    /// <summary>
    /// Reopens the gate, then retries with a 30 s timeout that also applies to later attempts. The
    /// stored error code, quit flag and callbacks are reused.
    /// </summary>
    void OnConnectionRetry()
    {
        EndTryConnection();
        MonoSingleton<LegoIdManager>.Instance.ConnectionTimeout = SECOND_TRY_CONNECTION_TIMEOUT;
        TryConnection(m_ErrorCode, m_QuitConnect, true, m_ConnectionSucceededFunc, m_ConnectionFailedFunc, m_ConnectionOnPopupCloseFunc);
    }

    /// <summary>
    /// Listeners are notified before EndTryConnection unsubscribes them, so the caller's close
    /// callback still runs.
    /// </summary>
    void OnConnectionClose()
    {
        if(OnConnectionPopupClosed != null)
        {
            OnConnectionPopupClosed();
        }
        EndTryConnection();
    }

    /// <summary>
    /// Stores the caller's actions and adds them to the public events until EndTryConnection
    /// removes the same ones. A null action adds nothing. Closing the gate means only one attempt
    /// runs at a time.
    /// </summary>
    bool InitTryConnect(EErrorCode aErrorCode, bool aQuit, Action aOnConnectionSucceeded = null, Action aOnConnectionFailed = null, Action aOnConnectionPopupClosed = null)
    {
        if (!m_CanTryConnect)
            return false;

        m_ConnectionSucceededFunc = aOnConnectionSucceeded;
        m_ConnectionFailedFunc = aOnConnectionFailed;
        m_ConnectionOnPopupCloseFunc = aOnConnectionPopupClosed;
        OnConnectionSucceeded += m_ConnectionSucceededFunc;
        OnConnectionFailed += m_ConnectionFailedFunc;
        OnConnectionPopupClosed += m_ConnectionOnPopupCloseFunc;

        m_QuitConnect = aQuit;
        m_ErrorCode = aErrorCode;

        m_CanTryConnect = false;
        return true;
    }

    void EndTryConnection()
    {
        // Removal uses the stored fields, so it has to run before the next InitTryConnect replaces
        // them; otherwise the earlier actions stay subscribed.
        OnConnectionSucceeded -= m_ConnectionSucceededFunc;
        OnConnectionFailed -= m_ConnectionFailedFunc;
        OnConnectionPopupClosed -= m_ConnectionOnPopupCloseFunc;
        m_CanTryConnect = true;
    }

    /// <summary>
    /// Reopens the gate after a delay but leaves any subscribed callbacks in place.
    /// </summary>
    public IEnumerator DelayedCanTryConnect(float aDelayTryConnect)
    {
        yield return new WaitForSeconds(aDelayTryConnect);
        m_CanTryConnect = true;
    }

    /// <summary>
    /// Waits until the gate reopens. A retry closes the gate again within the same call, so the
    /// wait lasts until a final close or result. If another attempt already held the gate, it waits
    /// for that attempt instead.
    /// </summary>
    public IEnumerator ShowConnectionErrorPopupCoroutine(EErrorCode aErrorCode)
    {
        ShowConnectionErrorPopup(aErrorCode, true);
        while (!m_CanTryConnect)
            yield return null;
    }

		/// <summary>
		/// Requires a loaded configuration. An empty token address reports RetrieveTokenFailed,
		/// which shows nothing.
		/// </summary>
		public void RetrieveToken()
		{
			string legoidtoken = this.m_Config.commonconfigurations.legoid.legoidtoken;
			if (!string.IsNullOrEmpty(legoidtoken))
			{
				if (AppDebugIniUtility.Instance.IsDebugEnabled)
				{
					this.m_DebugNexDisplayInfo.m_TokenRequested = true;
				}
				this.RequestLegoToken(legoidtoken);
			}
			else
			{
				this.OnError(LegoIDError.RetrieveTokenFailed);
			}
		}

		private void RequestLegoToken(string aRequest)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			MonoSingleton<WebRequestManager>.Instance.AddGameServerHeader(ref headers);

			string experienceId = this.m_Config.experience;
			// The address is the token base, a slash, the experience id and ".json"; for example,
			// base "t" and experience "x1" give "t/x1.json".
			string url = aRequest + "/" + experienceId + ".json";

			ILEGOID lLIDsdk = ModulesLEGOID.LEGOID(LEGOSDK.Modules);
			// A GET request at anonymous authorization level.
			lLIDsdk.PerformWebRequest(url, HttpMethod.GET, delegate (bool success, IHTTPResponse response)
			{
				if (success)
				{
					string body = response.Body;
					I2.Loc.SimpleJSON.JSONNode responseJson = I2.Loc.SimpleJSON.JSON.Parse(body);
					// The token is read from the "Token" field before listeners run. When
					// OnCurrentUserSet started the request, OnLoginCompleted is among those
					// listeners.
					this.m_Token = (string)responseJson["Token"];
					if (this.OnTokenReceived != null)
					{
						this.OnTokenReceived();
					}
					AnalyticsManager.EconomyAnalytics.LogLegoIdLogIn(this.m_LoginFrom);
				}
				else
				{
					this.OnError(LegoIDError.RetrieveTokenFailed);
				}
			}, null, null, null, true, AuthorizationLevel.ANONYMOUS);
		}

		public void OnSetupComplete()
    {
        // Setup callbacks only set IsInitialized; nothing in this class waits on it.
        IsInitialized = true;
    }

	public void OnSetupFail()
    {
        IsInitialized = false;
		this.OnError(LegoIDError.SetupFailed);
    }

    /// <summary>
    /// Takes a fresh profile snapshot. When there is no token yet, an authenticated user gets a
    /// token fetch and an anonymous user raises OnLoggedOut. When a token already exists, nothing
    /// else happens.
    /// </summary>
    public void OnCurrentUserSet()
    {
		this.m_ConnectionInfo = default(ConnectionInfo);
		this.m_ConnectionInfo.init();
		bool isAuthenticated = this.m_ConnectionInfo.success && this.m_ConnectionInfo.data.authenticated;
		if (!this.IsTokenRetrieved)
		{
			if (isAuthenticated)
			{
				// Subscribing before the request means a response that arrives synchronously still
				// reaches OnLoginCompleted.
				this.OnTokenReceived += new LegoIdManager.OnTokenRetrievedDelegate(this.OnLoginCompleted);
				this.RetrieveToken();
			}
			else if (this.OnLoggedOut != null) 
			{
				this.OnLoggedOut();
			}
		}
    }

    public void OnCurrentUserFailed(string error)
    {
		this.OnError(LegoIDError.CurrentUserFailed);
    }

    public void LoginFailed(string error)
    {
        if (OnLogCancel != null)
        {
            this.OnLogCancel();
        }
    }

	public void LogIn(string aFrom)
	{
		// Records the source for the analytics call that follows a successful token fetch.
		this.m_LoginFrom = aFrom;
		ILEGOID lLIDsdk = ModulesLEGOID.LEGOID(LEGOSDK.Modules);
		lLIDsdk.Login((bool success, AuthorizationLevel authLevel) => {
			OnAuthenticationDone(success);
		});
	}

    public void LogOutConfirmation()
    {
        // Asks for confirmation first; LogOut runs only if the user confirms.
        MonoSingleton<PopupManagerGame>.Instance.ShowConfirmationPopupBlocker(LocalizationManager.GetTermTranslation("LogOut/Popup/Title"), LocalizationManager.GetTermTranslation("LogOut/Popup/Desc"), LogOut);
    }

	public void LogOut()
	{
		ILEGOID lLIDsdk = ModulesLEGOID.LEGOID(LEGOSDK.Modules);
        // A successful logout clears the token, so the next authenticated user set triggers a new
        // token fetch.
        lLIDsdk.Logout (delegate(bool success) {
            if (success)
            {
                m_Token = string.Empty;

                if (this.OnLoggedOut != null)
                {   
                    this.OnLoggedOut();
                }
            }
            else
            {
                OnLoggedOutFailed();
            }
        });
	}

    public void Register()
    {
        m_LoginFrom = "MainMenu";
        // Clearing the guard lets OnRegisterComplete reload the configuration once more after this
        // registration.
        m_OnRegisteredInitializing = false;

        ILEGOID lLIDsdk = ModulesLEGOID.LEGOID(LEGOSDK.Modules);
        lLIDsdk.Register((bool success, AuthorizationLevel authLevel) => {
            OnAuthenticationDone(success);
        });
    }

    private void OnAuthenticationDone(bool success)
    {
        // A failed or cancelled login leaves state unchanged and is told to the cancel listeners.
        // Only a success with the SDK reporting logged in continues.
        if (success && ModulesLEGOID.LEGOID(LEGOSDK.Modules).LoggedIn)
        {
            UserName = ModulesLEGOID.LEGOID(LEGOSDK.Modules).ProfileService.UserProfile.Username;
            OnCurrentUserSet();
        }
        else
        {
            LoginFailed(string.Empty);
        }
    }

	public void OnLoggedOutFailed()
    {
		// Closes the loading popup before reporting the error, which itself shows nothing.
		BelmeZa.MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		this.OnError(LegoIDError.LogOutFailed);
    }

    public void OnRegisterComplete()
    {
        // The guard makes repeated completion calls reload only once, until Register clears it.
        if (!this.m_OnRegisteredInitializing)
        {
            this.m_OnRegisteredInitializing = true;
            Initialize();
        }
    }

    public void OnGetRequestFailed(string aError)
    {
        // Clearing the token makes IsTokenRetrieved false, so the next authenticated user set or
        // successful ping fetches or reloads again.
        m_Token = string.Empty;
        OnError(LegoIDError.GetRequestFailed);
    }

	public void PresentPrivacyPolicy()
	{
		// All three policy methods open the same policy view with default colours and report
		// closing through OnPolicyClosed.
		LEGOSDK.Policies.Show (() => OnPolicyClosed(), new Color(), new Color());
	}
		
	public void PresentCookiePolicy()
	{
		LEGOSDK.Policies.Show (() => OnPolicyClosed(), new Color(), new Color());
	}

	public void PresentTermsOfUseInLEGOApps()
	{
		LEGOSDK.Policies.Show (() => OnPolicyClosed(), new Color(), new Color());
	}

    public void OnPolicyClosed()
    {
        if(OnLegoPolicyClosed != null)
        {
            OnLegoPolicyClosed();
        }
    }

    private void OnLoginCompleted()
    {
        // Removes itself so the login event fires once per token fetch. Removal matches the
        // earlier subscription because delegates with the same target and method compare equal.
        this.OnTokenReceived -= new LegoIdManager.OnTokenRetrievedDelegate(this.OnLoginCompleted);

        if (this.OnLoggedIn != null)
        {
            this.OnLoggedIn();
        }
    }

    private void OnError(LegoIDError aError)
    {
        // The first six errors fall through to a silent break. The kill switch and minimum version
        // cases show a blocking popup titled with the configured warning text.
        switch (aError)
        {
            case LegoIDError.RetrieveConfigurationFailed:
            case LegoIDError.RetrieveTokenFailed:
            case LegoIDError.SetupFailed:
            case LegoIDError.CurrentUserFailed:
            case LegoIDError.LogOutFailed:
            case LegoIDError.GetRequestFailed:
                break;
            case LegoIDError.KillSwitchOn:
                BelmeZa.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopupBlocker(m_Config.commonconfigurations.appdialogue.warning, m_Config.commonconfigurations.appdialogue.killswitchtext);
                break;
            case LegoIDError.MinimumVersion:
                BelmeZa.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopupBlocker(m_Config.commonconfigurations.appdialogue.warning, m_Config.commonconfigurations.appdialogue.minimumversiontext);
                break;
        }
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        m_LegoIDPopupActivated = aSaveData.m_LegoIDPopupActivated;
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        aSaveData.m_LegoIDPopupActivated = m_LegoIDPopupActivated;
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // The flag is combined with OR, so once it is set on either copy it stays set: local false
        // and cloud true give true.
        aMergedSaveData.m_LegoIDPopupActivated = aLocalSaveData.m_LegoIDPopupActivated || aCloudSaveData.m_LegoIDPopupActivated;
    }
}
