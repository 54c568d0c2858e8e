/*
 * Presents the global events and actions under this script event track's GameObject as one
 * timeline item list, so the track base can handle both kinds.
 */
using UnityEngine;

namespace CinemaDirector
{
	[TimelineTrack("Script Event Track", TimelineTrackGenre.ScriptEventTrack, CutsceneItemGenre.ScriptEventItem)]
	public class ScriptEventTrack : TimelineTrack
	{
		public CinemaGlobalEvent[] Events
		{
			get { return GetComponentsInChildren<CinemaGlobalEvent>(); }
		}

		public CinemaGlobalAction[] Actions
		{
			get { return GetComponentsInChildren<CinemaGlobalAction>(); }
		}

		public override TimelineItem[] TimelineItems
		{
			get
			{
				var events = Events;
				var actions = Actions;
				// The array length is the sum of both counts; with no events and no actions the
				// result is empty.
				var timelineItems = new TimelineItem[events.Length + actions.Length];
				for (var i = 0; i < events.Length; i++)
				{
					timelineItems[i] = events[i];
				}
				for (var i = 0; i < actions.Length; i++)
				{
					timelineItems[i + events.Length] = actions[i];
				}
				return timelineItems;
			}
		}
	}
}
