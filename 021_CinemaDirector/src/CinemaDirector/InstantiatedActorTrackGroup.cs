/*
 * Actor track group that, outside play mode, starts playback on the actor's Animator during
 * initialization and drives its tracks directly instead of through the base group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a InstantiatedActorTrack.
	/// </summary>
	[TrackGroup("Instantiated Actor Track Group", TimelineTrackGenre.InstantiatedActorTrack)]
	public class InstantiatedActorTrackGroup : ActorTrackGroup
	{
		public ActorInstantiator m_CutsceneActor;
        
		public override void Initialize()
		{
			base.Initialize();
			// Runs only outside play mode; a missing actor or a missing Animator just skips the
			// playback start.
			if (!Application.isPlaying)
			{
				if (Actor == null)
				{
					return;
				}
				var animator = Actor.GetComponent<Animator>();
				if (animator == null)
				{
					return;
				}
				animator.StartPlayback();
			}
            
		}

		public override void UpdateTrackGroup(float time, float deltaTime)
		{
			// In play mode the base group handles the update; outside it, every track is updated
			// directly here and the base update logic is skipped.
			if (Application.isPlaying)
			{
				base.UpdateTrackGroup(time, deltaTime);
			}
			else
			{
				foreach (var track in (IEnumerable<TimelineTrack>)GetTracks())
				{
					track.UpdateTrack(time, deltaTime);
				}
			}
		}

		public override void SetRunningTime(float time)
		{
			if (Application.isPlaying)
			{
				foreach (var track in (IEnumerable<TimelineTrack>)GetTracks())
				{
					track.SetTime(time);
				}
			}
			else
			{
				foreach (var track in (IEnumerable<TimelineTrack>)GetTracks())
				{
					track.SetTime(time);
				}
			}
		}
	}
}
