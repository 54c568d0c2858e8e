/*
 * Loads a configured scene additively and asynchronously on start, then polls each frame until the
 * load finishes. It then launches the cutscene once and destroys this component so the polling
 * stops.
 */
using UnityEngine;
using BelmeZa;

public class BromanceLevelLoader : MonoBehaviour
{
	public EScene m_AsyncSceneToLoad;
	public CinematicCutsceneLauncher m_BromanceCinematicLauncher;

	private AsyncOperation m_AsyncSceneLoading = null;
	private bool m_CutsceneStarted;

	void Start () 
	{
		LoadSceneAsync();
	}

	private void LoadSceneAsync()
	{
		RData thisSceneRdata = ESceneMap.GetValue(m_AsyncSceneToLoad);
		// Removes the "path/" prefix and passes the bare scene name to SceneManager, e.g.
		// "Maps/Level" becomes "Level".
		string thisSceneName = thisSceneRdata.ResourcesName.Replace(thisSceneRdata.path + "/", string.Empty);
		m_AsyncSceneLoading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(thisSceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	void Update () 
	{
	    if (m_AsyncSceneLoading != null && m_AsyncSceneLoading.isDone && !m_CutsceneStarted)
	    {
	    	m_BromanceCinematicLauncher.ExternalStart();
	    	m_CutsceneStarted = true;
	        Destroy(this);
	    }
	}
}
