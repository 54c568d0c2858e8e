/*
 * Ties a popup button id to its button and label.
 */
using UnityEngine;


public class GenericPopupButton : BelmeZa.UnityBehaviour
{
	public GenericPopupInfo.EButtonId m_Id;
	public ButtonIgloo m_Button = null;
	public TMPro.TextMeshProUGUI m_ButtonText = null;

	/// <summary>
	/// Editor context-menu helper that fills m_Button from this object.
	/// </summary>
	[ContextMenu("GetButtonIgloo")]
	public void GetButtonIgloo()
	{
		m_Button = GetComponent<ButtonIgloo>();
	}
}
