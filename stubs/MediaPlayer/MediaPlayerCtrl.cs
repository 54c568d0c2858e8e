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
	private int m_Duration;
	private float m_PositionMs;

	public void Load(string aPath)
	{
		m_State = MEDIAPLAYER_STATE.NOT_READY;
		m_PositionMs = 0f;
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
		m_PositionMs = 0f;
	}

	public void SeekTo(int aPositionMs) { m_PositionMs = Mathf.Clamp(aPositionMs, 0, m_Duration); }
	public void SetVolume(float aVolume) { }
	public int GetDuration() { return m_Duration; }
	public int GetSeekPosition() { return (int)m_PositionMs; }
	public MEDIAPLAYER_STATE GetCurrentState() { return m_State; }

	/// How far the video has played, in percent.
	public int GetCurrentVideoProgression()
	{
		return m_Duration > 0 ? (int)(m_PositionMs * 100f / m_Duration) : 0;
	}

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
		m_PositionMs += Time.deltaTime * 1000f;
		if (m_PositionMs < m_Duration)
			return;
		m_PositionMs = m_bLoop ? 0f : m_Duration;
		if (!m_bLoop) m_State = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}
}
