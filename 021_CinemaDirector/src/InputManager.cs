/*
 * Tracks the left mouse button frame by frame, raising OnButtonReleased when it goes up and
 * OnButtonClick once per press, and sends Escape to the newest registered back-button handler or,
 * when none is registered, to a popup. On release, a near full-screen diagonal drag opens the
 * cheats while they are active. GetCamera swaps in the cheat screen's free camera in debug builds.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

using UnityEngine;


public class InputManager : MonoSingleton<InputManager>
{
	private bool mWasMouseButtonUp = true;
	private Vector3 mMouseDownPosition = new Vector3();

	// Usefull variable for the garage
	public bool m_MouseButtonClick = false;

	private List<Action>				m_BackButtonPressList = new List<Action>();

	public bool MouseButtonDown
	{
		get
		{
			return !mWasMouseButtonUp;
		}
	}

	void Update()
	{
		if (mWasMouseButtonUp)
		{
			// The position is refreshed on every idle frame, so the value kept is the one from the
			// press frame.
			mWasMouseButtonUp = !Input.GetMouseButtonDown(0);
			mMouseDownPosition = Input.mousePosition;
			m_MouseButtonClick = false;
		}
		else
		{
			mWasMouseButtonUp = Input.GetMouseButtonUp(0);

			if (mWasMouseButtonUp)
			{
				if (OnButtonReleased != null)
				{
					OnButtonReleased();
				}

				UpdateMouseTouchDectection();
			}

			// This runs on the frame after the press, once per press; if the button is also
			// released on that frame, OnButtonReleased fires first.
			if (!m_MouseButtonClick)
			{
				m_MouseButtonClick = true;

				if (OnButtonClick != null)
				{
					OnButtonClick();
				}
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_BackButtonPressList.Count == 0)
			{
				MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
			}
			else
			{
				// Only the newest handler runs, and it stays in the list.
				if (m_BackButtonPressList[m_BackButtonPressList.Count - 1] != null)
					m_BackButtonPressList[m_BackButtonPressList.Count - 1](); // pop
			}
		}
	}

	public event Action OnButtonReleased;
	public event Action OnButtonClick;
	public event Action OnBackButtonPressed { add { RegisterBackButton(value); } remove { UnregisterBackButton(value); } }

	public void RegisterBackButton(Action aAction)
	{
		// Duplicates are ignored, so a handler is stored at most once.
		if(!m_BackButtonPressList.Contains(aAction))
		{
			m_BackButtonPressList.Add(aAction);
		}
	}

	public void UnregisterBackButton(Action aAction)
	{
		if (m_BackButtonPressList.Contains(aAction))
		{
			m_BackButtonPressList.Remove(aAction);
		}
	}

	void UpdateMouseTouchDectection()
	{
		if (CheatManagerNex.IsCheatActive)
		{
			float minX = 0.8f * Screen.width;
			float minY = 0.8f * Screen.height;

			Vector3 lTemp = Input.mousePosition-mMouseDownPosition;

			// Both axes must pass 80%: at 1920x1080 that means more than 1536 px across and 864 px
			// up or down.
			if ((Mathf.Abs(lTemp.x) > minX) && (Mathf.Abs(lTemp.y) > minY))
			{
				MonoSingleton<CheatManagerNex>.Instance.ShowCheats();
			}
		}
	}

	public Camera GetCamera()
	{
		Camera lCamera = Camera.main;
		if (AppDebugIniUtility.Instance.IsDebugEnabled)
		{
			CheatScreen lCheatHScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CheatScreen].m_Screen) as CheatScreen;
			if (lCheatHScreen != null)
			{
				Camera lCam = lCheatHScreen.GetFreeCam();
				if (lCam != null)
				{
					lCamera = lCam;
				}
			}
		}
		return lCamera;
	}


    protected override void Init()
	{
	}
}
