// Stand-in for the MediaPlayerCtrl video-player plug-in: a loaded video gets ready on the next frame and, played, runs
// from Update for the length its file's header (the mp4 movie header, mvhd) gives; nothing is decoded or shown. A file
// that can't be read, or has no movie header, is reported as an error on the next frame.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
	public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_IO = -1004, MEDIA_ERROR_MALFORMED = -1007 }

	public delegate void VideoReady();
	public delegate void VideoEnd();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

	private const string FILE_SCHEME = "file://";
	private static readonly byte[] MOVIE_HEADER = Encoding.ASCII.GetBytes("mvhd");

	public bool m_bLoop;
	public bool m_bAutoPlay = true;
	public VideoReady OnReady;
	public VideoEnd OnEnd;
	public VideoError OnVideoError;

	private MEDIAPLAYER_STATE m_State = MEDIAPLAYER_STATE.NOT_READY;
	private bool m_Loading;
	private MEDIAPLAYER_ERROR m_Error;
	private int m_DurationMs;
	private float m_PositionMs;

	/// <summary>
	/// A path with a scheme is played as given (file:// from the device), one without from the streaming assets.
	/// </summary>
	public void Load(string aPath)
	{
		m_State = MEDIAPLAYER_STATE.NOT_READY;
		m_Loading = true;
		m_PositionMs = 0;
		string lFile = aPath.StartsWith(FILE_SCHEME) ? aPath.Substring(FILE_SCHEME.Length) : aPath.Contains("://") ? null : Path.Combine(Application.streamingAssetsPath, aPath);
		if (lFile == null || !File.Exists(lFile))
		{
			m_Error = MEDIAPLAYER_ERROR.MEDIA_ERROR_IO;
			m_DurationMs = -1;
		}
		else
		{
			m_DurationMs = ReadDurationMs(File.ReadAllBytes(lFile));
			m_Error = MEDIAPLAYER_ERROR.MEDIA_ERROR_MALFORMED;
		}
	}

	/// <summary>
	/// The movie header's duration over its time scale, in milliseconds; -1 without a movie header.
	/// </summary>
	private static int ReadDurationMs(byte[] aData)
	{
		for (int i = 0; i + MOVIE_HEADER.Length + 4 <= aData.Length; i++)
		{
			int j = 0;
			while (j < MOVIE_HEADER.Length && aData[i + j] == MOVIE_HEADER[j]) j++;
			if (j < MOVIE_HEADER.Length)
				continue;
			int lAt = i + MOVIE_HEADER.Length;
			bool lLong = aData[lAt] == 1;
			lAt += 4 + (lLong ? 16 : 8);
			if (lAt + (lLong ? 12 : 8) > aData.Length)
				return -1;
			ulong lTimeScale = ReadBigEndian(aData, lAt, 4);
			ulong lDuration = ReadBigEndian(aData, lAt + 4, lLong ? 8 : 4);
			return lTimeScale == 0 ? -1 : (int)(lDuration * 1000 / lTimeScale);
		}
		return -1;
	}

	private static ulong ReadBigEndian(byte[] aData, int aAt, int aCount)
	{
		ulong lValue = 0;
		for (int i = 0; i < aCount; i++)
			lValue = (lValue << 8) | aData[aAt + i];
		return lValue;
	}

	public void UnLoad()
	{
		m_Loading = false;
		m_State = MEDIAPLAYER_STATE.NOT_READY;
		m_PositionMs = 0;
	}

	public void Play()
	{
		if (m_State != MEDIAPLAYER_STATE.NOT_READY && m_State != MEDIAPLAYER_STATE.ERROR)
			m_State = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause()
	{
		if (m_State == MEDIAPLAYER_STATE.PLAYING)
			m_State = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop()
	{
		if (m_State != MEDIAPLAYER_STATE.NOT_READY && m_State != MEDIAPLAYER_STATE.ERROR)
			m_State = MEDIAPLAYER_STATE.STOPPED;
	}

	public void SeekTo(int aPositionMs)
	{
		m_PositionMs = Mathf.Clamp(aPositionMs, 0, Math.Max(m_DurationMs, 0));
	}

	public void SetVolume(float aVolume) { }
	public int GetDuration() { return Math.Max(m_DurationMs, 0); }
	public int GetSeekPosition() { return (int)m_PositionMs; }
	public int GetCurrentVideoProgression() { return m_DurationMs > 0 ? (int)(m_PositionMs * 100 / m_DurationMs) : 0; }
	public MEDIAPLAYER_STATE GetCurrentState() { return m_State; }

	private void Update()
	{
		if (m_Loading)
		{
			m_Loading = false;
			if (m_DurationMs < 0)
			{
				m_State = MEDIAPLAYER_STATE.ERROR;
				if (OnVideoError != null) OnVideoError(m_Error, m_Error);
				return;
			}
			m_State = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			if (m_bAutoPlay && m_State == MEDIAPLAYER_STATE.READY) m_State = MEDIAPLAYER_STATE.PLAYING;
			return;
		}
		if (m_State != MEDIAPLAYER_STATE.PLAYING)
			return;
		m_PositionMs += Time.deltaTime * 1000f;
		if (m_PositionMs < m_DurationMs)
			return;
		if (m_bLoop)
			m_PositionMs = 0;
		else
		{
			m_PositionMs = m_DurationMs;
			m_State = MEDIAPLAYER_STATE.END;
		}
		if (OnEnd != null) OnEnd();
	}
}
