/*
 * Material item track filed under the instantiated actor track genre.
 */
namespace CinemaDirector
{
	[TimelineTrack("Instantiated Material Track", TimelineTrackGenre.InstantiatedActorTrack, CutsceneItemGenre.InstantiatedMaterialItem)]
	public class InstantiatedMaterialTrack : ActorItemTrack
	{

	}
}
