/*
 * Hides the ToolTip found on its direct parent transform.
 */
using UnityEngine;

public class ToolTipCallback : MonoBehaviour 
{
	public void OutAnimationCallback()
	{
		transform.parent.GetComponent<ToolTip>().RemovePopup();
	}
}
