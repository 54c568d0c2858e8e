/*
 * When its cutscene ends, unhooks and destroys the cutscene, then loads the mission data asset and
 * hands it to combat preparation.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class BeforeMissionFlowCutsceneManager : GenericCutsceneManager {
	public RData m_MissionRData;

	public override void OnCutsceneFinished (CutsceneLoader aCutsceneLoader) {
		base.OnCutsceneFinished(aCutsceneLoader);

		if (aCutsceneLoader != null) {
			aCutsceneLoader.m_OnCutsceneFinished -= OnCutsceneFinished;
			
			// Destroy our cutscene now that it is done.
			MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(aCutsceneLoader);
			GameObject.Destroy(aCutsceneLoader.gameObject);
		}

		StartCoroutine(LoadMissionData());
	}

	IEnumerator LoadMissionData() {
		// Waits for the load to finish so that target is ready before it is cast to MissionData
		// for PrepareCombat.
		yield return m_MissionRData.Load();
		MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(m_MissionRData.target as MissionData, false);
	}
}
