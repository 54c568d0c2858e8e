/*
 * Shows one hub entry (title, description, thumbnail and video button) and plays its video when
 * clicked. Items come either from HubItemsLoader, which passes itself so downloaded images are
 * counted, or from a virtual scroll list through UnPool, which passes no loader and measures the
 * item again a frame later. A click locks the main menu and hub screen, checks the connection
 * through LegoIdManager and, on success, plays through VideoPlaybackManager. The playback handlers
 * unlock the menu, restore the sleep setting and unsubscribe, and a first playback error retries
 * with the fallback URL. Thumbnails are downloaded on the shared CoroutineManager and released
 * through ClearLoadedTexture.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using BelmeZa.Extension.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HubItem : VirtualScrollItem
{
    /// <summary>
    /// Placeholder size reported to the scroll list before the item has laid out; WaitAndResize
    /// later replaces it with the real size.
    /// </summary>
    private static Vector2 RESIZE_VECTOR = new Vector2(1800, 1000);
    private const string VIDEO_ERROR_TITLE = "Error/VideoPlayBack/Title";
    private const string VIDEO_INTERNET_ERROR_TITLE = "Error/InternetConnection/Title";
    private const string VIDEO_ERROR_DESC = "Error/VideoPlayBack/Desc";
    private const string VIDEO_INTERNET_ERROR_DESC = "Error/InternetConnection/Desc";

    public Text m_TextTitle;
    public Text m_TextDescription;
    public RawImage m_Image;
    public GameObject m_VideoButton;

    private MainMenuUI m_MainMenu;
    private HubScreen m_VideoHub;

    private string m_Title;
    private string m_VideoUrl;
    private string m_VideoFallbackUrl;
    private string m_ExternalLinkURL;

    /// <summary>
    /// Set while the fallback URL is playing, so a second error shows the error popup instead of
    /// retrying again; it is cleared on each successful connection and after the popup.
    /// </summary>
    private bool m_VideoFallbackStarted;
    private HubItemsLoader m_HubItemsLoader;
    private bool m_WasDestroyed;
    /// <summary>
    /// The texture this item created from a download; ClearLoadedTexture destroys only this one,
    /// while textures supplied in the data are only detached.
    /// </summary>
    private Texture m_DownloadedTexture;

    /// <summary>
    /// Shared by every item: counts cleared thumbnails so a full garbage collection runs once per
    /// UNLOAD_UNUSED_ASSET_TRIGGER clears rather than on each one.
    /// </summary>
    private static int m_UnloadedImageCount = 0;
    private const int UNLOAD_UNUSED_ASSET_TRIGGER = 3;

    void Awake()
    {
        // Either screen may be missing or of another type, which leaves the field null; every use
        // below checks for null.
        m_MainMenu = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenu).m_Screen) as MainMenuUI;
        m_VideoHub = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.IPHub).m_Screen) as HubScreen;
    }

    protected void OnDestroy()
    {
        // Drops handlers that a pending click may have left subscribed, and only when
        // LegoIdManager already exists.
        if (LegoIdManager.IsInstantiated)
        {
            LegoIdManager.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
            LegoIdManager.Instance.OnConnectionFailed -= OnConnectionFailed;
        }

        if (m_Image != null)
        {
            ClearLoadedTexture();
            m_Image.Destroy();
        }
        
        m_HubItemsLoader = null;
        // LoadImage runs on the CoroutineManager singleton, so Unity does not stop it along with
        // this object; the coroutine checks this flag after the download so it does not touch the
        // destroyed image.
        m_WasDestroyed = true;
        base.OnDestroy();
    }

    private void ClearLoadedTexture()
    {
        if (m_Image != null && m_Image.texture != null)
        {
            // Destroys a downloaded texture itself, not just the reference, so the thumbnail does
            // not stay in memory after the item is pooled or reloaded; a texture from the data or
            // the prefab is shared, so only its reference is cleared.
            if (m_Image.texture == m_DownloadedTexture)
            {
                Object.DestroyImmediate(m_Image.texture, true);
            }
            m_Image.texture = null;
           
            m_UnloadedImageCount++;

            // With a trigger of 3, the third, sixth, ninth clear (and so on) forces a collection
            // and resets the count to 0.
            if (m_UnloadedImageCount >= UNLOAD_UNUSED_ASSET_TRIGGER)
            {
                m_UnloadedImageCount = 0;
                System.GC.Collect();
            }
        }
    }

    public void SetHubItemData(HubItemData aData, HubItemsLoader aHubItemsLoader)
    {
        // A null loader means the call came from UnPool; the flag goes to LoadImage, and
        // m_HubItemsLoader is left unchanged in that case.
        bool lKeepTexturesInMemory = aHubItemsLoader == null;

        if (!lKeepTexturesInMemory)
        {
            m_HubItemsLoader = aHubItemsLoader;
        }

        Title = aData.m_Title;
        Text = aData.m_Text;

        if (m_Image != null && !string.IsNullOrEmpty(aData.m_ImageUrl))
        {
            // The download starts before ImageTexture is assigned below, so the data's texture
            // shows at once and is replaced when the download finishes.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(this.LoadImage(aData.m_ImageUrl, lKeepTexturesInMemory));
        }

        // The setter ignores a null texture, so the image keeps whatever it showed before.
        ImageTexture = aData.m_ImageTexture;
        VideoUrl = aData.m_VideoUrl;
        VideoFallbackUrl = aData.m_VideoFallbackUrl;
    }

    public string Title
    {
        set
        {
            if (m_TextTitle != null)
            {
                m_TextTitle.text = value;
            }
            m_Title = value;
        }
    }

    public string Text
    {
        set
        {
            if (m_TextDescription != null)
            {
                m_TextDescription.text = value;
            }
        }
    }

    public Texture ImageTexture
    {
        set
        {
            if (m_Image != null && value != null)
            {
                m_Image.texture = value;
            }
        }
    }

    public string VideoUrl
    {
        set
        {
            m_VideoUrl = value;

            if (m_VideoButton != null)
            {
                // The button appears only when there is a main URL; a fallback URL alone does not
                // show it.
                m_VideoButton.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }
    }

    public override void Pool()
    {
        base.Pool();

        // Releases the thumbnail when the list recycles this item; a downloaded texture is
        // destroyed, not just detached.
        ClearLoadedTexture();
        MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitAndResize());
    }

    public override void UnPool(IVirtualScrollItemMetaData aMetaData)
    {
        // Reports the 1800 by 1000 placeholder before base.UnPool, then WaitAndResize reports the
        // laid-out size at the end of the frame, after the text and image have been set.
        aMetaData.UpdateSize(RESIZE_VECTOR);
        base.UnPool(aMetaData);

        var lHubItemData = aMetaData.Data as HubItemData;
        // No loader is passed, so scroll-list downloads are not counted, and LoadImage calls
        // TextureScale.NullArrays itself after each one.
        SetHubItemData(lHubItemData, null);
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitAndResize());
    }

    private IEnumerator WaitAndResize()
    {
        // Waits until the end of the frame so sizeDelta reflects the content set in UnPool.
        yield return new WaitForEndOfFrame();
        RectTransform lRectTransform = GetComponent<RectTransform>();
        MetaData.UpdateSize(lRectTransform.sizeDelta);
    }

    public string VideoFallbackUrl
    {
        set
        {
            m_VideoFallbackUrl = value;
        }
    }

    /// <summary>
    /// Each guard returns before anything is registered: a locked menu, a video already loading, a
    /// camera check in progress or no URL. Otherwise the method locks the menu and hub until a
    /// connection or playback handler releases them.
    /// </summary>
    public void OnClickVideo()
    {
        if (m_MainMenu != null && m_MainMenu.ButtonLocked)
        {
            return;
        }

        if ((m_VideoHub != null) && (m_VideoHub.IsLoadingVideo))
        {
            return;
        }

        // If validation always doesn't connect with a camera, Calling Lego connection again will prevent from playing video.
        if (MonoSingleton<ApplicationManager>.Instance.IsValidateCameraRestrictionCoroutineRunning)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_VideoUrl))
        {
            return;
        }

        // Until the connection result arrives, the back button only shows the forbidden-back
        // popup; both result handlers unregister it.
        InputManager.Instance.RegisterBackButton(OnForbiddenBackButton);

        // Whichever result handler runs removes both subscriptions, so later clicks do not stack
        // handlers.
        LegoIdManager.Instance.OnConnectionSucceeded += OnConnectionSucceeded;
        LegoIdManager.Instance.OnConnectionFailed += OnConnectionFailed;

        LegoIdManager.Instance.TryConnection(EErrorCode.VIDEO_PLAY_BUT_OFFLINE, false);
        MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();

        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = true;
        }

        if (m_VideoHub != null)
        {
            m_VideoHub.IsLoadingVideo = true;
        }
    }

    /// <summary>
    /// Picks the URL, clears the loading state and starts playback; the main menu stays locked
    /// until a playback handler or OnBackButton unlocks it. Example: at Fastest quality with a
    /// fallback URL set, the fallback is played; with no QualityManagerNex instance the main URL is
    /// used.
    /// </summary>
    private void OnConnectionSucceeded()
    {
        string url;

        if(MonoSingleton<QualityManagerNex>.Instance == null)
        {
            url = m_VideoUrl;
        }
        else
        {
            // At low quality the fallback URL is played when there is one; VideoUrl only controls
            // whether the button is shown.
            url = MonoSingleton<QualityManagerNex>.Instance.GetQuality() == EQualitySettings.Fastest && !string.IsNullOrEmpty(m_VideoFallbackUrl) ? m_VideoFallbackUrl : m_VideoUrl;
        }

        MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBackButton);

        LegoIdManager.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
        LegoIdManager.Instance.OnConnectionFailed -= OnConnectionFailed;

        // Reset so the first playback error of this attempt still gets its fallback retry.
        m_VideoFallbackStarted = false;

        this.PlayVideo(url, m_Title);

        if (m_VideoHub != null)
        {
            m_VideoHub.IsLoadingVideo = false;
        }
    }

    /// <summary>
    /// Calls HubData.Instance.ClearVideoAndNewsItem, then undoes what OnClickVideo set up: both
    /// subscriptions, the loading popup, the back-button override and both locks.
    /// </summary>
    private void OnConnectionFailed()
    {
        LegoIdManager.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
        LegoIdManager.Instance.OnConnectionFailed -= OnConnectionFailed;

        HubData.Instance.ClearVideoAndNewsItem();

        MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();

        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBackButton);

        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = false;
        }

        if (m_VideoHub != null)
        {
            m_VideoHub.IsLoadingVideo = false;
        }
    }

    /// <summary>
    /// Downloads one thumbnail and shows it. With a loader, the loader's pending-image count is
    /// raised before the download and lowered after it, and the loader calls
    /// TextureScale.NullArrays when the count reaches zero; without a loader, that call is made
    /// here after each download.
    /// </summary>
    private IEnumerator LoadImage(string aImageUrl, bool aIsFromUnpool = false)
    {
        if (m_HubItemsLoader != null)
        {
            m_HubItemsLoader.IncrementImageToLoadCount();
        }

        if (!string.IsNullOrEmpty(aImageUrl))
        {
            // The cache-invalidation parameter is appended directly, with no separator added here.
            WWW lRequest = new WWW(aImageUrl + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
            yield return lRequest;
            yield return MonoSingleton<CoroutineManager>.Instance.StartCoroutine(new WWWRequest(lRequest));

            if (m_WasDestroyed)
            {
                yield break;
            }

            if(string.IsNullOrEmpty(lRequest.error) && lRequest.isDone)
            {
                if (m_Image != null)
                {
                    // Releases the previously downloaded texture first, then records the new one
                    // so ClearLoadedTexture can destroy it later.
                    ClearLoadedTexture();
                    m_DownloadedTexture = lRequest.texture;
                    m_Image.texture = m_DownloadedTexture;
                }
                RawImageResize lRawImageResize = m_Image.gameObject.GetComponent<RawImageResize>();
                if (lRawImageResize != null)
                {
                    lRawImageResize.ResizeFromImage();
                }
            }
            // Disposed on failure as well as on success.
            lRequest.Dispose();
        }

        if (m_HubItemsLoader != null)
        {
            m_HubItemsLoader.DecrementImageToLoadCount();
        }
        else if(!string.IsNullOrEmpty(aImageUrl))
        {
            TextureScale.NullArrays();
        }
    }
    /// <summary>
    /// Starts playback and subscribes the three end handlers; each of them calls
    /// UnregisterVideoPlaybackListeners, so one PlayVideo holds one set of subscriptions.
    /// aStartPercent lets the fallback resume where the failed video stopped, and the current
    /// thumbnail is passed to the player.
    /// </summary>
    private void PlayVideo(string aVideoUrl, string aVideoTitle, int aStartPercent = 0)
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(this.OnBackButton);

        VideoPlaybackManager lVideoPlaybackManager = MonoSingleton<VideoPlaybackManager>.Instance;
        lVideoPlaybackManager.OnVideoPlaybackCompleted += this.OnVideoPlaybackCompleted;
        lVideoPlaybackManager.OnVideoPlaybackStop += this.OnVideoPlaybackStop;
        lVideoPlaybackManager.OnVideoPlaybackError += this.OnVideoPlaybackError;

        // Reset so that a deep link from an earlier video does not carry over when no key matches.
        m_ExternalLinkURL = string.Empty;

        string lVideoUrl = aVideoUrl;
        LegoIdManager.Configuration lConfig = LegoIdManager.Instance.Config;

        // Sets m_ExternalLinkURL as a side effect; the value is handed to the player on the next
        // line.
        CompareWithDeepLinkDict(lVideoUrl, lConfig.customValues.m_DeepLinkGoogleDict);

        lVideoPlaybackManager.PlayVideo(aVideoUrl, true, aStartPercent, false, m_ExternalLinkURL, m_Image.texture);
        // Keeps the screen awake during playback; each playback handler restores the system
        // setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AnalyticsManager.IPHubVideoAnalytics.LogVideoPlaybackEvent(0, m_Title);
    }

    /// <summary>
    /// Matches each key as a substring of the URL; when several keys match, the last one in
    /// enumeration order wins. A null dictionary leaves the link empty.
    /// </summary>
    private void CompareWithDeepLinkDict(string aVideoUrl, System.Collections.Generic.Dictionary<string, string> aDict)
    {
        if(aDict == null)
        {
            return;
        }

        foreach(var keyValuePair in aDict)
        {
            if(aVideoUrl.Contains(keyValuePair.Key))
            {
                m_ExternalLinkURL = keyValuePair.Value;
            }
        }
    }

    private void OnForbiddenBackButton()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

    /// <summary>
    /// Unlocks the menu and stops the video; this method does not remove the listeners, which the
    /// playback handlers do.
    /// </summary>
    private void OnBackButton()
    {
        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = false;
        }
        MonoSingleton<VideoPlaybackManager>.Instance.StopVideo();
    }

    /// <summary>
    /// Logs 100 as the watched percentage and undoes what PlayVideo set up.
    /// </summary>
    private void OnVideoPlaybackCompleted(string aVideoPath)
    {
        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = false;
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        AnalyticsManager.IPHubVideoAnalytics.LogVideoPlaybackEvent(100, m_Title);
        UnregisterVideoPlaybackListeners();
    }

    /// <summary>
    /// Logs the percentage at which playback was stopped.
    /// </summary>
    private void OnVideoPlaybackStop(int aStopPercent)
    {
        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = false;
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        AnalyticsManager.IPHubVideoAnalytics.LogVideoPlaybackEvent(aStopPercent, m_Title);

        UnregisterVideoPlaybackListeners();
    }

    /// <summary>
    /// Without a fallback URL, or once the fallback has already been tried, shows the error popup
    /// and logs only a non-zero stop percentage; otherwise it replays from the fallback URL at the
    /// same percentage. Example: a main video that fails at 40 restarts the fallback at 40, and if
    /// that fails too, the popup appears.
    /// </summary>
    private void OnVideoPlaybackError(string aVideoPath, int aStopPercent)
    {
        string lErrorTitle = string.Empty;
        string lErrorDesc = string.Empty;

        if (m_MainMenu != null)
        {
            m_MainMenu.ButtonLocked = false;
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // Unsubscribed before the fallback retry, because PlayVideo subscribes again and would
        // otherwise add every handler twice.
        UnregisterVideoPlaybackListeners();

        if (string.IsNullOrEmpty(m_VideoFallbackUrl) || m_VideoFallbackStarted)
        {
            lErrorTitle = I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_ERROR_TITLE);
            lErrorDesc = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_ERROR_DESC), 4);

            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(lErrorTitle, lErrorDesc);
            m_VideoFallbackStarted = false;

            if (aStopPercent != 0)
            {
                AnalyticsManager.IPHubVideoAnalytics.LogVideoPlaybackEvent(aStopPercent, m_Title);
                AnalyticsManager.IPHubVideoAnalytics.LogPlaybackVideoErrorEvent(aStopPercent, m_Title);
            }
        }
        else if (!m_VideoFallbackStarted)
        {
            m_VideoFallbackStarted = true;
            this.PlayVideo(m_VideoFallbackUrl, m_Title, aStopPercent);
        }
        else
        {
            lErrorTitle = I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_INTERNET_ERROR_TITLE);
            lErrorDesc = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(VIDEO_INTERNET_ERROR_DESC), 4);

            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(lErrorTitle, lErrorDesc + "\n" + aVideoPath);
        }
    }

    /// <summary>
    /// Removes the back-button override and the three playback subscriptions that PlayVideo added.
    /// </summary>
    private void UnregisterVideoPlaybackListeners()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(this.OnBackButton);

        VideoPlaybackManager lVideoPlaybackManager = MonoSingleton<VideoPlaybackManager>.Instance;
        lVideoPlaybackManager.OnVideoPlaybackCompleted -= this.OnVideoPlaybackCompleted;
        lVideoPlaybackManager.OnVideoPlaybackStop -= this.OnVideoPlaybackStop;
        lVideoPlaybackManager.OnVideoPlaybackError -= this.OnVideoPlaybackError;
    }
}
