namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a ScriptEventTrack
	/// </summary>
	[TrackGroup("Script Event Track Group", TimelineTrackGenre.ScriptEventTrack)]
	public class ScriptEventTrackGroup : TrackGroup
	{

	}
}
