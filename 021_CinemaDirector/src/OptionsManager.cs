/*
 * Keeps the music and effects volumes in PlayerPrefs, pushes them into AudioManager sound
 * categories, and runs the two language-change flows. A text-language change asks for
 * confirmation, then switches the localization sources, bundle and fonts. A voice-over change
 * skips the download when the bundle version stored for that code is current; otherwise it
 * confirms, connects, runs an asset bundle check and records the server version on success, with a
 * retry popup on failure. One flag, m_IsChangingLanguage, blocks a second change of either kind.
 * Only LanguageLoadingDone or a cancel handler clears it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using TMPro;

public class OptionsManager : MonoSingleton<OptionsManager> {
	/// <summary>
	/// Raised from LanguageLoadingDone once either flow has finished.
	/// </summary>
	public Action OnLanguageChangedEvent;
	/// <summary>
	/// Receives the language code to fall back to and a bool: true with the initial VO code from
	/// OnCancelLanguageClick, false with the initial text code from OnCancelLanguageClickVO.
	/// </summary>
	public Action<string, bool> OnLanguageCanceled;

	/// <summary>
	/// Init overwrites this with the persistent data path. OnCheckAssetBundleUpdate deletes this
	/// directory after a failed or incomplete bundle check.
	/// </summary>
	public string m_AssetBundleTempPath;

	/// <summary>
	/// Set when a change starts and cleared on completion or cancel. While it is true, both
	/// ChangeLanguage and ChangeLanguageVO return at once.
	/// </summary>
	[HideInInspector]
	public bool m_IsChangingLanguage = false;
	/// <summary>
	/// Code that was current when the last change began, passed to OnLanguageCanceled so listeners
	/// can restore it.
	/// </summary>
	private string mInitialLanguageCode = string.Empty;
	private string mInitialLanguageCodeVO = string.Empty; 

	private string m_ConnectionSuccedLanguageCode = string.Empty;
	private string m_LanguageName = string.Empty;
	private string m_LanguageCode = string.Empty;
	 
	private string m_LanguageNameVO = string.Empty;
	private string m_LanguageCodeVO = string.Empty;

	/// <summary>
	/// Makes sure SliderAudioFeedback is subscribed to OnButtonReleased at most once per press,
	/// however many volume updates arrive while the button is held.
	/// </summary>
	private bool m_WaitingForMouseReleased = false;	

	private Options mOptions = new Options();

    public Options Options
    {
        get
        {
            return mOptions;
        }
    }

    protected override void Init()
    {
		m_IsChangingLanguage = false;

        // Missing keys default to 1, the same value Options starts with.
        mOptions.SFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
        mOptions.MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);

        // Music volume drives only the MUSIC category. The effects volume drives five categories,
        // the same set UpdateSFXVolume sets, so the two lists must be kept in sync.
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), mOptions.MusicVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), mOptions.SFXVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), mOptions.SFXVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), mOptions.SFXVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), mOptions.SFXVolume);
        MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), mOptions.SFXVolume);
		
		// Only the failed-check path in OnCheckAssetBundleUpdate uses this path.
		m_AssetBundleTempPath = Application.persistentDataPath + "/SavedAssets/Temp";
	}

	public void UpdateMusicVolume(float aValue, bool a_IsSaving = true)
	{
		mOptions.MusicVolume = aValue;
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume (SoundCategory.MUSIC.ToString(), aValue);

		// When the value changes with the button held, the release plays one "Slider" sound
		// instead of one per value change. The flag stops further subscriptions until
		// SliderAudioFeedback unsubscribes and resets it.
		if (MonoSingleton<InputManager>.Instance.MouseButtonDown && !m_WaitingForMouseReleased) {
			MonoSingleton<InputManager>.Instance.OnButtonReleased += SliderAudioFeedback;
			m_WaitingForMouseReleased = true;
		}
		// Passing false applies the volume live without writing it to PlayerPrefs.
		if(a_IsSaving)
			PlayerPrefs.SetFloat("MusicVolume", aValue);
	}
	
	public void UpdateSFXVolume(float aValue, bool a_IsSaving = true)
	{
		// One effects value covers SFX, POWER_SFX, VO, AMBIENT and VIDEO alike.
		mOptions.SFXVolume = aValue;

		MonoSingleton<AudioManager>.Instance.SetCategoryVolume (SoundCategory.SFX.ToString(), aValue);
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume (SoundCategory.POWER_SFX.ToString(), aValue);
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume (SoundCategory.VO.ToString(), aValue);
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), aValue);
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), aValue);

		if (MonoSingleton<InputManager>.Instance.MouseButtonDown && !m_WaitingForMouseReleased) {
			MonoSingleton<InputManager>.Instance.OnButtonReleased += SliderAudioFeedback;
			m_WaitingForMouseReleased = true;
		}
        if (a_IsSaving)
            PlayerPrefs.SetFloat("SFXVolume", aValue);
	}

	private void SliderAudioFeedback()
	{
		// Unsubscribes first so the handler runs once per release, then clears the flag so the
		// next drag can subscribe again.
		MonoSingleton<InputManager>.Instance.OnButtonReleased -= SliderAudioFeedback;
		m_WaitingForMouseReleased = false;

		MonoSingleton<AudioManager>.Instance.PlaySound("Slider");
	}

	/// <summary>
	/// Reads back from AudioManager rather than from mOptions.
	/// </summary>
	public float GetMusicVolume()
	{
		return MonoSingleton<AudioManager>.Instance.GetCategoryVolume(SoundCategory.MUSIC.ToString());
	}
	
	/// <summary>
	/// Reads only the SFX category, which UpdateSFXVolume and Init keep equal to the other four
	/// effects categories.
	/// </summary>
	public float GetSFXVolume()
	{
		return MonoSingleton<AudioManager>.Instance.GetCategoryVolume(SoundCategory.SFX.ToString());
	}

	public void ChangeLanguageVO(string aLanguageCode, string aLanguageName)
    {
        if (LocalizationManager.CurrentLanguageCodeVO == aLanguageCode || m_IsChangingLanguage)
            return;
        m_IsChangingLanguage = true;
        m_LanguageCodeVO = aLanguageCode;
        m_LanguageNameVO = aLanguageName;
        // Kept so cancelling can report the VO code that was current before this change.
        mInitialLanguageCodeVO = LocalizationManager.CurrentLanguageCodeVO;

        // The download is skipped only when the key exists and its stored version is at least the
        // server version. For example, stored 5 against server 5 skips it, but stored 4 shows the
        // popup. Checking HasKey first means a missing key always downloads, even when the server
        // version is 0 or below.
        bool needToDownload = true;
        if (PlayerPrefs.HasKey("Bundle_" + m_LanguageCodeVO))
        {
            int bundle = PlayerPrefs.GetInt("Bundle_" + m_LanguageCodeVO, 0);
            if (bundle >= AssetBundleManager.Instance.AssetBundleServerVersion)
            {
                needToDownload = false;
            }
        }
        if (needToDownload)
        {
            string title = LocalizationManager.GetTermTranslation("ChangeLanguagePopup/Title");
            string description = string.Format(LocalizationManager.GetTermTranslation("ChangeLanguagePopup/Desc"), m_LanguageNameVO);
            string descVideo = LocalizationManager.GetTermTranslation("InitialLoading/04");
            GenericPopupInfo.EButtonId[] buttons = new GenericPopupInfo.EButtonId[] { GenericPopupInfo.EButtonId.CONFIRM, GenericPopupInfo.EButtonId.CANCEL };

            MonoSingleton<PopupManagerGame>.Instance.ShowOptionLanguagePopup(title, description, descVideo, OnConfirmLanguageClickVO, buttons, OnCancelLanguageClick);
        }
        else
        {
            // No popup or connection on this path: the VO code switches at once and the flow ends.
            SetLanguageCodeVO(m_LanguageCodeVO);
            LanguageLoadingDone();
        }
    }

	public void ChangeLanguage(string aLanguageCode, string aLanguageName)
	{
		// The same guard flag as the VO flow, so a VO change in progress also blocks this one.
		if(LocalizationManager.CurrentLanguageCode == aLanguageCode || m_IsChangingLanguage)
			return;
		m_IsChangingLanguage = true;
		m_LanguageCode = aLanguageCode;
		m_LanguageName = aLanguageName;
		mInitialLanguageCode = LocalizationManager.CurrentLanguageCode;

		string title = LocalizationManager.GetTermTranslation ("ChangeLanguagePopup/Title");
		string description = string.Format (LocalizationManager.GetTermTranslation ("ChangeLanguagePopup/Desc"), m_LanguageName);
		string descVideo = LocalizationManager.GetTermTranslation ("ChangeLanguagePopup/Desc02");
		GenericPopupInfo.EButtonId[] buttons = new GenericPopupInfo.EButtonId[]{GenericPopupInfo.EButtonId.CONFIRM, GenericPopupInfo.EButtonId.CANCEL};

		// Confirm leads to LoadNewLanguageResources. Cancel goes to OnCancelLanguageClickVO, which
		// reports the initial text code with false.
		MonoSingleton<PopupManagerGame>.Instance.ShowOptionLanguagePopup(title, description, descVideo, OnConfirmLanguageClick, buttons, OnCancelLanguageClickVO);
	}

	private void OnConfirmLanguageClick()
	{
		StartCoroutine(LoadNewLanguageResources());
	}
    private void OnConfirmLanguageClickVO()
    {
        // The empty preloader is shown before connecting. Success continues in
        // OnConnectionSucceededForVO, and failure or cancel goes to OnCancelLanguageClick, which
        // hides it and clears the flag.
        StartCoroutine(DisplayEmptyLoadingScreen());

        MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.ASSET_BUNDLE_CHANGE_LANGUAGE, false, true, OnConnectionSucceededForVO, OnCancelLanguageClick);
    }

	private void RetryLanguageDownload()
    {
        StartCoroutine(DisplayEmptyLoadingScreen());
        // On this retry path a failure reopens the retry popup through OnFailedLanguageDownload.
        // The loop lasts until a connection succeeds or the popup's Close button cancels.
        MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.ASSET_BUNDLE_CHANGE_LANGUAGE, false, false, OnConnectionSucceededForVO, OnFailedLanguageDownload);
	}

	private void OnFailedLanguageDownload()
	{
		ShowConnectionRetryPopup(EErrorCode.ASSET_BUNDLE_DOWNLOADING_ERROR);
	}

	/// <summary>
	/// Reuses the preloader if it already exists; otherwise it yields until ShowAndGetScreen has
	/// produced it, then reads the screen from the coroutine's Value.
	/// </summary>
	private IEnumerator DisplayEmptyLoadingScreen()
	{
        PreloaderScreen preloaderScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;

        if (preloaderScreen == null)
        {
            Coroutine<UIScreen> coroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
            yield return coroutine;
            preloaderScreen = coroutine.Value as PreloaderScreen;
        }
        preloaderScreen.DisplayEmptyScreen();
	}

    private void OnConnectionSucceededForVO()
    {
        StartCoroutine(WaitLanguageDownload());
    }

	private void OnCancelLanguageClick()
	{
		// Hides the preloader only if it is active, so cancelling before it appeared is harmless.
		if(MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.Preloader].m_Screen))
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
		if(OnLanguageCanceled != null)
			OnLanguageCanceled(mInitialLanguageCodeVO, true);
		// Clearing the flag last lets a new language change start.
		m_IsChangingLanguage = false;
	}
	private void OnCancelLanguageClickVO()
    {
        if (MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.Preloader].m_Screen))
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
        if (OnLanguageCanceled != null)
            OnLanguageCanceled(mInitialLanguageCode, false);
        m_IsChangingLanguage = false;
    }

	private IEnumerator WaitLanguageDownload()
	{
        // Saved to disk right away, before the download starts. Only the success branch of
        // OnCheckAssetBundleUpdate writes "false" back.
        PlayerPrefs.SetString("DownloadingBundles", "true");
        PlayerPrefs.Save();

        PreloaderScreen preloaderScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;

        if (preloaderScreen == null)
        {
            Coroutine<UIScreen> coroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
            yield return coroutine;
            preloaderScreen = coroutine.Value as PreloaderScreen;
        }
        
        preloaderScreen.DisplayEmptyScreen();
        
        // Subscribes before starting the check so a result raised during the call is still
        // received. The handler unsubscribes itself, so each check calls it once.
        MonoSingleton<AssetBundleManager>.Instance.OnAssetBundleCheckDone += OnCheckAssetBundleUpdate;
		MonoSingleton<AssetBundleManager>.Instance.CheckAssetBundleUpdate(m_LanguageCodeVO);
	}

	private IEnumerator LoadNewLanguageResources()
	{
		// Does nothing but finish when the chosen code is already current. Otherwise the new code
		// is assigned first, so the source update and bundle load that follow run with it.
		if(LocalizationManager.CurrentLanguageCode != m_LanguageCode)
		{
			LocalizationManager.CurrentLanguageCode = m_LanguageCode;
			LocalizationManager.DeleteCurrentLanguage();
			LocalizationManager.UpdateSources();
            yield return StartCoroutine(AssetBundleManager.Instance.LoadLocalizationBundle());
            PreloaderScreen preloaderScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;

            if (preloaderScreen == null)
            {
                Coroutine<UIScreen> coroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
                yield return coroutine;
                preloaderScreen = coroutine.Value as PreloaderScreen;
            }
            preloaderScreen.DisplayEmptyScreen();

			// Font validation gets both the new code and the code from before the change.
			yield return MonoSingleton<FontConfigManager>.Instance.ValidateLanguageFontLoading(LocalizationManager.CurrentLanguageCode, mInitialLanguageCode);
			preloaderScreen.SetLoadingTextAndBG(string.Empty, true);
		}
		// Reached on both branches, so the flag is always cleared and the options screen shown.
		LanguageLoadingDone();
	}

	private void OnCheckAssetBundleUpdate(bool aSucceed, ResourcesLoader.AssetBundleError aError)
    {
        MonoSingleton<AssetBundleManager>.Instance.OnAssetBundleCheckDone -= OnCheckAssetBundleUpdate;
        // Counts as valid when asset bundles are not active; otherwise every listed design bundle
        // must be available.
        bool aValidAssetBundles = true;
        if (AssetBundleManager.Instance.AssetBundleActive)
        {
            string[] listOfBundles = { "DesignBalancing/DesignData",
                                        "DesignBalancing/Element",
                                        "DesignBalancing/Item",
                                        "DesignBalancing/Loot",
                                        "DesignBalancing/Mission",
                                        "DesignBalancing/Progression",
                                        "DesignBalancing/RandomBattle",
                                        "DesignBalancing/Zone",
                                        "DesignBalancing/Shop",
                                        "ComboCategory/Design/Data",
                                        "Power/Design/Data"
                                    };
            aValidAssetBundles = ResourcesLoader.Instance.IsBundleAvailable(listOfBundles);
        }
        // Both conditions must hold. For example, if the check succeeded but one listed bundle is
        // missing, the version is not recorded, the temp directory is deleted and the retry popup
        // appears.
        if (aSucceed && aValidAssetBundles)   {
		    // Stores the server version under "Bundle_" plus the code, so a later ChangeLanguageVO
		    // for this code can skip the download.
		    PlayerPrefs.SetInt("Bundle_" + m_LanguageCodeVO, AssetBundleManager.Instance.AssetBundleServerVersion);
            PlayerPrefs.SetString("DownloadingBundles","false");
            PlayerPrefs.Save();

            SetLanguageCodeVO(m_LanguageCodeVO);
			LanguageLoadingDone();
			return;
        } 
        FileMover.DeleteDirectory(m_AssetBundleTempPath);
        ShowConnectionRetryPopup(EErrorCode.ASSET_BUNDLE_DOWNLOADING_ERROR);
    }

    private void ShowConnectionRetryPopup(EErrorCode aErrorCode = EErrorCode.ASSET_BUNDLE_DOWNLOADING_ERROR)
    {
        string title = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Title");
        string description = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Desc");
        GenericPopupInfo.EButtonId[] buttons = new GenericPopupInfo.EButtonId[] { GenericPopupInfo.EButtonId.BIG_RETRY, GenericPopupInfo.EButtonId.CLOSE };
        // Retry goes to RetryLanguageDownload and Close to OnCancelLanguageClick, so each choice
        // either restarts the flow or ends it.
        MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, description, RetryLanguageDownload, buttons, OnCancelLanguageClick);
    }

    private IEnumerator ValidateLocalizedVideoCache()
    {
        yield return StartCoroutine(MonoSingleton<VideoCachingManager>.Instance.ValidateVideoCache(true));
		SetLanguageCodeVO(m_LanguageCodeVO);
        LanguageLoadingDone();
    }

	private void OnConnectionSucceeded()
	{
		ChangeLanguage(m_ConnectionSuccedLanguageCode, m_LanguageName);
	}

	/// <summary>
	/// Both flows end here. The flag is cleared, the preloader is hidden if active, the options
	/// screen is shown and then listeners are notified.
	/// </summary>
	private void LanguageLoadingDone()
	{
		m_IsChangingLanguage = false;
		if(MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.Preloader].m_Screen))
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.OptionsScreen);
		if(OnLanguageChangedEvent != null)
			OnLanguageChangedEvent();
	}

	private void SetLanguageCodeVO(string aLanguageCode)
	{
        LocalizationManager.CurrentLanguageCodeVO = aLanguageCode;
	}

	private void OnApplicationQuit()
	{
		// The VO code changes only at the end of a successful flow. Quitting mid-change writes
		// back the VO code captured when ChangeLanguageVO started.
		if(m_IsChangingLanguage)
		{
			LocalizationManager.CurrentLanguageCodeVO = mInitialLanguageCodeVO;
		}
	}

	/// <summary>
	/// Only the file's presence counts, its contents are never read. For example, it checks
	/// "&lt;persistentDataPath&gt;/Resources/Joystick.ini".
	/// </summary>
	public bool VirtualJoystickActivated()
	{
		string ConsolePath = "{0}/Resources/{1}.ini";
		string PrefFile = "Joystick";
		string filePath = string.Format(ConsolePath, Application.persistentDataPath, PrefFile);
		return File.Exists(filePath);
	}
}

/// <summary>
/// Plain holder of the two volumes. The internal setters limit writes to the same assembly, and the
/// defaults of 1 match the PlayerPrefs defaults in Init.
/// </summary>
public class Options{
    private float m_MusicVolume = 1f;
    private float m_SFXVolume = 1f;
	
    public float MusicVolume
    {
        get{return m_MusicVolume;} 
        internal set{m_MusicVolume = value;} 
    }
    public float SFXVolume
    {
        get{return m_SFXVolume;} 
        internal set{m_SFXVolume = value;} 
    }
}
