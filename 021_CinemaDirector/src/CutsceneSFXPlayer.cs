/*
 * Loads a sound bank on wake and plays indexed cutscene sounds through the game audio manager. It
 * tracks looping sounds so that killSFX, which also runs on destroy, can fade them out and unload
 * the bank. The m_SoundBankUnLoaded flag makes loading and unloading each run once per cycle.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class CutsceneSFXPlayer : MonoBehaviour
{
	public SoundBankInfo m_SoundBankInfo;
	public CutsceneSFX[] m_CutsceneSFX;
	private bool m_SoundBankUnLoaded = true;
	private List<AudioObject> m_LoopingSFXs;

	void Awake()
	{
		Load();
	}

	public void Load()
	{
		if(m_SoundBankUnLoaded)
		{
			m_LoopingSFXs = new List<AudioObject>();
			m_SoundBankUnLoaded = false;
			// The flag is already cleared here, so an empty bank still counts as loaded, and the
			// unload path checks for emptiness again.
			if (RData.IsNullOrEmpty(m_SoundBankInfo.m_RData))
			{
				return;
			}
			
			m_SoundBankInfo.m_Category = "SFX";
			MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, null);
		}
	}

	public void PlaySFX(int aSoundIndex)
	{
		// Out-of-range indices are ignored, e.g. with three entries only 0 to 2 play.
		if (aSoundIndex > m_CutsceneSFX.Length - 1 || aSoundIndex < 0)
		{
			return;
		}
		
		AudioObject audioObj = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_CutsceneSFX[aSoundIndex].m_SoundsToPlay, 1.0f, 0.0f);
		if (audioObj != null)
		{
			audioObj.volume = 1.0f;
			audioObj.SetPlayingCompleteCallback((x) => {audioObj = null;});
			if (m_CutsceneSFX[aSoundIndex].m_IsLooping)
			{
				m_LoopingSFXs.Add(audioObj);
			}
		}
	}

	private void FadeLoops()
	{
		while(m_LoopingSFXs.Count > 0)
		{
			m_LoopingSFXs[m_LoopingSFXs.Count-1].FadeOut(0.5f);
			m_LoopingSFXs.RemoveAt(m_LoopingSFXs.Count-1);
		}
	}

	private void UnLoadSoundBank()
	{
		if(m_SoundBankUnLoaded == true) { return; }

		if (MonoSingleton<BelmeZa.AudioManager>.IsInstantiated && !RData.IsNullOrEmpty(m_SoundBankInfo.m_RData))
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
		}
		m_SoundBankUnLoaded = true;
	}

	public void killSFX()
	{
		FadeLoops();
		UnLoadSoundBank();
	}

	void OnDestroy()
	{
		killSFX();
	}
}
