/*
 * Plays a list of cinematic videos one after another and then loads a chosen scene. Start walks
 * the list once to load each video's localized sound bank, using LoadVideoSoundBanks as its own
 * completion callback. It then resets the shared m_VideoIterator and walks the list again through
 * PlayVideos, which the playback manager's completed and error events call again for each next
 * video. After the last video it reports analytics, unloads the banks and changes level. With an
 * empty list both walks end at once and the scene change happens immediately.
 */
using UnityEngine;
using BelmeZa;

public class CinematicVideoLauncher : MonoBehaviour 
{
    public CinematicVideoData[] m_CinematicVideoData = null;
    public EScene m_SceneToLoadOnVideoEnd = EScene.NONE;

    /// <summary>
    /// Shared cursor for both walks over m_CinematicVideoData; it starts at -1 because each step
    /// increments before reading.
    /// </summary>
    private int m_VideoIterator = -1;

    private void Start()
    {
        m_VideoIterator = -1;
        // First load video soundbanks
        LoadVideoSoundBanks(null);
    }

    /// <summary>
    /// Called first directly and then as the AudioManager load callback, so banks load one at a
    /// time in list order; entries without a bank recurse straight to the next index.
    /// </summary>
    private void LoadVideoSoundBanks(SoundBankInfo aSoundbankInfo)
    {
        m_VideoIterator++;
        if(m_VideoIterator == m_CinematicVideoData.Length)
        {
            // All video soundbanks have been loaded : We can start the videos.
            OnVideoSoundBanksLoaded();
            return;
        }
        // Until we are done with videos soundbanks, keep on loading
        // If this video has no soundbank : Call the "callback" with null value : move on to the next video
        if (RData.IsNullOrEmpty(m_CinematicVideoData[m_VideoIterator].m_VideoSoundBank.LocalizedSoundBank))
        {
            LoadVideoSoundBanks(null);
        }
        // Otherwise, load this video's soundbank
        else
        {
            AudioManager.Instance.LoadSoundBank(new SoundBankInfo(m_CinematicVideoData[m_VideoIterator].m_VideoSoundBank.LocalizedSoundBank,
                                                                  SoundCategory.VIDEO.ToString()),
                                                LoadVideoSoundBanks);
        }
    }

    private void OnVideoSoundBanksLoaded()
    {
        // Rewind so the first increment in PlayVideos lands on entry 0.
        m_VideoIterator = -1;
        PlayVideos(string.Empty);
        HideTransition();
    }

    /// <summary>
    /// Receives the path of the finished or failed video from the playback events; the first call
    /// passes an empty string because nothing is subscribed yet. Handlers are removed before each
    /// advance and added again for the next video, so one completion moves the list one step.
    /// </summary>
    private void PlayVideos(string aVideoPath)
    {
        if(!string.IsNullOrEmpty(aVideoPath))
        {
            ClearVideoPlaybackManagerCallbacks();
        }

        m_VideoIterator++;
        if(m_VideoIterator == m_CinematicVideoData.Length)
        {
            OnCinematicVideosDone();
            return;
        }

        // The next video and its 2D sound event start only while the playback manager reports that
        // nothing is playing.
        if (!VideoPlaybackManager.Instance.IsPlaying)
        {
            VideoPlaybackManager.Instance.OnVideoPlaybackCompleted += PlayVideos;
            VideoPlaybackManager.Instance.OnVideoPlaybackError += OnVideoPlaybackError;
            VideoPlaybackManager.Instance.PlayVideoFromDeviceCache(m_CinematicVideoData[m_VideoIterator].m_VideoName, false, false);
            GameAudioManager.Instance.Play2DSound(m_CinematicVideoData[m_VideoIterator].m_VideoAudioEvent);
        }
    }

    /// <summary>
    /// A failed video is treated like a finished one, so playback moves on to the next entry.
    /// </summary>
    private void OnVideoPlaybackError(string aVideoPath, int aStopPercent)
    {
        PlayVideos(aVideoPath);
    }

    private void OnCinematicVideosDone()
    {
        AnalyticsManager.ProgressionAnalytics.MissionPlayed(AnalyticsEvent.EndGameVideoWatched.ToString(), EChallenge.NONE, true);
        UnloadVideoSoundBanks();
        UnityScreenManagerGame.Instance.ChangeLevel(m_SceneToLoadOnVideoEnd, true);
    }

    /// <summary>
    /// Skips the same empty banks that loading skipped.
    /// </summary>
    private void UnloadVideoSoundBanks()
    {
        for(int i = 0; i < m_CinematicVideoData.Length; ++i)
        {
            RData soundBankToUnload = m_CinematicVideoData[i].m_VideoSoundBank.LocalizedSoundBank;
            if (!RData.IsNullOrEmpty(soundBankToUnload))
            {
                AudioManager.Instance.UnloadSoundBank(m_CinematicVideoData[i].m_VideoSoundBank.LocalizedSoundBank);
            }
        }
    }

    private void HideTransition()
    {
        if (UnityScreenManagerGame.IsInstantiated)
        {
            UnityScreenManagerGame.Instance.HideTransition();
        }
    }

    private void ClearVideoPlaybackManagerCallbacks()
    {
        VideoPlaybackManager.Instance.OnVideoPlaybackCompleted -= PlayVideos;
        VideoPlaybackManager.Instance.OnVideoPlaybackError -= OnVideoPlaybackError;
    }
}

[System.Serializable]
public class CinematicVideoData
{
    public string m_VideoName;
    public string m_VideoAudioEvent;
    public SoundBankVO m_VideoSoundBank;
}
