/*
 * Wraps one instantiated cutscene prefab together with its audio. The static coroutine loads the
 * prefab data named by ECutsceneMapper, instantiates it and builds the preloader; the constructor
 * hooks the loader into dialog and sleep handling. The coroutine then disposes the prefab data and
 * loads the VO and then SFX banks. Only after that does it report through the dictionary-add and
 * done callbacks. PlayCutscene wires the finish callbacks, starts music and ambient sound, and for
 * skippable cutscenes watches for a double click before offering a skip button. UnloadCutscene
 * reverses the setup and clears every reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class CutscenePreloader {
	
	#region Members

	public ECutscene						m_Cutscene;
	public GameObject						m_CutsceneGO;
	public CutsceneLoader					m_CutsceneLoader;
	public CutsceneContainer				m_CutsceneContainer;

    /// <summary>
    /// Set false on each play and true in CutsceneDone; the double-click watcher stops once it is
    /// true.
    /// </summary>
    bool									m_CutsceneEnded = false;
    /// <summary>
    /// Time.time of the last mouse-up; reset to 0 after a double click is detected.
    /// </summary>
    float                                   m_MouseLastClickTime;
    #endregion

    #region Properties

    #endregion

    #region Constructors & Destructors
    /// <summary>
    /// Only the static coroutine creates instances. LoadCutscene runs immediately, and does nothing
    /// if the prefab has no CutsceneLoader component.
    /// </summary>
    private CutscenePreloader(ECutscene aECutscene, GameObject aCutsceneGO, CutsceneContainer aCutsceneContainer) {
		
		m_Cutscene = aECutscene;
		m_CutsceneGO = aCutsceneGO;
		m_CutsceneLoader = m_CutsceneGO.GetComponent<CutsceneLoader>();
		m_CutsceneContainer = aCutsceneContainer;
        LoadCutscene();
    }

    #endregion

    #region MonoBehaviour Functions

    #endregion

    #region Public Functions

	public static IEnumerator CreateCutscenePreloaderAndLoadSoundbanksAsync(ECutscene aECutscene, Action<ECutscene, CutscenePreloader> AddCutsceneToDictionary, Action<CutscenePreloader> aOnLoadingDone) {
		CutsceneContainer cutsceneContainer = ECutsceneMapper.GetValue(aECutscene);
        
        // The data must finish loading before its target can be instantiated.
        yield return cutsceneContainer.m_Cutscene.Load();
		
		GameObject cutsceneGO = UnityEngine.Object.Instantiate(cutsceneContainer.m_Cutscene.target) as GameObject;
		
		CutscenePreloader cutscenePreloader = new CutscenePreloader(aECutscene, cutsceneGO, cutsceneContainer);
		// The loaded source data is disposed once the instance exists; the instance itself is
		// kept.
		cutsceneContainer.m_Cutscene.Dispose();

		// Banks load before either callback fires, so callers receive a preloader whose audio is
		// ready.
		yield return MonoSingleton<CoroutineManager>.Instance.StartCoroutine(cutscenePreloader.LoadCutsceneSoundbanksCoroutine());

		// The dictionary entry is added before the done callback, so that callback can already
		// find this preloader through the manager.
		if(AddCutsceneToDictionary != null)
			AddCutsceneToDictionary(aECutscene, cutscenePreloader);

		if(aOnLoadingDone != null)
			aOnLoadingDone(cutscenePreloader);
	}

	void LoadCutscene(Action OnLoadCutsceneDone = null) {
		
		if(m_CutsceneLoader == null)
			return;

		m_CutsceneLoader.LoadCutscene(MonoSingleton<GameAudioManager>.Instance, MonoSingleton<DialogManager>.Instance, OnLoadCutsceneDone);
		m_CutsceneLoader.m_OnCutsceneWaitingForInput = MonoSingleton<DialogManager>.Instance.SetDialogWaitForInput;
		m_CutsceneLoader.m_OnCutsceneFinished += MonoSingleton<DialogManager>.Instance.OnCutsceneEndHideDialog;
		// These are += subscriptions; of the two here, only AllowDeviceSleep removes itself when
		// it runs.
		m_CutsceneLoader.m_OnCutsceneFinished += MonoSingleton<CutsceneManager>.Instance.AllowDeviceSleep;
	}

	void LoadCutsceneSoundbanks() {
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadCutsceneSoundbanksCoroutine());
	}

	IEnumerator LoadCutsceneSoundbanksCoroutine() {
		// VO bank first, then SFX, each awaited in turn.
		yield return MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadCutsceneVOSoundbank());
		yield return MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadCutsceneSFXSoundbank());
	}

	IEnumerator LoadCutsceneVOSoundbank()	{
		        
        if(m_CutsceneContainer.m_CutsceneSoundbank != null && m_CutsceneContainer.m_CutsceneSoundbank.LocalizedSoundBank != null) {
			yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_CutsceneContainer.m_CutsceneSoundbank.LocalizedSoundBank, SoundCategory.VO.ToString()));
        }
	}

	IEnumerator LoadCutsceneSFXSoundbank()	{
		
        if(m_CutsceneContainer.m_CustsceneSFXSoundbank != null && m_CutsceneContainer.m_CustsceneSFXSoundbank.LocalizedSoundBank != null) {
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_CutsceneContainer.m_CustsceneSFXSoundbank.LocalizedSoundBank, SoundCategory.SFX.ToString()));
        }
	}

	public void UnloadCutscene() {
		if( MonoSingleton<InputManager>.IsInstantiated)
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(BackButtonCallback);

		StopAmbientSound();
		StopMusic();
		UnloadVOSoundbank();
		UnloadSFXSoundbank();

		// References are cleared last because the stop and unload steps above still read
		// m_CutsceneContainer.
		ResetReferences();
	}

	void StopAmbientSound() {
		// Runs on CoroutineManager because this plain class cannot start coroutines itself; the
		// stop is requested even when the ambient is NONE.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(MonoSingleton<GameAudioManager>.Instance.StopAndUnloadAmbientSound(m_CutsceneContainer.m_CutsceneAmbient));
	}

	void StopMusic() {
		if(m_CutsceneContainer.m_CutsceneMusic == EMusic.NONE)
			return;

		MonoSingleton<GameAudioManager>.Instance.StopMusic(0.5f);
	}

	void UnloadVOSoundbank() {
		if(m_CutsceneContainer.m_CutsceneSoundbank == null || m_CutsceneContainer.m_CutsceneSoundbank.LocalizedSoundBank == null)
			return;

		MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_CutsceneContainer.m_CutsceneSoundbank.LocalizedSoundBank);
	}

	void UnloadSFXSoundbank() {
		if(m_CutsceneContainer.m_CustsceneSFXSoundbank == null || m_CutsceneContainer.m_CustsceneSFXSoundbank.LocalizedSoundBank == null)
			return;

		MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_CutsceneContainer.m_CustsceneSFXSoundbank.LocalizedSoundBank);
	}

	void ResetReferences() {
		m_Cutscene = ECutscene.None;
		if(m_CutsceneGO != null)
			UnityEngine.Object.Destroy(m_CutsceneGO);
		m_CutsceneGO = null;
		m_CutsceneLoader = null;
		m_CutsceneContainer = null;
	}

	public void PlayCutscene(Vector3 aPosition, Action<CutsceneLoader> aOnCutsceneFinished, bool aIsFirstTimeWatching) {
		
		if(m_CutsceneLoader == null)
			return;

		if( MonoSingleton<InputManager>.IsInstantiated)
			MonoSingleton<InputManager>.Instance.RegisterBackButton(BackButtonCallback);

		MonoSingleton<CutsceneManager>.Instance.PreventDeviceSleep();
        m_CutsceneLoader.transform.position = aPosition;
		// Finish callbacks are added in order: the caller's, CutsceneDone, then the SFX clear.
		// CutsceneDone unsubscribes itself when it runs.
		m_CutsceneLoader.m_OnCutsceneFinished += aOnCutsceneFinished;
        m_CutsceneLoader.m_OnCutsceneFinished += CutsceneDone;
        m_CutsceneLoader.m_OnCutsceneFinished += MonoSingleton<GameAudioManager>.Instance.ClearAllCutsceneSFX;
        m_CutsceneLoader.gameObject.SetActive(true);

        m_CutsceneLoader.PlayCutscene();
        // Cleared after starting so a fresh play re-arms the double-click watcher.
        m_CutsceneEnded = false;

		if(MonoSingleton<GameAudioManager>.IsInstantiated) {
            // StopForCutscene stops the music; any other value, NONE included, is passed to
            // PlayMusic.
            if(m_CutsceneContainer.m_CutsceneMusic == EMusic.StopForCutscene) {
                MonoSingleton<GameAudioManager>.Instance.StopMusic(0.5f);
            } else {
                MonoSingleton<GameAudioManager>.Instance.PlayMusic(m_CutsceneContainer.m_CutsceneMusic);
            }
			
			if(m_CutsceneContainer.m_CutsceneAmbient != EAmbientSounds.NONE)
				MonoSingleton<GameAudioManager>.Instance.Play2DAmbientSound(m_CutsceneContainer.m_CutsceneAmbient);
		}

		m_CutsceneLoader.m_Cutscene.SetFirstTimeWatching(aIsFirstTimeWatching);
        if(m_CutsceneLoader.m_Cutscene.IsSkippable) {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(UpdateDoubleClickSkip());
        }
	}

	public void PauseCutscene() {
		
		if(m_CutsceneLoader == null)
			return;

		m_CutsceneLoader.PauseCutscene();
	}
	
	public void StopCutscene() {
		
		if(m_CutsceneLoader == null)
			return;

		m_CutsceneLoader.StopCutscene();
	}

	public void SkipCutscene() {
		
		if(m_CutsceneLoader == null)
			return;

		MonoSingleton<GameAudioManager>.Instance.StopVO();		
		m_CutsceneLoader.SkipCutscene();
	}

	public bool ContainsCutsceneLoader(CutsceneLoader aCutsceneLoader) {
		// Reference comparison against the held loader.
		return m_CutsceneLoader == aCutsceneLoader;
	}

	void BackButtonCallback() {
		// During a cutscene the back button shows a "forbidden" popup instead of navigating.
		MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
	}

	/// <summary>
	/// Removes itself from the finish event, marks the cutscene ended and hides any skip button.
	/// </summary>
	void CutsceneDone(CutsceneLoader aCutscene) {

        if(m_CutsceneLoader != null) {
            m_CutsceneLoader.m_OnCutsceneFinished -= CutsceneDone;
        }
        m_CutsceneEnded = true;
        HideSkipButton();
    }

    IEnumerator UpdateDoubleClickSkip() {
        // Polls once per frame; the button appears only if a double click comes before the
        // cutscene ends.
        while(!m_CutsceneEnded && !IsDoubleClick())
            yield return null;

        if(!m_CutsceneEnded) {
            ShowSkipButton();
        }
    }

    bool IsDoubleClick() {
		if( Input.GetMouseButtonUp(0) ) {
    		float tPreviousTimeClick = m_MouseLastClickTime;
    		m_MouseLastClickTime = Time.time;
    		// Two mouse-ups less than one second apart count as a double click. For example,
    		// clicks at 10.2 and 10.9 give 11.2 > 10.9, so the result is true. The stored time is
    		// then zeroed so a third click does not chain into another double click.
    		if( (tPreviousTimeClick + 1f) > m_MouseLastClickTime ) {
    		    m_MouseLastClickTime = 0f;
    		    return true;
    		}
        }
        return false;
    }

    void ShowSkipButton() {
        MonoSingleton<CutsceneManager>.Instance.ShowSkipCutscene(m_Cutscene);
    }

    void HideSkipButton() {
        CutsceneSkipButtonScreen cutsceneWidget = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CutsceneSkipButton).m_Screen) as CutsceneSkipButtonScreen;
        if( cutsceneWidget != null) {
            cutsceneWidget.HideCutsceneSkipButton();
        }
    }

	#endregion
}
