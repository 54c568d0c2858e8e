namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a ExternalAudioTrack
	/// </summary>
	[TrackGroup("External Audio Track Group", TimelineTrackGenre.ExternalAudioTrack)]
	public class ExternalAudioTrackGroup : TrackGroup
	{

	}
}
