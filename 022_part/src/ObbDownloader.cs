using System;
using System.Collections;
using UnityEngine;

public class ObbDownloader : MonoBehaviour {
	// error event handler
	public event Action<string> LoadingError;
	// loading done event handler
	public event Action LoadingDone;
	string m_ExpPath;				// path for obb file

	// error handler
	protected virtual void OnLoadingError (string aError)
	{
		// Copying the delegate isn't done, so the null check and call assume handlers aren't
		// removed in between.
		if (LoadingError != null)
			LoadingError(aError);
	}
	
	// done handler
	protected virtual void OnLoadingDone ()
	{
		if (LoadingDone != null)
			LoadingDone();
	}

	// check if storage incidated by obb is available
	public bool IsStorageAvailable()
	{
		// Must run before IsObbAlreadyDownloaded or DownloadObb, which both read the cached path.
		m_ExpPath = GooglePlayDownloader.GetExpansionFilePath();
		return m_ExpPath != null;
	}
	
	// check if main obb is downloaded already
	// (We don't need to check for the patch obb because
	// the main obb will always contain resources
	// from both itself and the patch obb.)
	public bool IsObbAlreadyDownloaded()
	{	
		string mainPath = GooglePlayDownloader.GetMainObbPath(m_ExpPath);
		return mainPath != null;
	}

	bool m_DownloadStarted = false;

	// download obb file
	public IEnumerator DownloadObb()
	{	
		// Ask GooglePlayDownloader to download anything that the
		// project requires (it will determine that for itself)
		GooglePlayDownloader.FetchObb();
		string mainPath;
		// we don't know the filename of the actual main file, because it's got the
		// project's version in its name, so we poll GetMainObbPath() until it
		// isn't null (meaning we've downloaded it and presumably verified it's OK)
		do
		{
			// Polls every half second with no timeout, so a fetch that never completes leaves this
			// coroutine waiting forever.
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainObbPath(m_ExpPath);
		} while (mainPath == null);
		// lets not attempt to re-enter the next bit of things.
		if (!m_DownloadStarted)
		{
			m_DownloadStarted = true;
			string uri = "file://" + mainPath;
						
			// Version 0 is passed to the cache lookup, so the local obb path goes through Unity's
			// cache under that version.
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
				
			// Wait for download to complete
			yield return www;

			// Exactly one of the two events is raised per load, never both.
			if (www.error != null) {
				OnLoadingError(www.error);
			} else {
				OnLoadingDone();
			}			
		}
	}
}
