/*
 * Popup whose info is a single Action, kept as the close event; hiding unregisters the back
 * button, fires that event, then hides the widget.
 */
using System;
using BelmeZa;
using UnityEngine;

public class ChallengeContextPopup : UIScreen
{
	public event Action OnPopupClosed;

	public override void InitInfos(object aInfos)
	{
		base.InitInfos(aInfos);
		if (aInfos != null)
		{
			// Assignment replaces any handlers already added to the event.
			OnPopupClosed = (Action)aInfos;
		}
	}

	private void Start()
	{
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
	}

	private void OnBackButtonPressed()
	{
		Hide();
	}

	public void Hide()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
		// The close event fires before the widget screen is hidden.
		if (this.OnPopupClosed != null)
		{
			this.OnPopupClosed();
		}
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	private void Destroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
	}
}
