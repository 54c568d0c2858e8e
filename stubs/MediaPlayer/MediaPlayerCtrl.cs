// Stand-in for the MediaPlayerCtrl video-player plug-in: a loaded video gets ready on the next frame and, played, runs
// from Update to its end (no video is decoded, so its length is zero: it ends on the frame it starts).
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED }
	public enum MEDIAPLAYER_ERROR { }

	public delegate void VideoReady();
	public delegate void VideoEnd();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

	public bool m_bLoop;
	public bool m_bAutoPlay = true;
	public VideoReady OnReady;
	public VideoEnd OnEnd;
	public VideoError OnVideoError;

	private MEDIAPLAYER_STATE m_State = MEDIAPLAYER_STATE.NOT_READY;
	private bool m_Loading;

	public void Load(string aPath)
	{
		m_State = MEDIAPLAYER_STATE.NOT_READY;
		m_Loading = true;
	}

	public void UnLoad()
	{
		m_Loading = false;
		m_State = MEDIAPLAYER_STATE.NOT_READY;
	}

	public void Play()
	{
		if (m_State != MEDIAPLAYER_STATE.NOT_READY)
			m_State = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause()
	{
		if (m_State == MEDIAPLAYER_STATE.PLAYING)
			m_State = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop()
	{
		if (m_State != MEDIAPLAYER_STATE.NOT_READY)
			m_State = MEDIAPLAYER_STATE.STOPPED;
	}

	public void SeekTo(int aPositionMs) { }
	public void SetVolume(float aVolume) { }
	/// The length, the position and the progression (in percent) of a video of length zero.
	public int GetDuration() { return 0; }
	public int GetSeekPosition() { return 0; }
	public int GetCurrentVideoProgression() { return 0; }
	public MEDIAPLAYER_STATE GetCurrentState() { return m_State; }

	private void Update()
	{
		if (m_Loading)
		{
			m_Loading = false;
			m_State = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			if (m_bAutoPlay && m_State == MEDIAPLAYER_STATE.READY) m_State = MEDIAPLAYER_STATE.PLAYING;
			return;
		}
		if (m_State != MEDIAPLAYER_STATE.PLAYING)
			return;
		if (!m_bLoop) m_State = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}
}
