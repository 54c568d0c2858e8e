// Stand-in for the Cinema Director library (modified copy): the cutscene player. Once played, each frame moves the running
// time on and has its track groups fire the items crossed; it holds still while waiting for input, and tells the object
// holding it (by message up the hierarchy: CutsceneWaitingForInput, CutscenePaused, CutsceneFinished) of those moments.
using System;
using UnityEngine;

namespace CinemaDirector
{
	public class Cutscene : MonoBehaviour
	{
		public enum CutsceneState { Inactive, Playing, Scrubbing, Paused }

		[SerializeField] private float duration = 30f;
		[SerializeField] private float playbackSpeed = 1f;
		[SerializeField] private bool isSkippable = true;
		[SerializeField] private bool isLooping;

		private float m_RunningTime;
		private CutsceneState m_State;
		private bool m_Initialized;
		private bool m_WaitingForInput;
		private bool m_FirstTimeWatching;

		public float RunningTime { get { return m_RunningTime; } }
		public CutsceneState State { get { return m_State; } }
		/// A cutscene watched for the first time cannot be skipped.
		public bool IsSkippable { get { return isSkippable && !m_FirstTimeWatching; } }

		public void SetFirstTimeWatching(bool aFirstTimeWatching)
		{
			m_FirstTimeWatching = aFirstTimeWatching;
		}

		/// Starts from the beginning, or resumes after Pause.
		public void Play()
		{
			if (m_State == CutsceneState.Playing)
				return;
			if (!m_Initialized)
			{
				m_Initialized = true;
				ForEachGroup(g => g.Initialize());
			}
			bool lResume = m_State == CutsceneState.Paused;
			m_State = CutsceneState.Playing;
			if (lResume)
				ForEachGroup(g => g.Resume());
		}

		public void Pause()
		{
			if (m_State != CutsceneState.Playing)
				return;
			m_State = CutsceneState.Paused;
			ForEachGroup(g => g.Pause());
			SendMessageUpwards("CutscenePaused", null, SendMessageOptions.DontRequireReceiver);
		}

		/// Back to the beginning, every item stopped; Play starts over.
		public void Stop()
		{
			m_RunningTime = 0f;
			m_WaitingForInput = false;
			m_State = CutsceneState.Inactive;
			ForEachGroup(g => g.Stop());
		}

		/// Ends at once: the items not reached are not fired (crucial script events fire as they unload).
		public void Skip()
		{
			if (IsSkippable)
				Finish();
		}

		/// The running time holds still until InputReceived.
		public void WaitForInput()
		{
			m_WaitingForInput = true;
			ForEachGroup(g => g.WaitForInput());
			SendMessageUpwards("CutsceneWaitingForInput", null, SendMessageOptions.DontRequireReceiver);
		}

		/// True when the cutscene was waiting for input: it then goes on.
		public bool InputReceived()
		{
			if (!m_WaitingForInput)
				return false;
			m_WaitingForInput = false;
			ForEachGroup(g => g.InputReceived());
			return true;
		}

		private void Update()
		{
			if (m_State != CutsceneState.Playing || m_WaitingForInput)
				return;
			float lDelta = Time.deltaTime * playbackSpeed;
			m_RunningTime = Mathf.Min(m_RunningTime + lDelta, duration);
			ForEachGroup(g => g.UpdateTrackGroup(m_RunningTime, lDelta));
			if (m_State != CutsceneState.Playing || m_WaitingForInput || m_RunningTime < duration)
				return;
			if (isLooping)
			{
				Stop();
				Play();
			}
			else
			{
				Finish();
			}
		}

		private void Finish()
		{
			Stop();
			ForEachGroup(g => g.Unload());
			m_Initialized = false;
			SendMessageUpwards("CutsceneFinished", null, SendMessageOptions.DontRequireReceiver);
		}

		private void ForEachGroup(Action<TrackGroup> aAction)
		{
			foreach (TrackGroup lGroup in GetComponentsInChildren<TrackGroup>())
				aAction(lGroup);
		}
	}
}
