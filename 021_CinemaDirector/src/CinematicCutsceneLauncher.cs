/*
 * Plays a configured list of cinematic cutscenes in order, then leaves for another scene. It first
 * makes sure the default transition screen is loaded. It then preloads every cutscene one at a
 * time through CutsceneManager, and each preload's callback triggers the next one. Once all are
 * loaded it plays them in order: each cutscene's finished callback tears that cutscene down and
 * starts the next. Both passes share m_CutsceneIterator, which is reset to -1 between them. After
 * the last cutscene it unloads every entry and either begins a mission scan or changes level.
 * Setting m_ExternalStart defers the whole sequence until ExternalStart is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// One entry in the sequence: which cutscene to play, where to place it, and the fog and ambient
/// colours applied just before it starts.
/// </summary>
[System.Serializable]
public class CinematicCutsceneData{
    public ECutscene m_CinematicCutscene;
    public Transform m_CutsceneLocation;
    public Color     m_FogColor;
    public Color     m_AmbientColor;
}


public class CinematicCutsceneLauncher : MonoBehaviour {
    public 											bool					m_ExternalStart = false;
    public 											CinematicCutsceneData[]	m_CinematicCutsceneData;
    public			 								bool					m_GotoMissionSceneOnEnd = false;
    public			  								EScene 					m_SceneToLoadOnCutsceneEnd;
    /// <summary>
    /// -1 means "before the first entry"; both passes increment before reading, so the first index
    /// used is 0.
    /// </summary>
    int 											m_CutsceneIterator = -1;

    void Start() {
        if(!m_ExternalStart)
            ExternalStart();
    }
    
    public void ExternalStart() {
        m_CutsceneIterator = -1;
        StartCoroutine(PrepareTransitionScreen());
    }

    IEnumerator PrepareTransitionScreen() {
        if(!ScreenManager.Instance.m_DefaultTransitionScreen.IsLoaded)
            yield return ScreenManager.Instance.m_DefaultTransitionScreen.Load();
        
        LoadCutscenes();
    }

    void LoadCutscenes() {
        m_CutsceneIterator++;

        // An empty array reaches this check on the first call and goes straight to playback, which
        // then ends immediately.
        if( m_CutsceneIterator == m_CinematicCutsceneData.Length ) {
            OnCutscenesLoaded();
            return;
        }

        MonoSingleton<CutsceneManager>.Instance.PreloadCutscene(m_CinematicCutsceneData[m_CutsceneIterator].m_CinematicCutscene, OnCutsceneLoaded);
    }

    void OnCutsceneLoaded(CutscenePreloader aCutscenePreloader) {
        aCutscenePreloader.m_CutsceneLoader.gameObject.SetActive(false); //So it's ready for next time
        LoadCutscenes();
    }

    void OnCutscenesLoaded() {
        // Reset so the pre-increment in PlayCutscenes starts at index 0 again.
        m_CutsceneIterator = -1;
        // The first cutscene is started before the transition screen is hidden.
        PlayCutscenes();
        HideTransition();
    }

    void PlayCutscenes(CutsceneLoader aCutsceneloader = null) {
        //If we receive a null in it means we just open the game, cutscenes wasn't playes yet, so we need to check only when the 
        //first parameter is not null, which means this method is calld from the Cutscene callback
        if(aCutsceneloader != null) {
            // At this point the iterator still points at the cutscene that just finished, so the
            // unload on the following line targets that one before the index moves on.
            aCutsceneloader.m_OnCutsceneFinished -= PlayCutscenes;
            aCutsceneloader.gameObject.SetActive(false); //So it's ready for next time
            MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(m_CinematicCutsceneData[m_CutsceneIterator].m_CinematicCutscene);
            Destroy(aCutsceneloader.gameObject);
        }

        m_CutsceneIterator++;

        if( m_CutsceneIterator == m_CinematicCutsceneData.Length ) {
            OnCinematicCutsceneDone();
            return;
        }

        CinematicCutsceneData data = m_CinematicCutsceneData[m_CutsceneIterator];

        SetSceneAmbientAndFog(data);

        CutscenePreloader preloader = MonoSingleton<CutsceneManager>.Instance.GetCutscenePreloader(data.m_CinematicCutscene);
        preloader.m_CutsceneLoader.gameObject.SetActive(true);
        // PlayCutscenes is passed as the finish callback, which is what advances the sequence
        // after each cutscene.
        preloader.PlayCutscene(data.m_CutsceneLocation.position, PlayCutscenes, IsFirstTimeWatching());
    }

    /// <summary>
    /// Returns true when there is no current mission. Returns false for a MECH_FORBIDDEN mission
    /// once the highest completed order exceeds 7. Otherwise it returns false when the mission
    /// order is at or below the highest completed order: mission 3 with highest 5 gives false,
    /// mission 6 with highest 5 gives true.
    /// </summary>
    private bool IsFirstTimeWatching() {
        MissionData curMissionData = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData;
        
        if(curMissionData == null)
            return true;

        if(curMissionData.BattleType == EBattleType.MECH_FORBIDDEN && MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder > 7)
            return false;

        if(curMissionData.MissionOrder <= MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder)
            return false;
        
        return true;
    }

    /// <summary>
    /// The single ambient colour is written to the equator, ground, sky and flat ambient settings
    /// alike.
    /// </summary>
    static void SetSceneAmbientAndFog(CinematicCutsceneData data) {
        RenderSettings.fogColor = data.m_FogColor;
        RenderSettings.ambientEquatorColor = data.m_AmbientColor;
        RenderSettings.ambientGroundColor = data.m_AmbientColor;
        RenderSettings.ambientLight = data.m_AmbientColor;
        RenderSettings.ambientSkyColor = data.m_AmbientColor;
    }

    void HideTransition() {
        // Only called when the game screen manager singleton already exists.
        if(MonoSingleton<UnityScreenManagerGame>.IsInstantiated == true)
            MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
    }

    void OnCinematicCutsceneDone() {
        
        UnloadCutscenes();
        ChangeLevel();
    }

    void ChangeLevel() {
        if(m_GotoMissionSceneOnEnd){
            MissionData missionData = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData;
            // With the flag set, a MECH_FORBIDDEN mission begins a scan instead; every other case
            // loads m_SceneToLoadOnCutsceneEnd.
            if( missionData != null && missionData.BattleType == EBattleType.MECH_FORBIDDEN )
                MonoSingleton<CombatTransitionManager>.Instance.BeginScan(true);
            else
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(m_SceneToLoadOnCutsceneEnd, true);
        }
        else
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(m_SceneToLoadOnCutsceneEnd, true);
    }

    /// <summary>
    /// Walks every configured entry; cutscenes already removed after playing are simply not found
    /// by the manager. The iterator is left equal to Length.
    /// </summary>
    void UnloadCutscenes() {
        m_CutsceneIterator = 0;
        while(m_CutsceneIterator < m_CinematicCutsceneData.Length) {
            MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(m_CinematicCutsceneData[m_CutsceneIterator].m_CinematicCutscene);
            m_CutsceneIterator++;
        }
    }
}
