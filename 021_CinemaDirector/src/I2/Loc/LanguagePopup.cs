/*
 * Holds a public LanguageSource reference and adds no behaviour of its own.
 */
using UnityEngine;

namespace I2.Loc
{
	public class LanguagePopup : MonoBehaviour 
	{
		public LanguageSource Source;
	}
}
