/*
 * Keeps one CutscenePreloader per ECutscene in a singleton dictionary. PreloadCutscene starts a
 * coroutine that returns early if a live preloader exists; otherwise it drops any stale entry and
 * has CutscenePreloader build a new one. The new preloader is added to the dictionary before the
 * caller's done callback runs. Removal goes through UnloadAndRemoveCutsceneFromDictionary, which
 * also hides the skip button, and the clean and clear methods sweep stale or all entries. The
 * class also switches device sleep and decides from mission progress or a cheat flag whether the
 * skip button may appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Per-cutscene asset description: prefab data, optional VO and SFX banks, music and ambient
/// choices (NONE by default), and whether it is an in-game cutscene, which changes the skip rule in
/// ShowSkipCutscene.
/// </summary>
[Serializable]
public class CutsceneContainer {

	public RData 			m_Cutscene;
	public SoundBankVO	    m_CutsceneSoundbank;
	public SoundbankSFX  	m_CustsceneSFXSoundbank;
	public EMusic			m_CutsceneMusic = EMusic.NONE;
	public EAmbientSounds	m_CutsceneAmbient = EAmbientSounds.NONE;
	public bool				m_IsInGameCutscene;
}

public class CutsceneManager : MonoSingleton<CutsceneManager>
{
    #region Members

	public Dictionary<ECutscene, CutscenePreloader>     m_CutsceneDictionary;

	#endregion

	#region MonoBehaviour Methods

	#endregion

	#region Private Methods

    protected override void Init() {
		m_CutsceneDictionary = new Dictionary<ECutscene, CutscenePreloader>();
	}

	#endregion

	#region Public Methods

    public CutsceneLoader GetCutsceneLoader(ECutscene aECutscene) {
        
        if(aECutscene == ECutscene.None)
            return null;

        CutscenePreloader cutscenePreloader; 
		m_CutsceneDictionary.TryGetValue(aECutscene, out cutscenePreloader);
		// None, a missing key and a null entry all give null.
		return cutscenePreloader != null ? cutscenePreloader.m_CutsceneLoader : null;
	}

    public CutscenePreloader GetCutscenePreloader(ECutscene aECutscene) {
        
        if(aECutscene == ECutscene.None)
            return null;

        CutscenePreloader cutscenePreloader; 
		m_CutsceneDictionary.TryGetValue(aECutscene, out cutscenePreloader);
		return cutscenePreloader != null ? cutscenePreloader : null;
	}

	public void PreloadCutscene(ECutscene aECutscene, Action<CutscenePreloader> aOnLoadingDone)	{
		StartCoroutine(PreloadCutsceneCoroutine(aECutscene, aOnLoadingDone));
	}

	public IEnumerator PreloadCutsceneCoroutine(ECutscene aECutscene, Action<CutscenePreloader> aOnLoadingDone = null)	{
        
        if(aECutscene == ECutscene.None)
			yield break;

		CutscenePreloader cutscenePreloader;
		if(m_CutsceneDictionary.TryGetValue(aECutscene, out cutscenePreloader))	{
			// A stored entry that is null or whose loader object is gone is unloaded and removed
			// first. This is needed because AddCutsceneToDictionary uses Add, which throws on an
			// existing key.
			if(cutscenePreloader == null || cutscenePreloader.m_CutsceneLoader == null) {
				UnloadAndRemoveCutsceneFromDictionary(aECutscene);
			} else {
				// A live preloader already exists, so nothing is created and aOnLoadingDone is not
				// invoked.
				yield break;
			}
		}

        yield return StartCoroutine(CutscenePreloader.CreateCutscenePreloaderAndLoadSoundbanksAsync(aECutscene, AddCutsceneToDictionary, aOnLoadingDone));
	}

	void AddCutsceneToDictionary(ECutscene aECutscene, CutscenePreloader aCutscenePreloader) {

		m_CutsceneDictionary.Add(aECutscene, aCutscenePreloader);
	}

	public void UnloadAndRemoveCutsceneFromDictionary(CutsceneLoader aCutsceneLoader) {
		foreach (KeyValuePair<ECutscene, CutscenePreloader> value in m_CutsceneDictionary) {
			// Stops at the first preloader holding this loader and returns right after removing
			// it, since the dictionary must not be enumerated further once it has changed.
			if(value.Value.ContainsCutsceneLoader(aCutsceneLoader)) {
                UnloadAndRemoveCutsceneFromDictionary(value.Key);
                return;
			}
		}
	}

	public void UnloadAndRemoveCutsceneFromDictionary(ECutscene aECutscene)	{
        // The skip button is hidden even when the key is None or not present.
        ClearSkipCutscene();
        if(aECutscene == ECutscene.None)
			return;

		CutscenePreloader cutscenePreloader;
		if(m_CutsceneDictionary.TryGetValue(aECutscene, out cutscenePreloader))	{
			if(cutscenePreloader != null) {
				cutscenePreloader.UnloadCutscene();
			}

			m_CutsceneDictionary[aECutscene] = null;
			m_CutsceneDictionary.Remove(aECutscene);
		}
	}

	public void CleanCutsceneDictionary() {
		// Keys are copied into a list so entries can be removed during the loop.
		foreach (ECutscene aECutsceneKey in new List<ECutscene>(m_CutsceneDictionary.Keys)) {
			if(m_CutsceneDictionary[aECutsceneKey] == null)	{
				m_CutsceneDictionary.Remove(aECutsceneKey);
			} else if(m_CutsceneDictionary[aECutsceneKey].m_CutsceneLoader == null) 	{
				m_CutsceneDictionary[aECutsceneKey].UnloadCutscene();
				m_CutsceneDictionary.Remove(aECutsceneKey);
			}
		}
	}

	public void ClearCutsceneDictionary() {
        
		// Every enum value is passed through, so each stored preloader is unloaded before the
		// dictionary is replaced.
		foreach (ECutscene cutsceneId in Enum.GetValues(typeof(ECutscene)))
			UnloadAndRemoveCutsceneFromDictionary(cutsceneId);

		m_CutsceneDictionary.Clear();
		m_CutsceneDictionary = null;
		m_CutsceneDictionary = new Dictionary<ECutscene, CutscenePreloader>();
	}

	public void PreventDeviceSleep() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void AllowDeviceSleep(CutsceneLoader aCutsceneLoader) {
		if(aCutsceneLoader != null) 
			aCutsceneLoader.m_OnCutsceneFinished -= AllowDeviceSleep;
		
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

    public void ShowSkipCutscene(ECutscene aECutscene) {
        // The cheat flag only counts when the cheat manager exists.
        bool showCheatButton = MonoSingleton<CheatManagerNex>.IsInstantiated ? MonoSingleton<CheatManagerNex>.Instance.m_CanSkipCustscene : false;

        CutscenePreloader cutscenePreloader = GetCutscenePreloader(aECutscene);
        Action skipCutsceneAction = cutscenePreloader.SkipCutscene;

        // In-game cutscenes allow skipping once the mission has been completed; others need it
        // completed more than once. Because && binds tighter than ||, the cheat flag alone shows
        // the button even when there is no mission data.
        if(cutscenePreloader.m_CutsceneContainer.m_IsInGameCutscene) {
            if( MonoSingleton<CombatManager>.Instance.MissionData != null && 
                MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(MonoSingleton<CombatManager>.Instance.MissionData.Id) || showCheatButton) {

                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CutsceneSkipButton, skipCutsceneAction); 
            }
        } else {
            if( MonoSingleton<CombatManager>.Instance.MissionData != null && 
                MonoSingleton<ProgressionManager>.Instance.IsMissionCompletedMoreThanOnce(MonoSingleton<CombatManager>.Instance.MissionData.Id) || showCheatButton) {
            
                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CutsceneSkipButton, skipCutsceneAction);
            }
        }
    }

    public void ClearSkipCutscene() {
        CutsceneSkipButtonScreen cutsceneWidget = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CutsceneSkipButton).m_Screen) as CutsceneSkipButtonScreen;
        if( cutsceneWidget != null) {
            cutsceneWidget.HideCutsceneSkipButton();
        }
    }
    
	#endregion
}
