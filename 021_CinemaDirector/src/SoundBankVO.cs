using System;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Class that will configure the SFX Sound bank. This simple class serves as an easy interface to the FMOD for Unity sound bank system
/// </summary>
[Serializable]
public class SoundBankVO
{
	/// <summary>
	/// Stores the path to the current sound bank.
	/// </summary>
	public string m_SoundBankPath;

	/// <summary>
	/// Stores the sound bank GUID.
	/// </summary>
	public string m_SoundBankGUID;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SoundBankVO"/> class.
	/// </summary>
	public SoundBankVO()
	{
		
	}

	/// <summary>
	/// Gets the presently Gets the sound bank path locale. SoundBankPath must contain the club string format for the default path with "en-US" and must reutrn a RData pointing to the correct language sound bank
	/// </summary>
	/// <returns>a RData with the correct path for the current language.</returns>
	public RData LocalizedSoundBank
	{
		get 
		{
			RData localizedRData = null;
			if (!String.IsNullOrEmpty(m_SoundBankPath))
			{
				// Every "en-US" in the path is replaced, so the folder and the file name both
				// switch to the current language code.
				string LocalizedPath = m_SoundBankPath.Replace("en-US", I2.Loc.LocalizationManager.CurrentLanguageCodeVO);
				localizedRData = GetLocalizedRData(LocalizedPath);
			}
			return localizedRData;
		}
	}

	/// <summary>
	/// Gets the localized sound bank RData considering a sound bank path in club format. Example "Assets/Resources/4_Audio/SoundBanks/Voices_en-US/vo_Combat_en-US.prefab"
	/// </summary>
	/// <param name="aSoundBankPath">The path of the sound bank to get the RData.</param>
	/// <returns>The Rdata of the sound bank.</returns>
	public static RData GetLocalizedRData(string aSoundBankPath)
	{
		// Takes a path like
		// "Assets/Resources/4_Audio/SoundBanks/Voices_en-US/vo_Combat_en-US.prefab" and yields
		// folder "4_Audio/SoundBanks/Voices_en-US" and name "vo_Combat_en-US".
		aSoundBankPath = aSoundBankPath.Replace("Assets/Resources/", string.Empty);
		aSoundBankPath = aSoundBankPath.Replace(".prefab", string.Empty);
		// With no '/' the index is -1: the whole string becomes the file name and Remove(-1)
		// throws.
		int LaststrIndexOf = aSoundBankPath.LastIndexOf('/');
		string fileName = aSoundBankPath.Substring(LaststrIndexOf + 1);
		aSoundBankPath = aSoundBankPath.Remove(LaststrIndexOf);
		// The asset is loaded as a GameObject because the bank is stored as a prefab.
		return new RData(aSoundBankPath, fileName, typeof(UnityEngine.GameObject));
	}

	/// <summary>
	/// Gets the specific localized sound bank. SoundBankPath must contain the club string format for the default path with "en-US" and must reutrn a RData pointing to the correct language sound bank
	/// </summary>
	/// <returns>a RData with the correct path for the current language.</returns>
	public RData GetSpecificLocalizedSoundBank(string aLanguageCode)
	{
        RData localizedRData = null;
		if (!String.IsNullOrEmpty(m_SoundBankPath))
		{
			// Same substitution as LocalizedSoundBank, but with a caller-given code instead of the
			// current language.
			string LocalizedPath = m_SoundBankPath.Replace("en-US", aLanguageCode);
            localizedRData = GetLocalizedRData(LocalizedPath);
		}
		return localizedRData;
	}
}
