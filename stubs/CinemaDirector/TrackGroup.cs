// Stand-in for the Cinema Director library (modified copy): the track groups of a cutscene, passing the cutscene's
// calls on to their tracks; actor groups name the actor their tracks play on.
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
	public class TrackGroup : MonoBehaviour
	{
		public Cutscene Cutscene { get { return GetComponentInParent<Cutscene>(true); } }

		public TimelineTrack[] GetTracks()
		{
			return GetComponentsInChildren<TimelineTrack>();
		}

		public virtual void Initialize() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.Initialize(); }
		public virtual void UpdateTrackGroup(float time, float deltaTime) { foreach (TimelineTrack lTrack in GetTracks()) lTrack.UpdateTrack(time, deltaTime); }
		public virtual void SetRunningTime(float time) { foreach (TimelineTrack lTrack in GetTracks()) lTrack.SetTime(time); }
		public virtual void Pause() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.Pause(); }
		public virtual void Resume() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.Resume(); }
		public virtual void Stop() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.Stop(); }
		public virtual void WaitForInput() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.WaitForInput(); }
		public virtual void InputReceived() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.InputReceived(); }
		public virtual void Unload() { foreach (TimelineTrack lTrack in GetTracks()) lTrack.Unload(); }
	}

	public class ActorTrackGroup : TrackGroup
	{
		[SerializeField] private Transform actor;

		public Transform Actor { get { return actor; } set { actor = value; } }
	}

	public class MultiActorTrackGroup : TrackGroup
	{
		[SerializeField] private List<Transform> actors = new List<Transform>();

		public List<Transform> Actors { get { return actors; } }
	}
}
