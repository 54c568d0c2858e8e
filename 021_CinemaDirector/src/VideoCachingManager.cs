/*
 * Keeps a local copy of a configured set of videos under the app's persistent data folder and
 * downloads any that are missing or half-written from an asset server. Init builds the local root
 * and starts a coroutine that waits for a camera, then picks a server folder from the device
 * aspect ratio. ValidateVideoCache waits for that, builds the server root, collects missing
 * entries into a shared list, shows the preloader and downloads each entry in turn while moving
 * the bar. Per-video paths live in fields shared by the download coroutines, so videos are fetched
 * one at a time.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using BelmeZa;

public class VideoCachingManager : MonoSingleton<VideoCachingManager>
{
	/// <summary>
	/// Each entry's m_CachingPath is a file name without extension, relative to both the local and
	/// server roots.
	/// </summary>
	public VideoCachingData[] m_CachingDataList;
	public string m_ServerCachingPath;
	/// <summary>
	/// Init prefixes this with Application.persistentDataPath, so running Init twice would prefix
	/// it twice.
	/// </summary>
	public string m_LocalCachingPath;
	public LocalizationID m_PreloadingVideoText;

	/// <summary>
	/// Set per video by DoVideoDownloadHTTPRequest and CreateTmpFile, then read by
	/// DownloadUnityWebrequest and DownloadVideoIntoCache.
	/// </summary>
	private string m_LocalVideoPath;
    private string m_LocalVideoTmpFilePath;
    private string m_ServerVideoPath;
    private float m_VideoDownloadProgression;
    /// <summary>
    /// One video's share of the bar, 1 divided by the missing count; with 4 missing it is 0.25.
    /// </summary>
    private float m_PercentByVideo;
    private float m_CurrentDownloadedVideoProgression;
    private string m_ServerResolutionVideoFolder;
	private PreloaderScreen m_PreloaderScreen;
	private bool m_IsPathSetFromDeviceResolution;
	public string m_VideoExtension = "mp4";
	public string m_TmpFileExtension = "tmp";

	/// <summary>
	/// Filled by HasMissingVideoInCache and consumed by DownloadVideoIntoCache; cleared on each
	/// check.
	/// </summary>
	private List<string> m_MissingVideoInCacheList = new List<string>();

	private EVideoCachingResult m_CurrentCachingResult = EVideoCachingResult.PROCESSING;
	private bool m_IsErrorPopupClosed = false;

	/// <summary>
	/// Kept so each ValidateVideoCache builds the URL from the relative folder, not from an already
	/// prefixed one.
	/// </summary>
	private string m_InitialServerCachingPath;

	private const float STREAMING_TIMEOUT = 20;
	/// <summary>
	/// Root, name, extension: root "cache", name "Intro" and extension "mp4" give
	/// "cache/Intro.mp4".
	/// </summary>
	private const string VIDEO_PATH_FORMAT = "{0}/{1}.{2}";
	private const string VIDEO_4_3_FOLDER_NAME = "4_3";
	private const string VIDEO_16_9_FOLDER_NAME = "16_9";
	private const string VIDEO_SD_FOLDER_NAME = "SD";       
	private const string VIDEO_HD_FOLDER_NAME = "HD";
	private const string NEX_17_ENDING_VIDEO = "NEX17_EndGameVideo";

	private float m_ProgressInitialDownload = 0.3f;
	private float m_ProgressVideoDownload = 0.65f;

	public event System.Action OnVideoCachingCompleted;

    protected override void Init()
    {
        m_LocalCachingPath = Application.persistentDataPath + "/" + m_LocalCachingPath;
        m_InitialServerCachingPath = m_ServerCachingPath;
        StartCoroutine(WaitForDeviceResolution());
    }

	public string LocalVideoPath
	{
		get { return m_LocalCachingPath; }
	}

	private IEnumerator WaitForDeviceResolution()
	{
		// Polls once per frame until Camera.current or Camera.main exists, before reading the
		// aspect ratio.
		while(Camera.current == null && Camera.main == null)
		{
			yield return new WaitForEndOfFrame();
		}

		m_ServerResolutionVideoFolder = GetServerFolderNameBaseOnDeviceResolution(DeviceUtil.GetDeviceAspectRatio());

		// ValidateVideoCache waits on this flag, so early calls block until a camera appears.
		m_IsPathSetFromDeviceResolution = true;
	} 

	private string GetServerFolderNameBaseOnDeviceResolution(EDeviceAspectRatio aDeviceAspectRation)
	{
		string serverFolderName;
	
		switch(aDeviceAspectRation)
		{
            case EDeviceAspectRatio.Ratio_16_10:
			// 16:10 shares the 16:9 folder; 3:2, 4:3 and any other ratio use the 4:3 folder.
			case EDeviceAspectRatio.Ratio_16_9: serverFolderName = VIDEO_16_9_FOLDER_NAME;break;
            case EDeviceAspectRatio.Ratio_3_2:
            case EDeviceAspectRatio.Ratio_4_3:
            default: serverFolderName = VIDEO_4_3_FOLDER_NAME;break;
		}

		return serverFolderName;
	}

	public IEnumerator ValidateVideoCache(bool aChangeLanguage = false)
	{
		while (!m_IsPathSetFromDeviceResolution) 
		{
			yield return new WaitForEndOfFrame();
		}

		m_ServerCachingPath = Where2GoManager.Instance.AssetServerURL + "/" + m_InitialServerCachingPath;

		var hasMissingVideoInCache = HasMissingVideoInCache();

		if (hasMissingVideoInCache)
		{
            // Reuses an open preloader screen; otherwise shows one and waits for the coroutine to
            // yield it.
            m_PreloaderScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen) as PreloaderScreen;
            if (m_PreloaderScreen == null)
            {
                var coroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
                yield return coroutine;
                m_PreloaderScreen = coroutine.Value as PreloaderScreen;
            }
		
			// The base is set to 0.3 before any video is fetched, so the videos fill the bar from
			// 0.3 up to 0.95, or to 1.0 on a language change.
			m_ProgressInitialDownload = 0.3f;
			if(aChangeLanguage)
			{
				m_ProgressVideoDownload = 0.7f;
			}
			else
			{
				m_ProgressVideoDownload = 0.65f;
			}
			
			m_PreloaderScreen.SetLoadingTextAndBG(m_PreloadingVideoText.Text,aChangeLanguage);

			UpdateProgressionDisplay(0);

			yield return StartCoroutine(DownloadVideoIntoCache());
			if(aChangeLanguage)
			{
				ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
			}		
		}

		// Raised even when nothing was missing and no download ran.
		if(OnVideoCachingCompleted != null)
		{
			OnVideoCachingCompleted();
		}

		// Cleared so UpdateProgressionDisplay does nothing until the next validation sets it
		// again.
		m_PreloaderScreen = null;
	}

	private bool HasMissingVideoInCache()
	{
        bool hasMisingVideo = false;
        string localVideoPath, localVideoTmpFilePath;
        m_MissingVideoInCacheList.Clear();

        foreach (VideoCachingData cachingData in m_CachingDataList)
		{
		    if (ShouldSkipNex17EndingVideo(cachingData)) continue;
			string cachingPath = cachingData.m_CachingPath;

			localVideoPath = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, cachingPath, m_VideoExtension);
			localVideoTmpFilePath = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, cachingPath, m_TmpFileExtension);

			// Missing means the video is absent or its .tmp marker still exists from an unfinished
			// download; both are deleted so the download starts clean.
			if (!File.Exists(localVideoPath) || File.Exists(localVideoTmpFilePath))
			{
                DeleteFile(localVideoTmpFilePath);
                DeleteFile(localVideoPath);

				m_MissingVideoInCacheList.Add(cachingPath);
                hasMisingVideo = true;
			}
		}

		return hasMisingVideo;
	}

    private static bool ShouldSkipNex17EndingVideo(VideoCachingData videoCacheData)
    {
        if (EDebugProperty.FORCE_DOWNLOAD_ENGAME_VIDEO.BoolValue)
            return false;

        if (videoCacheData == null)
            return true;

        // The ending video is only cached when the host config's m_IsFinaNodeActive is set, unless
        // the debug flag forces it.
        return videoCacheData.m_CachingPath == NEX_17_ENDING_VIDEO &&
               !Where2GoManager.HostConfig.m_IsFinaNodeActive;
    }

    private IEnumerator DownloadVideoIntoCache()
	{
		int completed = 0;
		int total = m_MissingVideoInCacheList.Count;
        // total is at least 1 here, since this runs only when the missing list is non-empty.
        m_PercentByVideo = 1.0f / total;

        m_VideoDownloadProgression = 0;

		ValidateIfCachingFolderExists();

		for (int i = 0; i < m_MissingVideoInCacheList.Count; i++)
		{
			yield return StartCoroutine(DoVideoDownloadHTTPRequest(m_MissingVideoInCacheList[i]));

            // Removed after every attempt; a failed attempt has already deleted the video, so the
            // next check still finds it missing.
            DeleteFile(m_LocalVideoTmpFilePath);
			++completed;
            // With 2 of 4 done this gives 0.5.
            m_VideoDownloadProgression = completed / (float)total;
            UpdateProgressionDisplay(m_VideoDownloadProgression);

			yield return ApplicationManager.UnloadUnusedAssets();
		}
	}

	private void ValidateIfCachingFolderExists()
	{
        if (!Directory.Exists(m_LocalCachingPath))
		{
			Directory.CreateDirectory(m_LocalCachingPath);
		}
	}

	// Here in HTTP request we made get request to server, we downlaod as stream and save it to file at the end, also we create a temporary file to check up
	// diconnects. If while downloading all file it's there, means that is not completed correctly
	private IEnumerator DoVideoDownloadHTTPRequest(string aVideoPath)
	{
		m_LocalVideoPath = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, aVideoPath, m_VideoExtension);
		m_ServerVideoPath = string.Format(VIDEO_PATH_FORMAT, m_ServerCachingPath, aVideoPath, m_VideoExtension);

		UnityWebRequest www = UnityWebRequest.Get(m_ServerVideoPath + WebRequestManager.Instance.CacheInvalidationParam);

		m_CurrentCachingResult = EVideoCachingResult.PROCESSING;

		// The marker is written before the request, so an interrupted download leaves it behind.
		CreateTmpFile(aVideoPath);

		yield return StartCoroutine(DownloadUnityWebrequest(www));
	}
	private IEnumerator DownloadUnityWebrequest(UnityWebRequest www)
	{
		// The whole body is buffered in memory and written to disk in one call.
		www.downloadHandler = new DownloadHandlerBuffer();
		yield return www.Send();

		float dt = 0.0f;
		float initialTime = Time.realtimeSinceStartup;

		while (!www.isDone && www.downloadProgress < 1.0f) 
		{
			dt = Time.realtimeSinceStartup - initialTime; 
			if (dt >= STREAMING_TIMEOUT) 
			{ 
				www.Abort (); 
				break; 
			} 
		}

		// With null data nothing is written, so the video stays absent and counts as missing on
		// the next check.
		if (www.isDone && www.error == null)
		{
			if(www.downloadHandler.data != null)
			{
				File.WriteAllBytes(m_LocalVideoPath, www.downloadHandler.data);
			}
		}
		else 
		{
            // Waits for the error popup to finish before removing both files.
            yield return StartCoroutine(MonoSingleton<LegoIdManager>.Instance.ShowConnectionErrorPopupCoroutine(EErrorCode.VIDEO_DOWNLOAD_ERROR));

            DeleteFile(m_LocalVideoTmpFilePath);
            DeleteFile(m_LocalVideoPath);
		}
	}

	private void CreateTmpFile(string aVideoPath)
	{
		m_LocalVideoTmpFilePath = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, aVideoPath, m_TmpFileExtension);

		try
		{
            DeleteFile(m_LocalVideoTmpFilePath);

			// An empty file; only its existence matters. Errors are swallowed so the download
			// still proceeds.
			File.WriteAllText(m_LocalVideoTmpFilePath, string.Empty);
		}
		catch(System.Exception )
		{
		}
	}

	private bool SaveVideoStreamedDataToFile(List<byte[]> aVideoDataFragments)
	{
		bool writingSuccessful = true;
		try
		{
			if (aVideoDataFragments != null)
			{
				// Append mode adds to any bytes already in the file.
				using (var saveStream = new FileStream(m_LocalVideoPath, FileMode.Append))
				{
					foreach (byte[] VideoBytes in aVideoDataFragments)
					{
						saveStream.Write(VideoBytes, 0, VideoBytes.Length);
					}

					saveStream.Close();
                    saveStream.Dispose();
				}
			}
		}
		catch(System.Exception )
		{
			writingSuccessful = false;
		}

		return writingSuccessful;
	}

    private void UpdateProgressionDisplay(float aProgressionPercent)
    {
		if(m_PreloaderScreen != null)
		{
			// The displayed value is the base plus a scaled share; with base 0.3 and scale 0.65,
			// half the videos done shows 0.625.
			m_PreloaderScreen.UpdateProgressionData(m_ProgressInitialDownload + (aProgressionPercent * m_ProgressVideoDownload));
		}
	}

	private IEnumerator ShowDeviceSpaceMissingErrorMessage()
	{
		string popupTitle = LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Title");
		// Passes the value 8 into the translated description's format placeholder.
		string popupDesc = string.Format(LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Desc"), 8);
        PopupManagerGame.Instance.ShowInfoPopup(popupTitle, popupDesc, OnErrorPopupClosed);

		m_IsErrorPopupClosed = false;

		// Yields each frame until OnErrorPopupClosed, the popup's close callback, sets the flag.
		while(!m_IsErrorPopupClosed)
		{
			yield return null;
		}
	}

	private void OnErrorPopupClosed()
	{
		m_IsErrorPopupClosed = true;
	}

    /// <summary>
    /// Returns false only when deletion throws; a file that does not exist counts as success.
    /// </summary>
    private bool DeleteFile(string aFilePath)
    {
        bool deletingSuccessful = true;
        try
        {
            if (File.Exists(aFilePath))
            {
                File.Delete(aFilePath);
            }
        }
        catch(System.Exception )
        {
            deletingSuccessful = false;
        }

        return deletingSuccessful;
    }

	private enum EVideoCachingResult
	{
		PROCESSING,
		COMPLETED,
		DOWNLOAD_ERROR,
		CONNECTION_TIMEOUT_ERROR,
		FILE_SAVE_ERROR
	}
}
