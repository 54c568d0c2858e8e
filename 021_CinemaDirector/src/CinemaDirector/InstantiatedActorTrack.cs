/*
 * Declares an actor item track of the instantiated actor genre, adding no members.
 */
using UnityEngine;

namespace CinemaDirector
{
	[TimelineTrack("Instantiated Actor Track", TimelineTrackGenre.InstantiatedActorTrack, CutsceneItemGenre.InstantiatedActorItem)]
	public class InstantiatedActorTrack : ActorItemTrack
	{

	}
}
