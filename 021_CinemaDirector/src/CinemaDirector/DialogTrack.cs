/*
 * Collects the global events and actions on this dialog track's GameObject and its children, and
 * returns them together as its timeline items.
 */
using UnityEngine;

namespace CinemaDirector
{
	[TimelineTrack("Dialog Track", TimelineTrackGenre.DialogTrack, CutsceneItemGenre.DialogItem)]
	public class DialogTrack : TimelineTrack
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
				// Events come first, so 1 event and 2 actions give a 3-item array with the actions
				// at indices 1 and 2.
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
