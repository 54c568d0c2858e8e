using System;
using BelmeZa;

/// <summary>
/// Class that will configure the SFX Sound bank. This simple class serves as an easy interface to the FMOD for Unity sound bank system
/// </summary>
[Serializable]
public class SoundbankSFX
{
	/// <summary>
	/// Stores the path to the current sound bank.
	/// </summary>
	public string m_SFXSoundBankPath;

	/// <summary>
	/// Stores the sound bank GUID.
	/// </summary>
	public string m_SFXSoundBankGUID;

	/// <summary>
	/// Gets the presently Gets the sound bank path locale. SoundBankPath must contain the club string format for the default path with "en-US" and must reutrn a RData pointing to the correct language sound bank
	/// </summary>
	/// <returns>aRData with the correct path for the current language.</returns>
	public RData LocalizedSoundBank 
	{
		get 
		{
			RData localizedRData = null;
			// An empty or null path gives null rather than an exception from GetLocalizedRData.
			if (!String.IsNullOrEmpty(m_SFXSoundBankPath))
			{
				// SFX banks are not language-specific, so the path is used as is with no "en-US"
				// substitution.
				string LocalizedPath = m_SFXSoundBankPath;
				localizedRData = SoundBankVO.GetLocalizedRData(LocalizedPath);
			}
			return localizedRData;
		}
	}
}
