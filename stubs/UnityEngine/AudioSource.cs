// Engine stand-in: AudioSource. No sound is output; clip, volume and 3D settings are kept, and the play, pause
// and stop state and the playback time follow the frame clock (dsp time is Time.realtimeSinceStartup).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		enum State { Stopped, Playing, Paused }
		State m_State;
		double m_StartAt, m_EndAt = double.MaxValue;
		float m_Position;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		static double Now { get { return Time.realtimeSinceStartup; } }
		float Length { get { return clip != null ? clip.length : 0f; } }

		/// Playing from the start of the clip (or its delay) until its end, or until stopped when looping.
		public bool isPlaying
		{
			get { return m_State == State.Playing && Now < m_EndAt && (loop || Now < m_StartAt + Length / pitch); }
		}

		public float time
		{
			get
			{
				if (m_State != State.Playing) return m_Position;
				float lTime = (float)Math.Max(0.0, Now - m_StartAt) * pitch;
				return loop && Length > 0f ? lTime % Length : Math.Min(lTime, Length);
			}
			set
			{
				if (m_State == State.Playing) m_StartAt = Now - value / pitch;
				else m_Position = value;
			}
		}

		public void Play() { PlayScheduled(Now); }
		public void PlayDelayed(float delay) { PlayScheduled(Now + delay); }
		public void PlayScheduled(double time)
		{
			m_StartAt = time - m_Position / pitch;
			m_Position = 0f;
			m_EndAt = double.MaxValue;
			m_State = State.Playing;
		}
		public void SetScheduledEndTime(double time) { m_EndAt = time; }

		public void Pause()
		{
			if (m_State != State.Playing) return;
			m_Position = time;
			m_State = State.Paused;
		}
		public void UnPause()
		{
			if (m_State != State.Paused) return;
			m_State = State.Stopped;
			Play();
		}
		public void Stop()
		{
			m_State = State.Stopped;
			m_Position = 0f;
		}
	}
}
