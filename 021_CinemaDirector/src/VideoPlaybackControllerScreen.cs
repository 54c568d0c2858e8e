/*
 * Drives the video player's overlay from VideoPlaybackManager. Every frame, Update reads the
 * player state and shows the pause or resume button and a waiting indicator to match. Tapping the
 * video toggles the button bar. ShowExternalLink forces the bar open, reveals the image and locks
 * the toggle until SetVideoImage unlocks it again. Completion and error events from the manager
 * close the bar, and the click handlers forward pause, resume, stop and link requests to the
 * manager.
 */
using BelmeZa;
using UnityEngine.UI;
using UnityEngine;

public class VideoPlaybackControllerScreen : UIScreen
{
    public GameObject m_WaitingFeedback;
    public GameObject m_ButtonBar;
    public GameObject m_ResumeButton;
    public GameObject m_PauseButton;

    public GameObject m_ExternalLinkButton;
    public RawImage m_VideoImage;


    /// <summary>
    /// Mirrors m_ButtonBar's active state; every path that changes the bar writes this flag first
    /// and then applies it.
    /// </summary>
    private bool m_IsControlBarVisible = false;
    /// <summary>
    /// Cleared only by ShowExternalLink and set back to true by Awake and SetVideoImage; while
    /// false, ToggleDisplayVisibility returns without changing the bar.
    /// </summary>
    private bool m_CanToggleHud = true;


    private void Awake()
    {
        m_VideoImage.gameObject.SetActive(false);
        m_CanToggleHud = true;

        // Handlers are added only when the manager already exists, and OnDestroy applies the same
        // check before removing them.
        if (MonoSingleton<VideoPlaybackManager>.IsInstantiated)
        {
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnVideoPlaybackCompleted;
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError += OnVideoPlaybackError;
        }
    }

    private void OnDestroy()
    {
        if (MonoSingleton<VideoPlaybackManager>.IsInstantiated)
        {
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnVideoPlaybackCompleted;
            MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnVideoPlaybackError;
        }
    }


    private void OnVideoPlaybackCompleted(string aVideoName)
    {
        if (m_IsControlBarVisible)
        {
            m_IsControlBarVisible = false;
            m_ButtonBar.SetActive(m_IsControlBarVisible);
        }
    }
    /// <summary>
    /// An error is handled exactly like a completion: the name is passed on and the progress
    /// percent is ignored.
    /// </summary>
    private void OnVideoPlaybackError(string aVideoName, int aVideoProgressionPercent)
    {
        OnVideoPlaybackCompleted(aVideoName);
    }


    private void Update()
    {
        // Polled each frame, so the buttons follow state changes made from anywhere, not just this
        // screen's clicks. Any state not listed hides both buttons and leaves the waiting
        // indicator as it was.
        switch(MonoSingleton<VideoPlaybackManager>.Instance.VideoControllerState)
        {
            case MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED:
                EnableResumeButton();
                break;
            case MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING:
                EnablePauseButton();
                DisableWaitingFeedback();
                break;
            case MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY:
                EnableWaitingFeedback();
                DisablePauseAndResumeButton();
                break;
            default:
                DisablePauseAndResumeButton();
                break;
        }
    }

    /// <summary>
    /// Re-enables HUD toggling and stores the texture, but keeps the image hidden; only
    /// ShowExternalLink activates it. A null image leaves the previous texture in place.
    /// </summary>
    public void SetVideoImage(bool aHasExternalLink, Texture aImage)
    {
        m_CanToggleHud = true;
        m_ExternalLinkButton.SetActive(aHasExternalLink);
        if (aImage != null)
        {
            m_VideoImage.texture = aImage;
            m_VideoImage.gameObject.SetActive(false);
        }
    }

    public void OnResumeClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.ResumeVideo();
        // Swaps the buttons right away instead of waiting for the next Update to read the new
        // player state.
        EnablePauseButton();
    }
    public void OnPauseClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.PauseVideo();
        EnableResumeButton();
    }
    public void OnStopClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.StopVideo();

        // if the player block the video then this is the only way to get it back
        if (m_IsControlBarVisible)
        {
            m_IsControlBarVisible = false;
            m_ButtonBar.SetActive(m_IsControlBarVisible);
        }
    }


    public void OnVideoClick()
    {
        ToggleDisplayVisibility();
    }


    public void OnExternalLinkClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OpenExternalLink();
    }

    public void ToggleDisplayVisibility()
    {
        if (!m_CanToggleHud)
        {
            // mandatory external links cannot be skipped
            return;
        }

        m_IsControlBarVisible = !m_IsControlBarVisible;
        m_ButtonBar.SetActive(m_IsControlBarVisible);
    }

    /// <summary>
    /// Locks the toggle before forcing the bar open, so a tap on the video cannot hide the link
    /// button. Pause and resume are hidden here, but Update will show one of them again on its next
    /// frame if the player is paused or playing.
    /// </summary>
    public void ShowExternalLink()
    {
        m_ExternalLinkButton.SetActive(true);
        m_VideoImage.gameObject.SetActive(true);
        m_CanToggleHud = false;

        ForceDisplayVisibility(true);
        DisablePauseAndResumeButton();
    }

    public void ForceDisplayVisibility(bool aVisibility)
    {
        m_IsControlBarVisible = aVisibility;
        m_ButtonBar.SetActive(m_IsControlBarVisible);
    }


    /// <summary>
    /// Each of these helpers checks activeInHierarchy before calling SetActive, so the per-frame
    /// calls from Update skip redundant changes. activeInHierarchy also reads false while a parent
    /// is inactive, and in that case SetActive(true) is repeated every frame.
    /// </summary>
    private void EnableResumeButton()
    {
        if (!m_ResumeButton.activeInHierarchy)
        {
            m_ResumeButton.SetActive(true);
        }
        if (m_PauseButton.activeInHierarchy)
        {
            m_PauseButton.SetActive(false);
        }
    }
    private void EnablePauseButton()
    {
        if (!m_PauseButton.activeInHierarchy)
        {
            m_PauseButton.SetActive(true);
        }
        if (m_ResumeButton.activeInHierarchy)
        {
            m_ResumeButton.SetActive(false);
        }
    }
    private void DisablePauseAndResumeButton()
    {
        if (m_PauseButton.activeInHierarchy)
        {
            m_PauseButton.SetActive(false);
        }
        if (m_ResumeButton.activeInHierarchy)
        {
            m_ResumeButton.SetActive(false);
        }
    }

    private void EnableWaitingFeedback()
    {
        if (!m_WaitingFeedback.activeInHierarchy)
        {
            m_WaitingFeedback.SetActive(true);
        }
    }
    private void DisableWaitingFeedback()
    {
        if (m_WaitingFeedback.activeInHierarchy)
        {
            m_WaitingFeedback.SetActive(false);
        }
    }
}
