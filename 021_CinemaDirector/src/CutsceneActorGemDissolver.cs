/*
 * Forwards cutscene requests to hide, show or dissolve in gems to the KnightVisualReference found
 * under the actor of a linked actor track group.
 */
using UnityEngine;
using CinemaDirector;

public class CutsceneActorGemDissolver : MonoBehaviour
{
	public ActorTrackGroup m_ActorTrackGroupAnchor;

	private KnightVisualReference m_VisualReference;
	private KnightVisualReference VisualReference
	{
		get
		{
			// Resolved on first use and cached, so later calls skip the child search.
			if( m_VisualReference == null )
			{
				m_VisualReference = m_ActorTrackGroupAnchor.Actor.GetComponentInChildren<KnightVisualReference>();
			}

			return m_VisualReference;
		}
	}

	public void HideGemsUsingDissolveForCutscene()
	{
		VisualReference.HideGemsUsingDissolveForCutscene();
	}

	public void ShowGemsUsingDissolveForCutscene()
	{
		VisualReference.ShowGemsUsingDissolveForCutscene();
	}

	public void DissolveGemsInForCutscene()
	{
		VisualReference.DissolveGemsInForCutscene();
	}
}
