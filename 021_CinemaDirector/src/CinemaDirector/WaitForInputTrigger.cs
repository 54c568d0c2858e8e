/*
 * Global event whose trigger asks the assigned cutscene, when one is set, to wait for input.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Cutscene", "Wait For Input Trigger", CutsceneItemGenre.ControlItem)]
	public class WaitForInputTrigger : CinemaGlobalEvent
	{
		public Cutscene m_Cutscene;

		public override void Trigger()
		{
			if (m_Cutscene != null)
			{
				m_Cutscene.WaitForInput();
			}
		}
	}
}
