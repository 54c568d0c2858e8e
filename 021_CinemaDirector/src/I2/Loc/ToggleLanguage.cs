/*
 * Three seconds after Start, and every three seconds after that, switches LocalizationManager to
 * the next language in its list, wrapping around at the end.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
	public class ToggleLanguage : MonoBehaviour 
	{
		void Start ()
		{
			Invoke ("test", 3);
		}

		void test()
		{
			List<string> languages = LocalizationManager.GetAllLanguages();
 
			int iCurrent = languages.IndexOf( LocalizationManager.CurrentLanguage );
			// An unknown current language restarts at index 0. With 3 languages and the current at
			// index 2, (2+1)%3 gives 0. An empty list returns -1, so the modulo is never reached.
			if (iCurrent < 0) iCurrent = 0;
			else
				iCurrent = (iCurrent+1) % languages.Count;

			if (languages.Count > 0)
				LocalizationManager.CurrentLanguage = languages[iCurrent];

			Invoke ("test", 3);
		}
	}
}
