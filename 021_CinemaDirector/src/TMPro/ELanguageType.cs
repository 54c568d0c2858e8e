/*
 * Lists the language scripts: Cyrillic and Ascii.
 */
using UnityEngine;


namespace TMPro
{
    public enum ELanguageType
    {
        Cyrillic,
		Ascii
	}
}
