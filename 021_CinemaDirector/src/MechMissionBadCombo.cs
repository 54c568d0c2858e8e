using BelmeZa;
using System;


public class MechMissionBadCombo : UIScreen
{
	/// <summary>
	/// Callback user clicked on close button
	/// </summary>
	public Action OnCloseRequested;

	/// <summary>
	/// The back button stays registered only while the popup is enabled, so it can't fire once the
	/// popup is hidden.
	/// </summary>
	private void OnEnable()
	{
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCloseClicked);
    }

    private void OnDisable()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClicked);
    }

    /// <summary>
    /// Clean and close the popup
    /// </summary>
    public void OnCloseClicked()
	{
		// Closing is left to whoever subscribed; with no subscriber the click does nothing.
		if (OnCloseRequested != null)
			OnCloseRequested();
	}
}
