/*
 * Loads a sound bank on Awake and plays every listed sound once it has loaded; OnCutsceneEnd
 * unloads that bank and calls the optional end callback.
 */
using System;
using UnityEngine;

public class KnightCelebrationCutscene : MonoBehaviour
{
	public Action m_OnCutsceneEnd;
	public BelmeZa.SoundBankInfo m_SoundBankInfo;
	public string[] m_SoundNames;

	public void Awake()
	{
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, PlaySoundsOnLoad);
	}

	public void PlaySoundsOnLoad(BelmeZa.SoundBankInfo aLoadedSoundBank)
	{
		for (int i = 0; i < m_SoundNames.Length; i++)
		{
			BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(m_SoundNames[i]);
		}
	}

	public void OnCutsceneEnd()
	{
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
		if(m_OnCutsceneEnd != null)
		{
			m_OnCutsceneEnd();
		}
	}
}
