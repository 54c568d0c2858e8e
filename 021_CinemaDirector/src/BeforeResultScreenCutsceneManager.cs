/*
 * When its cutscene ends, unhooks the finish callback, unloads and destroys the cutscene object,
 * then shows the combat win screen.
 */
using BelmeZa;
using UnityEngine;

public class BeforeResultScreenCutsceneManager : GenericCutsceneManager {
	public override void OnCutsceneFinished(CutsceneLoader aCutsceneLoader) {
		if (aCutsceneLoader != null) {
			aCutsceneLoader.m_OnCutsceneFinished -= OnCutsceneFinished;
			
			// Destroy our cutscene now that it is done.
			MonoSingleton<CutsceneManager>.Instance.UnloadAndRemoveCutsceneFromDictionary(aCutsceneLoader);
			GameObject.Destroy(aCutsceneLoader.gameObject);
		}
       
        // Runs even when no loader was passed in.
        MonoSingleton<CombatManager>.Instance.ShowWinScreen();
    }
}
