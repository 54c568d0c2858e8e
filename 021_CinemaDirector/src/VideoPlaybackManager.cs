/*
 * Plays full-screen videos through a MediaPlayerCtrl taken from a prefab that Init loads
 * asynchronously. Callers start playback with PlayVideo, passing a bare name resolved under the
 * streaming-assets Video folder or a "://" URL. PlayVideoFromDeviceCache plays a file from the
 * caching manager's folder, and PlayVideoWithExternalVO plays a video with a separately loaded
 * voice-over sound. While a video plays, game audio is paused, a blocker screen is shown and the
 * screen is kept awake. Completion, stop and error all share one teardown before raising their
 * public events, and Update polls the playback percent to fire the seek-position listeners.
 */
using System.Collections;
using BelmeZa;
using I2.Loc;
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// VideoPlaybackManager.
///  
/// Handles playback of videos in and off device cache.
/// 
/// A caching manager is preloading all the videos, so we dont need to be sure if the file is in cache or not here. 
/// 
/// </summary>
public class VideoPlaybackManager: MonoSingleton<VideoPlaybackManager>
{
#region VARIABLES

	//The prefab of the movie player gameobject 
	public RData MoviePlayerData;

	//This is for the Td hack movie player, we have to use a Coroutine :(
	public float DebugNexMovieDuration = 2.0f;
	/// <summary>
	/// Seconds of unpaused frames counted by CompleteVideoHackNotOnDevice against
	/// DebugNexMovieDuration; SetSeekPercentPosition also writes into it.
	/// </summary>
	private float mDebugNexCurrentVideoTime;

	private const string VIDEO_FOLDER_PATH = "Video";
	private const string VIDEO_EXTENSION = "mp4";
	/// <summary>
	/// Streaming-assets form: PlayVideo("Intro") becomes "Video/Intro.mp4".
	/// </summary>
	private const string STREAMING_ASSETS_VIDEO_PATH_FORMAT = "{0}/{1}.{2}"; // <FolderName>/<File>
	/// <summary>
	/// Persistent form: the caching manager's LocalVideoPath, "/", the name and ".mp4".
	/// </summary>
	private const string APP_PERSISTENT_DATA_VIDEO_PATH_FORMAT = "{0}/{1}.{2}"; // <FolderName>/<File>
	private const string PLAYBACK_VIDEO_PATH_FORMAT = "file:///{0}";
	/// <summary>
	/// PlayHandheldVideo matches this as a substring of the path to decide whether subtitles are
	/// shown.
	/// </summary>
	private const string INTRO_VIDEO_2018 = "NexoKnights_2018";

	/// <summary>
	/// Set when PlayVideo accepts a request and cleared by completion, stop or error; it refuses a
	/// second PlayVideo and gates Update, MonitorVideoPlayBack and the stop, pause and resume
	/// controls.
	/// </summary>
	private bool mIsPlaying;
	private bool mIsPaused;
	/// <summary>
	/// Start offset in percent, applied in OnVideoReady once the duration is known; 0 means play
	/// from the beginning.
	/// </summary>
	private int mPercentStartPosition;
	
	/// <summary>
	/// Last requested path, reported in the completion and error events and in the debug lines.
	/// </summary>
	private string mCurrentVideoPath = string.Empty;

	//The Movie  PRefab is intanaited	
	private bool mIsVideoLoaded;
	/// <summary>
	/// This field and the component fields below are filled by LoadMoviePlayer and stay null until
	/// that coroutine finishes.
	/// </summary>
	private GameObject mVideoPlayerGo;
	private MediaPlayerCtrl mVideoController;
	private VideoPlaybackControllerScreen m_VideoControllerUI;
	private FullscreenVideoWithAspectRatio m_FullscreenVideoWithAspectRatio;
	private VideoSubtitles m_VideoSubtitles;

	//Used for Seek position listenner
	public event Action<int> OnPlaybackReachSeekPosition;

	private bool mHasReachPlaybackListeningSeekPosition;
	/// <summary>
	/// -1 means no one-shot listener is armed; any other value is the percent to reach.
	/// </summary>
	private int mPlaybackListeningSeekPositionPercent = -1;
	private Action<int> mDesiredPlaybackSeekPositionReachCallback;
	/// <summary>
	/// Loop target in percent, -1 when unarmed; unlike the one-shot listener it is not cleared
	/// after firing.
	/// </summary>
	private int m_PlaybackListeningSeekLoopPositionPercent = -1; 

