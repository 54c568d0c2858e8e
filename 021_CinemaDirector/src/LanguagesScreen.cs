using BelmeZa;
using UnityEngine;

using I2.Loc;
using TMPro;
using System.Collections;


public class LanguagesScreen : UIScreen
{
	private LanguageButton[] mLanguageButtonArray;
	/// <summary>
	/// Guards against the back action running twice, from the button and from the device back key.
	/// </summary>
	private bool m_BackButtonClicked;

	private string mInitialLanguageCode = string.Empty;
	private bool m_IsLoadingLanguage;
	private string m_NewLanguageCodeToSet;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		m_BackButtonClicked = false;

		mInitialLanguageCode = LocalizationManager.CurrentLanguageCode;

		mLanguageButtonArray = GetComponentsInChildren<LanguageButton>();
		refreshSelectedLanguage();

		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackButtonClick;


        //Hide language that don't need a LanguageButton. Usefull for language we can't read
        for (int i = 0; i < mLanguageButtonArray.Length; i++)
        {
            // These languages are hidden from the picker rather than removed from the data.
            if (mLanguageButtonArray[i].languageCode == "zh" || mLanguageButtonArray[i].languageCode == "ko")
            {
                mLanguageButtonArray[i].gameObject.SetActive(false);
            }
        }
	}

	public void OnBackButtonClick()
	{
		// Unsubscribed before the guard so later back presses on this screen do nothing.
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClick;

		if( m_BackButtonClicked )
		{
			return;
		}
		m_BackButtonClicked = true;
		
		// Only a real language change triggers the bundle and video reload; otherwise the screen
		// just closes.
		if( mInitialLanguageCode != LocalizationManager.CurrentLanguageCode)
		{
			// Lets load the new assetbundle if there is one
			if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
			{
				StartCoroutine(LoadAssetBundle());
			}
			else
			{
				// Lets load the local cache of videos
				StartCoroutine(ValidateLocalizedVideoCache());
			}
		}
		else
		{
			CloseScreen();
		}
	}

	/// <summary>
	/// Call back from Font Config Manager event
	/// </summary>
	private void OnNewFontLoadingCompleted()
	{
		// Cleanup event
		MonoSingleton<FontConfigManager>.Instance.OnNewFontLoadingCompleted -= OnNewFontLoadingCompleted;

		//Set language now, in case of wrong world text, will have updated its font at this moment
		LocalizationManager.CurrentLanguageCode = this.m_NewLanguageCodeToSet;
		// Cleared after use and the loading flag dropped, which lets the next language click
		// through.
		this.m_NewLanguageCodeToSet = null;

		m_IsLoadingLanguage = false;
	}

	/// <summary>
	/// Load the new language assetbundle
	/// </summary>
	IEnumerator LoadAssetBundle()
	{
		//Fetch the new updated assetbundles. Deserialize and cache new database
		yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.ConnectToAssetBundleServer());
		
		// If server is connected, fetch database from AB_VersionID and update our version
		if (MonoSingleton<AssetBundleManager>.Instance.m_IsConnectedToAssetBundleServer)
		{
			// Check for asset bundle update!
			MonoSingleton<AssetBundleManager>.Instance.CheckAssetBundleUpdate(LocalizationManager.CurrentLanguageCode);
		}
		else //if server not connected, display popup saying we can't load or something
		{
			//Restore previous language since we can't load assetbundle
			LocalizationManager.CurrentLanguageCode = mInitialLanguageCode;
			refreshSelectedLanguage();

			string popupTitle = I2.Loc.LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title");
			// The description string is formatted with 5 as its one argument.
			string popupDesc = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Desc"), 5);
			MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(popupTitle, popupDesc);

			Debug.LogError("OFFLINE_CANT_LOAD_LANGUAGE_BUNDLE");
		}
		// Runs whether or not the bundle update succeeded, so the screen always closes through the
		// video check.
		yield return StartCoroutine(ValidateLocalizedVideoCache());
	}
	
	/// <summary>
	/// Load the video cache
	/// </summary>
	IEnumerator ValidateLocalizedVideoCache()
	{
		yield return StartCoroutine(MonoSingleton<VideoCachingManager>.Instance.ValidateVideoCache());
		CloseScreen();
	}

	/// <summary>
	/// Closes the screen
	/// </summary>
	void CloseScreen()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.OptionsScreen, null, true);
		
		// save language settings
		PlayerPrefs.Save();
		
		// Settings are saved first, then listeners told of a change only if the code differs from
		// the one on opening.
		if( mInitialLanguageCode != LocalizationManager.CurrentLanguageCode)
		{
			MonoSingleton<OptionsManager>.Instance.OnLanguageChangedEvent?.Invoke();
		}
	}

	protected override void OnDestroy ()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClick;
		base.OnDestroy ();
	}


    public void OnLanguageClick(string langageCode)
    {
		// Ignores clicks until the font callback for the previous one has fired; if it never
		// fires, the picker stays locked.
		if( m_IsLoadingLanguage )
		{
			return;
		}
		m_IsLoadingLanguage = true;
        
        
        m_NewLanguageCodeToSet = langageCode;

		// Log transaction start on Critt
		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs( 
			MonoSingleton<CrittercismManager>.Instance.m_SwitchLocalizationTransaction 
			+ langageCode
		);
        
        // Set up event
        MonoSingleton<FontConfigManager>.Instance.OnNewFontLoadingCompleted += OnNewFontLoadingCompleted;
	    
	    //Load new font if new language require it, and refresh wordworld text if needed
        //Unload also the old font from memory if needed
    	StartCoroutine(MonoSingleton<FontConfigManager>.Instance.ValidateLanguageFontLoading(langageCode, LocalizationManager.CurrentLanguageCode));


        // Highlights the chosen button now, though the language itself is set only when the font
        // finishes loading.
        refreshSelectedLanguage(m_NewLanguageCodeToSet);
    }


	/// <summary>
	/// Refreshes the selected language.
	/// </summary>
	private void refreshSelectedLanguage(string aCurrentCode = null)
	{
		// Without an argument the highlight follows the active language.
		if(aCurrentCode == null)
		{
			aCurrentCode = LocalizationManager.CurrentLanguageCode;
		}

		for(int i = 0 ; i < mLanguageButtonArray.Length ; i++)
		{
		    mLanguageButtonArray[i].LanguageScreen = this;
			// Exactly the buttons whose code equals the given one are selected; none if no button
			// matches.
			mLanguageButtonArray[i].Selected = mLanguageButtonArray[i].languageCode == aCurrentCode;
		}
	}
}
