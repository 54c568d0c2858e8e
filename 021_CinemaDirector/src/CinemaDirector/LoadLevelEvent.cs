/*
 * Global cutscene event that, in play mode only, loads the scene at build index Level when
 * triggered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CinemaDirector
{
	[CutsceneItem("Utility", "Load Level", CutsceneItemGenre.GlobalItem)]
	public class LoadLevelEvent : CinemaGlobalEvent
	{
		public int Level;
		public override void Trigger()
		{
			if (UnityEngine.Application.isPlaying)
				SceneManager.LoadScene(Level);
		}
	}
}
