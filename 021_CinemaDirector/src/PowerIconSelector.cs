/*
 * Adds a selection checkmark to the base power icon: after the base refresh, the checkmark shows
 * for the selected and currently selected frames and hides for any other frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObreVik;

public class PowerIconSelector : PowerIcon {
	
	public GameObject m_SelectedCheckmark;

	protected override void Awake() {
		base.Awake();
	}
	public void SetIconAtlas(List<ImageIgloo> aPowerIconAtlas) {
	}
	protected override void RefreshIconState (string aCurrentFrame)
	{
		base.RefreshIconState (aCurrentFrame);

		if (m_SelectedCheckmark != null) {
			if (aCurrentFrame == m_FrameSelectedSprite || aCurrentFrame == m_FrameCurrentlySelectedSprite) {
				m_SelectedCheckmark.SetActive (true);
			} else {
				m_SelectedCheckmark.SetActive (false);
			}
		}
	}
}
