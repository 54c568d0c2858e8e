/*
 * On an OnClick message, switches to the language named in Language, ignoring names the manager
 * does not have.
 */
using UnityEngine;

namespace I2.Loc
{
	public class dfSetLanguage : MonoBehaviour 
	{
		public string Language;

		void OnClick()
		{
			if (LocalizationManager.HasLanguage(Language))
				LocalizationManager.CurrentLanguage = Language;
		}
	}
}
