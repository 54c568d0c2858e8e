/*
 * Replaces the {PLAYER_COLOR} placeholder in Localize.MainTranslation with the translation of the
 * Color/Red term, and leaves empty translations alone.
 */
using UnityEngine;

namespace I2.Loc
{
	public class CallbackNotification : MonoBehaviour 
	{
		public void OnModifyLocalization ()
 		{
			if (string.IsNullOrEmpty(Localize.MainTranslation))
				return;

			string colorCode = LocalizationManager.GetTermTranslation("Color/Red");

			Localize.MainTranslation = Localize.MainTranslation.Replace("{PLAYER_COLOR}", colorCode);
		}
	}
}
