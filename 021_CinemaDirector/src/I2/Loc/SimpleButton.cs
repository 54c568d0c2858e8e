/*
 * On mouse release, sends OnClick to this object's components, with no error if none of them
 * handles it.
 */
using UnityEngine;

namespace I2.Loc
{
	public class SimpleButton : MonoBehaviour 
	{
		public void OnMouseUp()
		{
			SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
