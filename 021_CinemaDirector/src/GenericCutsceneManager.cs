/*
 * On Start, preloads the cutscene chosen by m_Cutscene, places it at the stored position and
 * rotation, hides the loading transition and plays it. Subclasses react to the end of playback by
 * overriding OnCutsceneFinished.
 */
using BelmeZa;
using UnityEngine;

public class GenericCutsceneManager : MonoBehaviour {
	public ECutscene m_Cutscene;

    [HideInInspector]
	public Vector3 m_CutscenePosition = Vector3.zero;
    [HideInInspector]
	public Vector3 m_CutsceneRotation = Vector3.zero;

	private CutscenePreloader m_CutscenePreLoader;

	void Start() {
		LoadCutscene();
	}

	public virtual void LoadCutscene() {
		MonoSingleton<CutsceneManager>.Instance.PreloadCutscene(m_Cutscene, OnCutsceneLoaded);
	}

	private void OnCutsceneLoaded(CutscenePreloader aCutscenePreloader) {
		m_CutscenePreLoader = aCutscenePreloader;
		m_CutscenePreLoader.m_CutsceneGO.transform.position = m_CutscenePosition;
        m_CutscenePreLoader.m_CutsceneGO.transform.localRotation = Quaternion.Euler(m_CutsceneRotation);

        // Hide the loading screen
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		PlayCutscene();
	}

	public virtual void PlayCutscene() {
		// Whether this is a first viewing is read before SetCutsceneWatched marks it, so the flag
		// reflects the state before this playback.
		m_CutscenePreLoader.PlayCutscene(m_CutscenePosition, OnCutsceneFinished, IsFirstTimeWatching(m_Cutscene));

		MonoSingleton<ProgressionManager>.Instance.SetCutsceneWatched(m_Cutscene);
	}

	private bool IsFirstTimeWatching(ECutscene aCutscene) {
		return MonoSingleton<ProgressionManager>.Instance.IsFirstTimeWatching(aCutscene);
	}

	/// <summary>
	/// Empty hook called when playback ends; subclasses clean up the loader there.
	/// </summary>
	public virtual void OnCutsceneFinished(CutsceneLoader aCutsceneLoader) {
		
	}

}
