/*
 * Forwards OnRemoveCallback to the linked toast's RemoveToast.
 */
using UnityEngine;

public class ToastCallback : MonoBehaviour 
{
	public GeneralToast m_GeneralToast;

	public void OnRemoveCallback()
	{
		m_GeneralToast.RemoveToast();
	}
}
