namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a ControlTrack
	/// </summary>
	[TrackGroup("Control Track Group", TimelineTrackGenre.ControlTrack)]
	public class ControlTrackGroup : TrackGroup
	{

	}
}
