/*
 * Gathers the global events and actions found on this track's GameObject and its children, and
 * joins them into one timeline item array.
 */
using UnityEngine;

namespace CinemaDirector
{
	[TimelineTrack("Control Track", TimelineTrackGenre.ControlTrack, CutsceneItemGenre.ControlItem)]
	public class ControlTrack : TimelineTrack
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
				// Events take the first slots and actions follow: 2 events and 3 actions give 5
				// items, with the actions at indices 2 to 4.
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
