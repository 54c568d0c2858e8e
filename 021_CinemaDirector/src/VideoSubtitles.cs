/*
 * Shows timed, localized captions over a video. InitSubtitles builds seven cues, each a gap
 * followed by a display time, hooks the manager's pause, resume, stop and completion events, and
 * primes the timing for the first cue. It must run before ShowSubtitles, which starts the
 * PlaySubtitles coroutine that steps through the cues. Pausing stops the coroutine without
 * advancing the cue, and resuming recomputes the time left from the player's seek position. Stop
 * or completion removes every handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using TMPro;
using I2.Loc;

public class VideoSubtitles : MonoBehaviour
{
    List<VideoSubtitle> m_Subtitles;
    public TextMeshProUGUI m_TMPSubtitle;
    public MediaPlayerCtrl m_VideoController;
    private const float VIDEO_LENGTH = 40000.0f;

    /// <summary>
    /// Absolute end of the current cue on the video timeline, in milliseconds: the sum of every
    /// cue's gap and speak time up to and including the current one.
    /// </summary>
    private float m_CurentSubtitleEndPosition = 0;
    /// <summary>
    /// Milliseconds from the moment the coroutine (re)starts until the current cue should
    /// disappear; it covers gap plus speak time, or less after a resume.
    /// </summary>
    private float m_LeftoverDuration = 0;
    private int m_CurrentSubtitleId = 0;

    void Start()
    {
    }

    public void InitSubtitles()
    {
        m_Subtitles = new List<VideoSubtitle>();
        m_Subtitles.Add(new VideoSubtitle(500, 2800, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle1")));
        m_Subtitles.Add(new VideoSubtitle(0, 5000, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle2")));
        m_Subtitles.Add(new VideoSubtitle(0, 2300, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle3")));
        m_Subtitles.Add(new VideoSubtitle(7800, 3300, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle4")));
        m_Subtitles.Add(new VideoSubtitle(4550, 4720, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle5")));
        m_Subtitles.Add(new VideoSubtitle(500, 2900, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle6")));
        m_Subtitles.Add(new VideoSubtitle(0, 3500, LocalizationManager.GetTermTranslation("MerlokVsMonstroxVideo/Subtitle7")));
        CheckVideo();


        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackPause += OnVideoPause;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackResume += OnVideoResume;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackStop += OnVideoPlaybackStop;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnVideoPlaybackCompleted;


        // For the first cue, 500 + 2800 gives an end position and leftover of 3300, so the first
        // caption appears after half a second.
        m_CurentSubtitleEndPosition = m_Subtitles[0].m_EmptyDuration + m_Subtitles[0].m_SpeakDuration;
        m_LeftoverDuration = m_Subtitles[0].m_EmptyDuration + m_Subtitles[0].m_SpeakDuration;
        m_CurrentSubtitleId = 0;
        m_TMPSubtitle.SetText(string.Empty);
    }

    private void CheckVideo()
    {
        float totalDuration = 0;
        // Sums every cue's gap and speak time; for the seven cues listed this totals 37870 ms.
        for (int idx = 0; idx < m_Subtitles.Count; ++idx)
        {
            totalDuration
                += m_Subtitles[idx].m_EmptyDuration
                + m_Subtitles[idx].m_SpeakDuration;
        }

        if (totalDuration > VIDEO_LENGTH)
        {
        }
    }

    private void OnVideoPause()
    {
        if (m_VideoController != null)
        {
            // Stopping by name works because the coroutine is always started by name.
            // m_CurrentSubtitleId is not advanced, so the interrupted cue runs again on resume.
            StopCoroutine("PlaySubtitles");
        }
    }
    private void OnVideoResume()
    {
        // Example: paused at seek position 2000 during the first cue, leftover becomes 3300 - 2000
        // = 1300. That is below the 2800 speak time, so PlaySubtitles shows the text at once for
        // 1.3 s.
        m_LeftoverDuration = m_CurentSubtitleEndPosition - m_VideoController.GetSeekPosition();
        StartCoroutine("PlaySubtitles");
    }


    private void OnVideoPlaybackStop(int aStopPercent)
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackPause -= OnVideoPause;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackResume -= OnVideoResume;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackStop -= OnVideoPlaybackStop;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnVideoPlaybackCompleted;
        StopCoroutine("PlaySubtitles");
    }
    private void OnVideoPlaybackCompleted(string aVideoPath)
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackPause -= OnVideoPause;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackResume -= OnVideoResume;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackStop -= OnVideoPlaybackStop;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnVideoPlaybackCompleted;
        StopCoroutine("PlaySubtitles");
    }

    public void ShowSubtitles()
    {
        // Stopping first keeps only one PlaySubtitles running; the cue index and timing are not
        // reset here.
        StopCoroutine("PlaySubtitles");
        StartCoroutine("PlaySubtitles");
    }

    public IEnumerator PlaySubtitles()
    {
        while (m_CurrentSubtitleId < m_Subtitles.Count)
        {
            // A leftover larger than the speak time means part of the gap is still ahead, so the
            // first wait covers the rest of the gap and the second covers the full speak time.
            // Otherwise the cue is already due and is shown only for what remains.
            if (m_LeftoverDuration > m_Subtitles[m_CurrentSubtitleId].m_SpeakDuration)
            {
                yield return new WaitForSeconds((m_LeftoverDuration - m_Subtitles[m_CurrentSubtitleId].m_SpeakDuration) / 1000.0f);
                m_TMPSubtitle.text = m_Subtitles[m_CurrentSubtitleId].m_Text;
                yield return new WaitForSeconds(m_Subtitles[m_CurrentSubtitleId].m_SpeakDuration / 1000.0f);
            }
            else
            {
                m_TMPSubtitle.text = m_Subtitles[m_CurrentSubtitleId].m_Text;
                yield return new WaitForSeconds(m_LeftoverDuration / 1000.0f);
            }
            m_TMPSubtitle.text = string.Empty;


            // The next cue's times are prepared only when one exists. For the second cue, the end
            // becomes 3300 + 5000 = 8300 and the leftover 5000, which is not above its speak time,
            // so it shows immediately.
            if (m_CurrentSubtitleId < m_Subtitles.Count - 1)
            {
                m_CurentSubtitleEndPosition
                    += m_Subtitles[m_CurrentSubtitleId + 1].m_EmptyDuration
                    + m_Subtitles[m_CurrentSubtitleId + 1].m_SpeakDuration;

                m_LeftoverDuration
                    = m_Subtitles[m_CurrentSubtitleId + 1].m_EmptyDuration
                    + m_Subtitles[m_CurrentSubtitleId + 1].m_SpeakDuration;
            }

            m_CurrentSubtitleId += 1;
        }
    }

}
