using UnityEngine;
using UnityEngine.UI;

namespace CinemaDirector
{
	[CutsceneItem("Script Event", "Script Event Trigger", CutsceneItemGenre.ScriptEventItem)]
	public class ScriptEventTrigger : CinemaGlobalEvent
	{
		/// <summary>
		/// Unload fires the event once if playback never reached it and this flag is set.
		/// </summary>
		public bool m_Crucial; // Whether this particular call should be called in case of a cinematic ending before the animation can hit its trigger point. Should not be set when a load is added in this call.


		[SerializeField]
		private Button.ButtonClickedEvent m_ScriptEvent = new Button.ButtonClickedEvent();
		bool m_Called;

		public override void Trigger()
		{
			m_Called = true;
			m_ScriptEvent.Invoke();
		}

		public override void Reverse()
		{
			// Reverse playback fires the same event again instead of undoing it.
			m_Called = true;
			m_ScriptEvent.Invoke();
		}

		public override void Unload()
		{
			if (!m_Called && m_Crucial)
			{
				m_ScriptEvent.Invoke();
			}
			// Resetting the flag lets the next load fire the event again.
			m_Called = false;
		}
	}
}
