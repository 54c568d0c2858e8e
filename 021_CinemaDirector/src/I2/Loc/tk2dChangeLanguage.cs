/*
 * Sets the current language by name, either through the three fixed shortcuts or directly, and
 * ignores names LocalizationManager doesn't know.
 */
using UnityEngine;

namespace I2.Loc
{
	public class tk2dChangeLanguage : MonoBehaviour 
	{
		public void SetLanguage_English() 	{ SetLanguage("English"); }
		public void SetLanguage_French() 	{ SetLanguage("French"); }
		public void SetLanguage_Spanish() 	{ SetLanguage("Spanish"); }


		public void SetLanguage( string LangName )
		{
			if (LocalizationManager.HasLanguage(LangName))
				LocalizationManager.CurrentLanguage = LangName;
		}
	}
}
