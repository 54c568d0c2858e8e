/*
 * Serializable wrapper for a localization term key; reading Text fetches that term's translation
 * from I2 LocalizationManager each time.
 */
using I2.Loc;
using System;
using UnityEngine;

[Serializable]
public class LocalizationID
{
	public string m_TextID;

	public LocalizationID()
	{
		m_TextID = string.Empty;
	}

	public LocalizationID(string a_TextID)
	{
		m_TextID = a_TextID;
	}

	public string Text { get { return LocalizationManager.GetTermTranslation(m_TextID, false, 0); } }
}
