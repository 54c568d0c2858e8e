namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a DialogTrack
	/// </summary>
	[TrackGroup("Dialog Track Group", TimelineTrackGenre.DialogTrack)]
	public class DialogTrackGroup : TrackGroup
	{

	}
}