	//Action triggered when the callback is reached
	public event Action<int> OnPlaybackReachSeekLoopPosition;
	private bool m_HasReachPlaybackListeningSeekLoopPosition;
	private Action<int> m_DesiredPlaybackSeekLoopPositionReachCallback;

	/// <summary>
	/// Records that PauseGame ran, so UnpauseGame restores sleep, audio and the blocker only once.
	/// </summary>
	private bool m_HasPausedGame;

	//Access to controller data;
	public MediaPlayerCtrl.MEDIAPLAYER_STATE VideoControllerState { get { return mVideoController != null ? mVideoController.GetCurrentState() : MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY; } }
	public bool IsPlaying { get { return mIsPlaying; } }
	public bool IsPaused { get { return mIsPaused; } }

	// External link URL
	private string m_ExternalLinkURL = string.Empty;

	// Video from cache
	private bool m_VideoFromCache;

	// Video external 
	private RData m_VideoExternalSoundbank;
	private AudioObject m_VideoExternalVO;
	private string m_VideoExternalBundleKey = string.Empty;

	/// <summary>
	/// Reading this property clears the loop-reached flag so Update checks the loop percent again;
	/// it always returns false.
	/// </summary>
	public bool ResetLoopCondition
	{
		get
		{
			m_HasReachPlaybackListeningSeekLoopPosition = false;
			return m_HasReachPlaybackListeningSeekLoopPosition;
		}
	}

	#endregion

	/// <summary>
	/// Example: "Intro" with VO language code "fr" gives "Intro_FR".
	/// </summary>
	public static string GetLocalizedVideoName(string aBaseVideoName)
	{
		return string.Format(LOCALIZED_VIDEO_FORMAT, aBaseVideoName, LocalizationManager.CurrentLanguageCodeVO.ToUpper());
	}
	
	public void SeekPosition(int aSeek)
	{
		// The value goes to SeekTo unchanged, and the same number is written into the hack timer.
		mVideoController.SeekTo(aSeek);
		SetSeekPercentPosition(aSeek);
	}

	#region INIT / DESTROY

	protected override void Init()
	{		
		// The player is loaded only when no controller exists yet.
		if(mVideoController == null)
		{
			StartCoroutine(LoadMoviePlayer());
		}
	}
	
