using BelmeZa;
using UnityEngine;

/// <summary>
/// The cheat screen holding the cheat section panels. While its free camera panel is open, that
/// panel's camera stands in for the main camera.
/// </summary>
public class CheatScreen : UIScreen
{
	/// <summary>
	/// The free camera of the open free camera panel, or null when that panel is closed.
	/// </summary>
	public Camera GetFreeCam()
	{
		FreeCamCheatsPanel lPanel = GetComponentInChildren<FreeCamCheatsPanel>();
		return lPanel != null && lPanel.m_Camera.activeInHierarchy ? lPanel.m_Camera.GetComponent<Camera>() : null;
	}
}
