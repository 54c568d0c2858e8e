// Stand-in for the Cinema Director library (modified copy): the editor attributes and genres of tracks and items (no behaviour).
using System;

namespace CinemaDirector
{
	public enum TimelineTrackGenre { ControlTrack, DialogTrack, ScriptEventTrack, ExternalAudioTrack, InstantiatedActorTrack, InstantiatedVFXTrack }

	public enum CutsceneItemGenre { GlobalItem, ControlItem, DialogItem, ScriptEventItem, ExternalAudioItem, InstantiatedActorItem, InstantiatedMaterialItem, InstantiatedVFXItem }

	/// <summary>
	/// These constructors drop their arguments, while Cinema Director's attributes keep labels and
	/// genres for its editor to read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CutsceneItemAttribute : Attribute
	{
		public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TimelineTrackAttribute : Attribute
	{
		public TimelineTrackAttribute(string label, TimelineTrackGenre trackGenre, params CutsceneItemGenre[] allowedItemGenres) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TrackGroupAttribute : Attribute
	{
		public TrackGroupAttribute(string label, params TimelineTrackGenre[] trackGenres) { }
	}

	public class CutsceneEventArgs : EventArgs { }

	public class ShotEventArgs : EventArgs { }

	public class RevertInfo { }
}