	//Make sure sound is resumed when application gets resumed.
	private void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			// Reapplies the SFX option volume when the application returns from pause.
			mVideoController.SetVolume(OptionsManager.Instance.Options.SFXVolume);
		}
	}
	
	private void OnApplicationFocus(bool state)
	{

	}

	#endregion

	#region PREFAB

	//Load the movie Prefab and set its configuration.
	private IEnumerator LoadMoviePlayer()
	{
		// The prefab data is loaded asynchronously, so the controller and UI fields stay null
		// until this coroutine finishes; PlayVideo before then is refused.
		yield return MoviePlayerData.Load();

		// The fields below are only set after the prefab data has finished loading.
		mVideoPlayerGo = Instantiate(MoviePlayerData.target) as GameObject;

		mVideoPlayerGo.transform.SetParent(transform);
		
		// The prefab data is released once the instance exists; the instance itself is kept.
		MoviePlayerData.Dispose();

		m_FullscreenVideoWithAspectRatio = mVideoPlayerGo.GetComponent<FullscreenVideoWithAspectRatio>();

		// Adds the aspect-ratio scaler when the prefab does not carry one.
		if(m_FullscreenVideoWithAspectRatio == null)
		{
			m_FullscreenVideoWithAspectRatio = mVideoPlayerGo.AddComponent<FullscreenVideoWithAspectRatio>();
		}

		mVideoController = mVideoPlayerGo.GetComponentInChildren<MediaPlayerCtrl>();
		// Looping is off so OnEnd fires at the end of each video; these handlers are unhooked
		// again in RecreateVideoPlayer.
		mVideoController.m_bLoop = false;
		mVideoController.m_bAutoPlay = true;
		mVideoController.OnEnd += OnPlaybackCompleted;
		mVideoController.OnReady += OnVideoReady;
		mVideoController.OnVideoError += OnPlaybackError;
		
		m_VideoControllerUI = mVideoPlayerGo.GetComponentInChildren<VideoPlaybackControllerScreen>();
		m_VideoSubtitles = mVideoPlayerGo.GetComponentInChildren<VideoSubtitles>();

		// The player starts hidden; PlayHandheldVideo activates it and HideVideoController hides
		// it again.
		mVideoPlayerGo.SetActive(false);
		m_VideoControllerUI.gameObject.SetActive(false);
		
		// Keeps the player across scene loads.
		DontDestroyOnLoad(mVideoPlayerGo);
	}

	/// <summary>
	/// Unhooks the controller events before destroying the old player so it no longer calls back
	/// into this manager, then loads a fresh one asynchronously; until that finishes PlayVideo is
	/// refused.
	/// </summary>
	private void RecreateVideoPlayer()
	{
		if(mVideoController != null)
		{
			mVideoController.OnEnd -= OnPlaybackCompleted;
			mVideoController.OnReady -= OnVideoReady;
			mVideoController.OnVideoError -= OnPlaybackError;
			mVideoController = null;
			m_VideoControllerUI = null;
			
			Destroy(mVideoPlayerGo);
			mVideoPlayerGo = null;
		}

		StartCoroutine(LoadMoviePlayer());
	}

	public float VideoCameraDepth
	{
		// Returns 10 when no player exists yet.
		get{ return mVideoPlayerGo != null ? mVideoPlayerGo.GetComponent<Camera>().depth : 10.0f; }
	}

	#endregion

	#region START VIDEO FROM PERSISTANT CACHE

	//Will check the persitant cache and play the Video if present
	public bool PlayVideoFromDeviceCache(string aVideoName, bool aShowVideoControllerBar = false, bool aIsLocalized = false)
	{
		m_VideoFromCache = false;
		
		m_VideoFromCache = true;
		
		if(aIsLocalized) 
		{
			aVideoName = GetLocalizedVideoName(aVideoName);
		}
		// Example: LocalVideoPath "cache" and name "Intro" give "cache/Intro.mp4".
		string lVideoPersistentTargetPath = string.Format(APP_PERSISTENT_DATA_VIDEO_PATH_FORMAT, MonoSingleton<VideoCachingManager>.Instance.LocalVideoPath, aVideoName, VIDEO_EXTENSION);

		string lPath = string.Format(PLAYBACK_VIDEO_PATH_FORMAT, lVideoPersistentTargetPath);
		mCurrentVideoPath = lPath;
		
		DebugDisplayManager.AddSection(EDebugDisplaySection.Video);
		
		// The existence check uses the plain path, while playback uses the URL form.
		if(File.Exists(lVideoPersistentTargetPath))
		{
			DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Found video for playback in cache: " + lVideoPersistentTargetPath);

			return PlayVideo(lPath, aShowVideoControllerBar);
		}
		
		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Unable to locate video for playback in cache: " + lVideoPersistentTargetPath);

		// A missing file goes through the normal error path with zero codes, so error listeners
		// fire and the game is unpaused.
		OnPlaybackError(0, 0);
		
		return false;
	}
	#endregion

	#region START VIDEO WITH EXTERNAL VO
	public IEnumerator PlayVideoWithExternalVO(string aVideoPath, string aBundleKey, RData aVideoSoundbankVO, string aVideoSoundVO)
	{
		// The loading popup covers the bundle and soundbank loads and closes after playback has
		// been requested.
		MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();

		// The bundle is opened only when bundles are active; the stored key lets
		// CleanExternalVideoVO close it.
		if(MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
		{
			m_VideoExternalBundleKey = aBundleKey;
			yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle(aBundleKey));
		}
		m_VideoExternalSoundbank = aVideoSoundbankVO;
		yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(aVideoSoundbankVO, SoundCategory.VO.ToString()));

		PlayVideo(aVideoPath);

		// The VO category is set to full volume before the voice-over sound starts.
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), 1.0f);
		m_VideoExternalVO = MonoSingleton<GameAudioManager>.Instance.Play2DSound(aVideoSoundVO, 1.0f, 0.0f);
		
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
	}
	
	/// <summary>
	/// Releases the voice-over sound, soundbank and bundle, each only when held, and resets the
	/// fields so a second call releases nothing.
	/// </summary>
	private void CleanExternalVideoVO()
	{
		if(m_VideoExternalVO)
		{
			m_VideoExternalVO.Stop();
			m_VideoExternalVO = null;
		}
		
		if(m_VideoExternalSoundbank != null)
		{
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_VideoExternalSoundbank);
			m_VideoExternalSoundbank = null;
		}

		if(MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive && m_VideoExternalBundleKey != string.Empty)
		{
			MonoSingleton<AssetBundleManager>.Instance.CloseBundle(m_VideoExternalBundleKey);
			m_VideoExternalBundleKey = string.Empty;
		}
	}
	#endregion

	#region START VIDEO
	
	//Start the playback of the MOvie Player, depending on the full path  (http:// or /Path/of/the/directory)  we play the video either from the device or the cache or check the application bundle
	public bool PlayVideo(string aVideoPath, bool aShowVideoControllerBar = false, int aPercentStartPosition = 0, bool aForceVideoControllerVisibility = false, string aExternalLink = "", Texture aImage = null)
	{
		// A request is refused while a video is playing or before the controller exists; pause
		// state, start position and link are still overwritten either way.
		bool lAllowPlay = !mIsPlaying && mVideoController != null;

		mIsPaused = false;
		mPercentStartPosition = aPercentStartPosition;
		m_ExternalLinkURL = aExternalLink;
		
		DebugDisplayManager.AddSection(EDebugDisplaySection.Video);
		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Playing video: " + aVideoPath);

		if(lAllowPlay)
		{
			mIsPlaying = true;
			
			// A "://" path is used as given and scaled to the device aspect ratio; anything else
			// is treated as a streaming-assets name and scaled to the fixed ratio 1.3333.
			if(aVideoPath.Contains("://")) // if this is a absolute path, we dont have to make sure it really contains a ://
			{
				mCurrentVideoPath = aVideoPath;

				DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Absolute path video detected:" + aVideoPath);

				m_FullscreenVideoWithAspectRatio.SetVideoScaleUsingAspectRatio(DeviceUtil.GetDeviceAspectRatioValue());
			}
			else
			{
				mCurrentVideoPath = string.Format(STREAMING_ASSETS_VIDEO_PATH_FORMAT, VIDEO_FOLDER_PATH, aVideoPath, VIDEO_EXTENSION); //file IS in the SA
				
				DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Streaming assets video detected:" + mCurrentVideoPath);

				m_FullscreenVideoWithAspectRatio.SetVideoScaleUsingAspectRatio(1.3333f);
			}

			// The game is paused before the load starts, so the blocker is up while the video
			// prepares.
			PauseGame();

			//Display the video controller config
			m_VideoControllerUI.gameObject.SetActive(aShowVideoControllerBar);
			// The video image is shown only when an external link was given.
			m_VideoControllerUI.SetVideoImage(!string.IsNullOrEmpty(m_ExternalLinkURL), aImage);

			PlayHandheldVideo(mCurrentVideoPath);

			if(aForceVideoControllerVisibility)
			{
				m_VideoControllerUI.ForceDisplayVisibility(true);
			}
		}
		
		return lAllowPlay;
	}

	#endregion

	#region COMPLETION HANDLING

	/// <summary>
	/// Does nothing unless a video is playing; otherwise it stops the controller and runs the
	/// shared stop teardown.
	/// </summary>
	public void StopVideo()
	{
		if(mIsPlaying)
		{
			//Play Sound
			MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.ButtonClick.ToString());

			// Stop Video
			if(mVideoController != null)
			{
				mVideoController.Stop();
			}
			
			mIsPaused = false;
			
			OnPlaybackStop();
		}
	}

	/// <summary>
	/// Works only when playing and not already paused; OnPlaybackPaused sets mIsPaused, which
	/// OnVideoReady also honours if the video is still loading.
	/// </summary>
	public void PauseVideo()
	{
		if(mIsPlaying && !mIsPaused)
		{
			//Play Sound
			MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.ButtonClick.ToString());

			//Pause Video
			if(mVideoController != null)
			{
				mVideoController.Pause();
			}
			
			OnPlaybackPaused();
		}
	}

	// Resume the playback of video
	public void ResumeVideo()
	{
		// The SFX option volume is reapplied on every resume.
		if(mIsPlaying && mIsPaused)
		{
			//Play Sound
			MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.ButtonClick.ToString());

			//Resume Video
			if(mVideoController != null)
			{
				mVideoController.Play();
				mVideoController.SetVolume(OptionsManager.Instance.Options.SFXVolume);
			}
			
			OnPlaybackResumed();
		}
	}

	#endregion

	#region SEEK POSITION LISTENNER FUNCTIONS

	// Call back action trigger when the position in the video is reached
	public void AddPlaybackSeekPositionListener(int aPercentToReach, Action<int> aCallback)
	{
		// Only one callback registered through this method is kept; a new call replaces the
		// previous one. Example: 50 fires once when the playback percent first reaches 50 or more,
		// after which the callback is removed.
		if(mPlaybackListeningSeekPositionPercent != -1 && mDesiredPlaybackSeekPositionReachCallback != null)
		{
			OnPlaybackReachSeekPosition -= mDesiredPlaybackSeekPositionReachCallback;
		}

		mPlaybackListeningSeekPositionPercent = aPercentToReach;
		mHasReachPlaybackListeningSeekPosition = false;

		mDesiredPlaybackSeekPositionReachCallback = aCallback;
		if(mDesiredPlaybackSeekPositionReachCallback != null)
		{
			OnPlaybackReachSeekPosition += mDesiredPlaybackSeekPositionReachCallback;
		}
	}
	/// <summary>
	/// Replaces the previous loop callback; after firing, the callback stays subscribed and the
	/// check stays off until ResetLoopCondition is read or this method is called again.
	/// </summary>
	public void AddPlaybackSeekLoopPositionListener(int aPercentToReach, Action<int> aCallback)
	{
		if(m_PlaybackListeningSeekLoopPositionPercent != -1 && m_DesiredPlaybackSeekLoopPositionReachCallback != null)
		{
			OnPlaybackReachSeekLoopPosition -= m_DesiredPlaybackSeekLoopPositionReachCallback;
		}
		m_PlaybackListeningSeekLoopPositionPercent = aPercentToReach;
		m_HasReachPlaybackListeningSeekLoopPosition = false;

		m_DesiredPlaybackSeekLoopPositionReachCallback = aCallback;
		if(m_DesiredPlaybackSeekLoopPositionReachCallback != null)
		{
			OnPlaybackReachSeekLoopPosition += m_DesiredPlaybackSeekLoopPositionReachCallback;
		}
	}
	#endregion

	#region PUBLIC EVENTS HANDLIN
	//Used when the player want to read a video IN the application bundle
	private void PlayHandheldVideo(string aVideoPath)
	{
		if(mVideoController == null) { return; }
			
		mVideoPlayerGo.SetActive(true);
		mVideoController.m_bAutoPlay = true;
		// Autoplay is forced on before each load; OnVideoReady switches it off when a start
		// position is set.
		mVideoController.Load(aVideoPath);
		mVideoController.SetVolume(OptionsManager.Instance.Options.SFXVolume);

		// Subtitles are shown only for the intro video and only when the language code is neither
		// en-US nor en-UK.
		if(aVideoPath.Contains(INTRO_VIDEO_2018) && LocalizationManager.CurrentLanguageCode != "en-US" && LocalizationManager.CurrentLanguageCode != "en-UK") 
		{
			m_VideoSubtitles.InitSubtitles();
			m_VideoSubtitles.ShowSubtitles();
		}
	}

	/// <summary>
	/// Counts frame time while not paused until DebugNexMovieDuration is reached, then completes
	/// the video if it is still playing; with the default of 2 this takes about two seconds of
	/// unpaused frames.
	/// </summary>
	private IEnumerator CompleteVideoHackNotOnDevice()
	{
		mDebugNexCurrentVideoTime = 0.0f;
		while (mDebugNexCurrentVideoTime < DebugNexMovieDuration && mIsPlaying)
		{
			yield return new WaitForEndOfFrame();
			if (!mIsPaused)
			{
				mDebugNexCurrentVideoTime += Time.deltaTime;
			}
		}

		if(mIsPlaying)
		{
			OnPlaybackCompleted();
		}
	}

	/// <summary>
	/// Logs the playback percent and controller state once a second while playing.
	/// </summary>
	private IEnumerator MonitorVideoPlayBack()
	{
		while(mIsPlaying)
		{

			int progression = GetSeekPercentPosition();
			DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video playback position: " + progression, 1.0f, EDebugDisplayColor.green);
			if(mVideoController != null)
			{
				DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video Controller State: " + mVideoController.GetCurrentState(), 1.0f);
			}
			yield return new WaitForSeconds(1.0f);

		}
	}

	#endregion

	#region UPDATE
	private void Update()
	{
		// Both listener checks run only while the controller exists and a video is playing.
		if((mVideoController != null) && mIsPlaying)
		{
			// Reaching the video playback seek position
			if(!mHasReachPlaybackListeningSeekPosition && mPlaybackListeningSeekPositionPercent != -1)
			{
				ValidateSeekPositionReached();
			}
			// Reaching the video playback seek LOOP position
			if(!m_HasReachPlaybackListeningSeekLoopPosition && m_PlaybackListeningSeekLoopPositionPercent != -1)
			{
				ValidateSeekLoopPositionReached();
			}
		}
	}
	#endregion

	#region SEEK POSITION 

	public int GetSeekPercentPosition()
	{
		if(mVideoController != null)
		{
			// Example: seek 30000 of duration 60000 gives 50; the cast truncates, so 59999 of
			// 60000 gives 99.
			return (int)(((mVideoController.GetSeekPosition() / (float)mVideoController.GetDuration()) * 100.0f)); //in percent
		}
		return 0;
	}

	public void SetSeekPercentPosition(int aSeek)
	{
		// Writes the given value directly into the hack timer's seconds.
		mDebugNexCurrentVideoTime = aSeek;
	}

	private void ValidateSeekPositionReached()
	{
		int lSeekPositionPercent = GetSeekPercentPosition();

		// The check uses >=, so a jump past the target still fires; the set flag then keeps it
		// from firing again until the listener is re-armed.
		if(lSeekPositionPercent >= mPlaybackListeningSeekPositionPercent)
		{
			mHasReachPlaybackListeningSeekPosition = true;

			if(OnPlaybackReachSeekPosition != null)
			{
				OnPlaybackReachSeekPosition(lSeekPositionPercent);
			}

			ClearSeekPositionListener();
		}
	}

	// Looks  if the video Seek Loop position has been reached
	private void ValidateSeekLoopPositionReached()
	{
		int lSeekPositionPercent = GetSeekPercentPosition();

		// The flag stays set after firing, so the loop callback runs once until ResetLoopCondition
		// is read.
		if(lSeekPositionPercent >= m_PlaybackListeningSeekLoopPositionPercent)
		{
			m_HasReachPlaybackListeningSeekLoopPosition = true;

			if(OnPlaybackReachSeekLoopPosition != null)
			{
				OnPlaybackReachSeekLoopPosition(lSeekPositionPercent);
			}
		}
	}
	#endregion

	#region HELPER _ LISTENNERS
	// Clear the PlaybackSeekPositionListener
	private void ClearSeekPositionListener()
	{
		// Removes only the callback added through AddPlaybackSeekPositionListener; handlers added
		// to the event directly stay subscribed.
		if(mDesiredPlaybackSeekPositionReachCallback != null)
		{
			OnPlaybackReachSeekPosition -= mDesiredPlaybackSeekPositionReachCallback;
			mDesiredPlaybackSeekPositionReachCallback = null;
		}
	}

	#endregion

	// Pause the game

	private void PauseGame()
	{
		// Keeps the screen awake, pauses game audio and shows the blocker; the flag lets
		// UnpauseGame undo this once.
		m_HasPausedGame = true;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		MonoSingleton<GameAudioManager>.Instance.PauseAudio();
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameBlocker);
	}

	private void UnpauseGame()
	{
		if(m_HasPausedGame)
		{
			m_HasPausedGame = false;

			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			MonoSingleton<GameAudioManager>.Instance.UnPauseAudio();
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameBlocker);
		}
	}
	
	#region PLAYBACK CALLBACK EVENTS

	private void OnPlaybackCompleted()
	{
		// With an external link the video does not finish here; the UI shows the link and
		// OpenExternalLink finishes it.
		if(string.IsNullOrEmpty(m_ExternalLinkURL))
		{
			CompleteVideo();
		}
		else
		{
			m_VideoControllerUI.ShowExternalLink();
		}
	}

	public void OpenExternalLink()
	{
		// CompleteVideo leaves m_ExternalLinkURL unchanged, so the URL is still available when it
		// is opened afterwards.
		CompleteVideo ();
		Application.OpenURL(m_ExternalLinkURL);
	}

	private void CompleteVideo()
	{
		// Clearing the flag first stops the Update checks and the monitoring loops before
		// teardown.
		mIsPlaying = false;
		
		CleanExternalVideoVO();
		UnpauseGame();
		HideVideoController();
		
		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video playback completed: " + mCurrentVideoPath);
		
		if(OnVideoPlaybackCompleted != null)
		{
			OnVideoPlaybackCompleted(mCurrentVideoPath);
		}
	}

	public event Action<string> OnVideoPlaybackCompleted;

	private void OnVideoReady()
	{
		// Sets the loaded flag, reapplies the volume, then applies any start position and pending
		// pause.
		mIsVideoLoaded = true;

		mVideoController.SetVolume(OptionsManager.Instance.Options.SFXVolume);

		// Check if video play should start at a specific position
		if(mPercentStartPosition != 0)
		{
			mVideoController.m_bAutoPlay = false;
			// Example: 25 percent of duration 80000 gives SeekTo(20000); multiplying before
			// dividing keeps the integer result exact.
			mVideoController.SeekTo(mPercentStartPosition * mVideoController.GetDuration() / 100);
		}

		//Check if we shouldnt pause the video when the video is loading completed
		if(mIsPaused)
		{
			// Reapplies a pause requested while the video was still loading.
			mVideoController.Pause();
		}
	}
	
	private void OnPlaybackStop()
	{
		mIsPlaying = false;
		
		CleanExternalVideoVO();
		UnpauseGame();
		HideVideoController();
		// Hides the blocker even when UnpauseGame skipped it because m_HasPausedGame was false.
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameBlocker);
		
		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video playback stopped: " + mCurrentVideoPath);

		if(OnVideoPlaybackStop != null)
		{
			// Stop listeners receive the controller's progression rather than the path.
			OnVideoPlaybackStop(mVideoController.GetCurrentVideoProgression());
		}
	}

	public event Action<int> OnVideoPlaybackStop;

	private void OnPlaybackPaused()
	{
		mIsPaused = true;

		if(OnVideoPlaybackPause != null)
		{
			OnVideoPlaybackPause();
		}
	}

	public event Action OnVideoPlaybackPause;

	private void OnPlaybackResumed()
	{
		mIsPaused = false;

		if(OnVideoPlaybackResume != null)
		{
			OnVideoPlaybackResume();
		}
	}

	public event Action OnVideoPlaybackResume;

	private void OnPlaybackError(MediaPlayerCtrl.MEDIAPLAYER_ERROR aCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR aCodeExtra)
	{

		// The error path uses the same teardown as completion; it can also run from
		// PlayVideoFromDeviceCache before any controller exists.
		mIsPlaying = false;

		CleanExternalVideoVO();
		UnpauseGame();
		HideVideoController();

		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video playback error code: " + aCode + " extra error code" + aCodeExtra);
		DebugDisplayManager.AddLine(EDebugDisplaySection.Video, "Video playback error: " + mCurrentVideoPath);


		if(OnVideoPlaybackError != null)
		{
			// The progression is read from the controller only once LoadMoviePlayer has created it.
			OnVideoPlaybackError(mCurrentVideoPath, mVideoController != null ? mVideoController.GetCurrentVideoProgression() : 0);
		}

	}

	
	public event Action<string, int> OnVideoPlaybackError;
	
	#endregion

	#region HELPERS
	/// <summary>
	/// Unloads the video and hides the player and its UI; does nothing when no controller exists.
	/// </summary>
	private void HideVideoController()
	{
		if(mVideoController != null)
		{
			mVideoController.UnLoad();
			mIsVideoLoaded = false;

			mVideoPlayerGo.SetActive(false);
			
			m_VideoControllerUI.gameObject.SetActive(false);
		}
	}
	#endregion

#region STATIC
	/// <summary>
	/// Base name, underscore, then the uppercase VO language code.
	/// </summary>
	private static string LOCALIZED_VIDEO_FORMAT = "{0}_{1}";
#endregion
}
