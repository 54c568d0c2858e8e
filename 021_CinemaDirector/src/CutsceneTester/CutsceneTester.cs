/*
 * Gives an on-screen test harness for one cutscene object. It loads the cutscene through its
 * CutsceneLoader with itself as the dialog display, subscribes to the finish, pause and input-wait
 * events, and shows buttons to resume, pause, stop and skip. While the cutscene waits for input, a
 * button calls the supplied function until that function returns true.
 */
using UnityEngine;

namespace CutsceneTester
{
	public class CutsceneTester : MonoBehaviour, DialogInterface {

	    public GameObject m_Cutscene;
		private string DisplayedText = string.Empty;
	    private CutsceneLoader m_CutsceneLoader;

		private System.Func<bool> m_WhatToCallOnInput = null;
		private bool m_WaitingForInput = false;
		
		void LoadCutscene () 
		{
	        m_CutsceneLoader = m_Cutscene.GetComponent<CutsceneLoader>();
			m_CutsceneLoader.LoadCutscene(null, this, null);
			m_CutsceneLoader.m_OnCutsceneFinished += WhenCutsceneFinished;
			m_CutsceneLoader.m_OnCutscenePaused += WhenCutscenePaused;
			m_CutsceneLoader.m_OnCutsceneWaitingForInput += WhenInputNeeded;
		}

		private void WhenCutsceneFinished(CutsceneLoader aCutsceneLoader = null)
		{
			// Assigning null drops every finish and pause handler, not only the ones this tester
			// added.
			m_CutsceneLoader.m_OnCutsceneFinished = null;
			if(m_CutsceneLoader.m_OnCutscenePaused != null)
				m_CutsceneLoader.m_OnCutscenePaused = null;
		}

		private void WhenCutscenePaused()
		{
		}

		private void WhenInputNeeded(System.Func<bool> aWhatToCall)
		{
			m_WaitingForInput = true;
			m_WhatToCallOnInput = aWhatToCall;
		}

		public void DisplayDialog(string aText)
		{
			DisplayedText = aText;
		}

		void OnGUI()
		{
			GUI.Label(new Rect(Vector2.zero, new Vector2(500, 500)), "Dialog : " + DisplayedText);

			if(GUI.Button (new Rect (350,0, 200,50), "Load/StartCutscene"))
			{
				// Loading happens only when no loader is cached yet or the cached one reports that
				// it is not loaded, so repeated clicks after loading do nothing.
				if(m_CutsceneLoader == null)
				{
					LoadCutscene();
				}
				else if(m_CutsceneLoader.m_Loaded == false)
				{
					LoadCutscene ();
				}
			}

			if(m_CutsceneLoader == null)
				return;

			if(m_CutsceneLoader.m_Loaded)
			{
				GUI.Label(new Rect(580,0, 200,50), "Ready");
			}
			else
			{
				GUI.Label(new Rect(580,0, 200,50), "Loading");
			}

			if(GUI.Button (new Rect (0,100, 150,50), "Resume"))
			{
				m_Cutscene.SetActive(true);
				m_CutsceneLoader.PlayCutscene();
			}

			if(GUI.Button (new Rect (0,150, 150,50), "Pause"))
			{
				m_CutsceneLoader.PauseCutscene();
			}

			if(GUI.Button (new Rect (0,200, 150,50), "Stop"))
			{
				m_CutsceneLoader.StopCutscene();
			}

			if(GUI.Button (new Rect (0,250, 150,50), "Skip"))
			{
				m_CutsceneLoader.SkipCutscene();
			}

			if(m_WaitingForInput)
			{
				if(GUI.Button (new Rect (0,300, 150,50), "Send Input"))
				{
					if(m_WhatToCallOnInput != null)
					{
						// The input function reports whether it accepted the input; false keeps
						// the button shown for another try.
						bool result = m_WhatToCallOnInput();
						if(result)
							m_WaitingForInput = false;
					}
				}
			}
		}
	}
}
