/*
 * Routes the game's audio requests to the BelmeZa AudioManager singleton and adds the game's own
 * rules on top: voice-line priority and queueing, music that fades out before the next track, and
 * sound banks loaded on demand and unloaded afterwards. While a voice line plays, the music, SFX,
 * ambient, power and video categories are lowered, and they go back to the OptionsManager volumes
 * when it ends. Music changes go through shared fields: the current track, one pending target and
 * one fade coroutine, so several quick requests fold into a single change. Cutscene events arrive
 * as strings, are parsed into a category and a name, and the SFX they start are tracked until the
 * cutscene finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Singleton that also serves as the audio interface for cutscenes. Most methods read player
/// volumes from OptionsManager at call time, so option changes are picked up on the next duck or
/// restore.
/// </summary>
public class GameAudioManager : MonoSingleton<GameAudioManager>, ExternalAudioInterface
{
	/// <summary>
	/// Suffix added to a power's ID to form the name of its callout line. For example, an ID "Fire"
	/// gives "Fire_NAME_VO".
	/// </summary>
	private const string POWER_SUFFIX = "_NAME_VO";
	/// <summary>
	/// Suffix added to a power's ID to form the name of the enemy's forbidden-power line.
	/// </summary>
	private const string FORBIDDENPOWER_SUFFIX = "_ENEMY_VO";
	
	public Action OnPowerSfxMuted;
	
	public AudioListener m_AudioListener;
	
	[HideInInspector]
	public Transform m_AudioListenerTarget;
	
	// Default speed for music (global)
	private const float DEFAULT_MUSIC_SPEED = 1f;
	
	/// <summary>
	/// The one voice line treated as current. Its stored name lets later checks tell whether the
	/// object still holds the sound it was recorded with.
	/// </summary>
	private PlayingVO m_PlayingVO;
	
	/// <summary>
	/// Last knight random quote started. It is stopped before the next one, so two quotes never
	/// overlap.
	/// </summary>
	private AudioObject m_CurrentRandomVOPlayed;
	
	private AudioObject m_MusicPlaying;
	private Coroutine m_MusicFadeCoroutine;
	/// <summary>
	/// Track that PlayNextMusicWhenFinishFading starts once the fade ends. It is overwritten by
	/// each new request, and NONE means nothing is pending.
	/// </summary>
	private PlayingMusic m_TargetMusic;
	
	private AudioObject m_AmbientSoundPlaying;
	
	private Coroutine m_SoundBossIntroCoroutine;
	
	/// <summary>
	/// Factor applied to the player's volumes while ducking for VO. For example, a music volume of
	/// 0.8 becomes 0.4.
	/// </summary>
	public float m_VolumeMultiplierForVO = 0.5f;
	
	public float m_KnightQuotePercentWhenEnemyDies = 0.05f;
	
	/// <summary>
	/// Tracks whose bank load is already under way, so a repeated request for the same track does
	/// not start a second load.
	/// </summary>
	private EMusic m_MusicToPlay = EMusic.NONE;
	private EMusic m_MusicWithIntroToPlay = EMusic.NONE;
	/// <summary>
	/// Names of SecondaryQueued lines waiting for the current SecondaryQueued line to finish,
	/// played first in, first out.
	/// </summary>
	private List<string> m_SecondaryQueue = new List<string>();
	
	/// <summary>
	/// Music banks loaded by this class, oldest first. All but the newest are unloaded after each
	/// load.
	/// </summary>
	private List<RData> m_MusicSoundBankLoaded = new List<RData>();
	// One entry per VO line playing from a bank loaded for it, so the bank outlives all its lines.
	private List<RData> m_VOSoundBankInUse = new List<RData>();

	private EAmbientSounds m_EAmbientSoundPlaying = EAmbientSounds.NONE;
	
	public float m_MusicFadeOutTime = 1f;
	
	protected override void Init()
	{
	}
	
	/// <summary>
	/// Each frame, moves the listener onto the explicit target, or onto the main camera if there is
	/// none, so 3D sounds are heard from there. With neither, the listener stays where it was.
	/// </summary>
	void Update()
	{
		if (m_AudioListener != null)
		{
			if (m_AudioListenerTarget != null)
			{
				m_AudioListener.transform.position = m_AudioListenerTarget.position;
				m_AudioListener.transform.rotation = m_AudioListenerTarget.rotation;
			}
			else if (Camera.main != null)
			{
				m_AudioListener.transform.position = Camera.main.transform.position;
				m_AudioListener.transform.rotation = Camera.main.transform.rotation;
			}
		}
	}
		
	#region Cutscene SFX
	/// <summary>
	/// Markers that bracket the values in a cutscene event string, for example
	/// "SoundType=SFX#SoundType SoundEvent=Door#SoundEvent".
	/// </summary>
	private const string SOUND_EVENT_TYPE = "SoundType=";
	private const string SOUND_EVENT_TYPE_END = "#SoundType";
	private const string SOUND_EVENT = "SoundEvent=";
	private const string SOUND_EVENT_END = "#SoundEvent";
	private List<AudioObject> m_CurrentCutsceneAudioObjects = new List<AudioObject>();
	/// <summary>
	/// Plays the sound named in a cutscene event. SFX objects are kept so ClearAllCutsceneSFX can
	/// stop them, and a null result is stored too because the clear step skips nulls. VO lines go
	/// through the dialog priority rules and are not tracked here, and any other category is
	/// ignored.
	/// </summary>
	public void PlaySound(string aSoundEvent, Transform aSoundTransform)
	{
		SoundCategory soundType = ParseSoundEventForSoundType(aSoundEvent);
		string soundName = ParseSoundEventForSoundName(aSoundEvent);
		
		if (string.IsNullOrEmpty(soundName))
		{
			return;
		}

		switch (soundType)
		{
		case (SoundCategory.SFX):
			m_CurrentCutsceneAudioObjects.Add(Play2DSound(soundName));
			break;
		case (SoundCategory.VO):
			PlayVO(soundName, VOType.DialogVO);
			break;
		default:
			break;
		}
	}
	
	public void PauseSound(string aSoundEvent, Transform aSoundTransform)
	{
		
	}
	
	public void ResumeSound(string aSoundEvent, Transform aSoundTransform)
	{
		
	}
	
	public void StopSound(string aSoundEvent, Transform aSoundTransform)
	{
		
	}
	
	private string ParseSoundEventForSoundName(string aSoundEvent)
	{
		if (string.IsNullOrEmpty(aSoundEvent))
		{
			return string.Empty;
		}
		
		return GetSubstringByString(SOUND_EVENT, SOUND_EVENT_END, aSoundEvent);
	}
	
	private SoundCategory ParseSoundEventForSoundType(string aSoundEvent)
	{
		if(string.IsNullOrEmpty(aSoundEvent))
		{
			return SoundCategory.NONE;
		}
				
		string s = GetSubstringByString(SOUND_EVENT_TYPE, SOUND_EVENT_TYPE_END, aSoundEvent);
		
		// The text between the markers must be the name of a SoundCategory member, because
		// Enum.Parse throws otherwise.
		return (SoundCategory) Enum.Parse(typeof(SoundCategory), s);
	}
	
	/// <summary>
	/// Returns the text after the first aFrom and before the last aTo. For
	/// "SoundType=SFX#SoundType": start is 0 + 10 = 10, end is 13, and Substring(10, 3) gives
	/// "SFX".
	/// </summary>
	private string GetSubstringByString(string aFrom, string aTo, string aString)
	{
		int start = aString.IndexOf(aFrom) + aFrom.Length;
        int end = aString.LastIndexOf(aTo);
        return aString.Substring(start, end - start);
	}
	
	/// <summary>
	/// Stops every tracked cutscene SFX and empties the list. It removes itself from the finish
	/// event first, so one subscription clears only once.
	/// </summary>
	public void ClearAllCutsceneSFX(CutsceneLoader aCutsceneLoader)
	{
		if (aCutsceneLoader != null)
		{
			aCutsceneLoader.m_OnCutsceneFinished -= ClearAllCutsceneSFX;
		}
		
		// Goes backwards so that RemoveAt does not shift the entries still to be visited.
		for (int i = m_CurrentCutsceneAudioObjects.Count - 1; i > -1 ; --i)
		{
			if (m_CurrentCutsceneAudioObjects[i] != null)
			{
				m_CurrentCutsceneAudioObjects[i].Stop();
			}
			
			m_CurrentCutsceneAudioObjects[i] = null;
			m_CurrentCutsceneAudioObjects.RemoveAt(i);
		}
	}
	#endregion
	
	#region VO	
	/// <summary>
	/// Starts a voice line under priority rules and returns its object, or null if it was refused
	/// or failed to play.
	/// </summary>
	public AudioObject PlayVO(string aVOName, VOType aVOType)
	{
		// Only a live line counts as current: its object exists, still carries the recorded name
		// and is playing. Otherwise the new line plays at once.
		if (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.name == m_PlayingVO.m_AudioObjectName && m_PlayingVO.m_AudioObject.IsPlaying())
		{
			// A playing dialog line can only be interrupted by another dialog line. Any other type
			// is dropped, not queued.
			if (m_PlayingVO.m_VOType == VOType.DialogVO && aVOType != VOType.DialogVO)
			{
				return null;
			}
			else if (aVOType == VOType.SecondaryQueued)
			{
				if (m_PlayingVO.m_VOType == VOType.SecondaryQueued)
				{
					m_SecondaryQueue.Add(aVOName);
				}
				
				return null;
			}
			else
			{
				// Every other case replaces the current line after a 0.1 second fade.
				m_PlayingVO.m_AudioObject.FadeOut(0.1f);
			}
		}

		AudioObject audioObj = Play2DSound(aVOName);
		
		if (audioObj != null)
		{
			m_PlayingVO.m_AudioObject = audioObj;
			m_PlayingVO.m_AudioObjectName = m_PlayingVO.m_AudioObject.name;
			m_PlayingVO.m_VOType = aVOType;
			
			// Secondary and quote lines leave the queue and the volumes alone. Every other type
			// clears pending secondaries and ducks the other categories. AMBIENT, POWER_SFX and
			// VIDEO are all scaled from the SFX option, and VO itself is not ducked.
			if (aVOType != VOType.SecondaryQueued && aVOType != VOType.QuoteVO)
			{
				m_SecondaryQueue.Clear();
				
				MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), MonoSingleton<OptionsManager>.Instance.Options.MusicVolume * m_VolumeMultiplierForVO);
				MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume * m_VolumeMultiplierForVO);
				MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume * m_VolumeMultiplierForVO);
				MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume * m_VolumeMultiplierForVO);
				MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume * m_VolumeMultiplierForVO);
			}
			
			// One watcher is started per successful line. Each watcher polls the shared
			// m_PlayingVO, not the object it began with.
			StartCoroutine(CheckVOFinished());

			return m_PlayingVO.m_AudioObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Cuts the current line with a 0.5 second fade and restores full category volumes. It does
	/// nothing if no line is playing, and the secondary queue is left as it is.
	/// </summary>
	public void StopVO()
	{
		if (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.IsPlaying())
		{
			m_PlayingVO.m_AudioObject.FadeOut(0.5f);
			m_PlayingVO.m_AudioObject = null;
			m_PlayingVO.m_AudioObjectName = string.Empty;
			
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), MonoSingleton<OptionsManager>.Instance.Options.MusicVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);			
		}
	}
	
	/// <summary>
	/// Waits until the current line is no longer live, then forgets it and restores volumes, unless
	/// a video is playing. It then starts the next queued secondary line, which passes the priority
	/// check because the current line was just cleared.
	/// </summary>
	private IEnumerator CheckVOFinished()
	{
		while (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.name == m_PlayingVO.m_AudioObjectName && m_PlayingVO.m_AudioObject.IsPlaying())
		{
			yield return null;
		}
		
		m_PlayingVO.m_AudioObject = null;
		m_PlayingVO.m_AudioObjectName = string.Empty;
		
		if (!MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), MonoSingleton<OptionsManager>.Instance.Options.MusicVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
			MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
		}
		
		if (m_SecondaryQueue.Count > 0)
		{
			string soundToPlay = m_SecondaryQueue[0];
			m_SecondaryQueue.RemoveAt(0);
			PlayVO(soundToPlay, VOType.SecondaryQueued);
		}
	}
	
	/// <summary>
	/// Plays a VO line whose bank may need loading first. The bank is released once the line ends.
	/// </summary>
	public void PlayVOAsync(string aVOName, VOType aVOType, RData aSoundBankToLoad)
	{
		StartCoroutine(LoadAsyncSoundBank(aVOName, aVOType, aSoundBankToLoad));
	}
	
	private IEnumerator LoadAsyncSoundBank(string aVOName, VOType aVOType, RData aSoundBankToLoad)
	{
		if (!RData.IsNullOrEmpty(aSoundBankToLoad) && !string.IsNullOrEmpty(aVOName))
		{
			// Only loads when needed. After the wait, the bank is assumed ready for PlayVO.
			if (!MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(aSoundBankToLoad))
			{
				SoundBankInfo info = new SoundBankInfo(aSoundBankToLoad, SoundCategory.VO.ToString());
				yield return MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(info);				
			}
			
			AudioObject voAudioObject = PlayVO(aVOName, aVOType);
			
			if (voAudioObject != null)
			{
				// Adds one in-use entry per line, so a bank shared by overlapping lines stays
				// loaded until its last line ends.
				m_VOSoundBankInUse.Add(aSoundBankToLoad);
				StartCoroutine(UnloadAsyncSoundBank(voAudioObject, aSoundBankToLoad));				
			}
			else
			{
				// A refused line does not hold the bank, so it is unloaded at once.
				MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(aSoundBankToLoad);
			}
		}
	}
	
	private IEnumerator UnloadAsyncSoundBank(AudioObject aAudioObject, RData aSoundBankToUnload)
	{
		// The bank stays loaded until the VO stops or its object is destroyed, and while another
		// line from it still plays.
		while (aAudioObject != null && aAudioObject.IsPlaying())
		{
			yield return null;
		}

		// Removes one entry only. The bank is unloaded when no other line still counts on it.
		m_VOSoundBankInUse.Remove(aSoundBankToUnload);
		if (!RData.IsNullOrEmpty(aSoundBankToUnload) && !m_VOSoundBankInUse.Contains(aSoundBankToUnload))
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(aSoundBankToUnload);
		}
	}
	
	/// <summary>
	/// Plays "&lt;knight type&gt;RandomQuote" as a SecondaryQueued line, using the given type or
	/// else the controlled knight's. With no controlled knight, nothing plays. If another secondary
	/// line is playing, the quote is queued and null is stored as the current quote.
	/// </summary>
	public void PlayKnightRandomQuote(EKnightType aKnightType = EKnightType.None)
	{
		if (m_CurrentRandomVOPlayed != null && m_CurrentRandomVOPlayed.IsPlaying())
		{
			m_CurrentRandomVOPlayed.Stop();
		}
		
		if (aKnightType != EKnightType.None)
		{
			m_CurrentRandomVOPlayed = PlayVO(aKnightType + "RandomQuote", VOType.SecondaryQueued);
		}
		else
		{
			KnightController currentKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			
			if (currentKnight != null)
			{
				m_CurrentRandomVOPlayed = PlayVO(currentKnight.GetKnightType() + "RandomQuote", VOType.SecondaryQueued);
			}
		}
	}
	
	/// <summary>
	/// Plays the power's callout from a bank assumed to be loaded already.
	/// PlayPowerCalloutSoundASynch loads the bank first.
	/// </summary>
	public AudioObject PlayPowerCalloutSound(EPower aPower)
	{
		return PlayVO(PowerUtil.GetPowerData(aPower).PowerID + POWER_SUFFIX, VOType.PowerVO);
	}
	
	public void PlayPowerCalloutSoundASynch(EPower aPower)
	{
		GenericPowerData powerData = EPowerMap.GetPowerData(aPower);
		RData powerVOSoundBank = PowerUtil.GetPowerVOSoundBank(powerData);
		string soundName = PowerUtil.GetPowerData(aPower).PowerID + POWER_SUFFIX;
		
		PlayVOAsync(soundName, VOType.PowerVO, powerVOSoundBank);
	}
	
	/// <summary>
	/// Like PlayPowerCalloutSoundASynch, but uses the enemy forbidden-power bank and the
	/// "_ENEMY_VO" name.
	/// </summary>
	public void PlayForbiddenPowerCalloutSoundASynch(EPower aPower)
	{
		GenericPowerData powerData = EPowerMap.GetPowerData(aPower);
		RData powerVOSoundBank = PowerUtil.GetForbiddenPowerEnemyVOSoundBank(powerData);
		string soundName = PowerUtil.GetPowerData(aPower).PowerID + FORBIDDENPOWER_SUFFIX;
		
		PlayVOAsync(soundName, VOType.PowerVO, powerVOSoundBank);
	}
	
	public AudioObject PlayForbiddenPowerEnemyCalloutSound(EPower aPower)
	{
		GenericPowerData powerData = PowerUtil.GetPowerData(aPower);
		return PlayVO(powerData.PowerID + FORBIDDENPOWER_SUFFIX, VOType.PowerVO);
	}
	#endregion
	
	
	#region Ambient Sound
	/// <summary>
	/// Starts a looping ambient sound, loading its bank under the AMBIENT category if needed. It
	/// does nothing for NONE, for the sound already marked as playing, or when the map has no bank.
	/// </summary>
	public void Play2DAmbientSound(EAmbientSounds aAmbientSound)
	{	
		if (aAmbientSound == EAmbientSounds.NONE || m_EAmbientSoundPlaying == aAmbientSound)
		{
			return;
		}
		
		SoundBankInfo soundBankInfo = EAmbientSoundsMap.GetValue(aAmbientSound);
		if (RData.IsNullOrEmpty(soundBankInfo.m_RData))
		{
			return;
		}

		soundBankInfo.m_Category = SoundCategory.AMBIENT.ToString();
		if (!MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(soundBankInfo))
		{
			StartCoroutine(LoadAmbientSoundBank(soundBankInfo, aAmbientSound));
			return;
		}
		
		PlayAmbientSound(aAmbientSound);
	}
	
	private IEnumerator LoadAmbientSoundBank(SoundBankInfo aSoundBankInfo, EAmbientSounds aAmbientSound)
	{
		yield return MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(aSoundBankInfo);
		
		PlayAmbientSound(aAmbientSound);
	}
	
	/// <summary>
	/// The sound's name is the enum member's name. The object is placed at the world origin.
	/// </summary>
	private void PlayAmbientSound(EAmbientSounds aAmbientSound)
	{
		m_AmbientSoundPlaying = Play2DSound(aAmbientSound.ToString());
		m_EAmbientSoundPlaying = aAmbientSound;
		m_AmbientSoundPlaying.gameObject.transform.position = Vector3.zero;
	}
	
	/// <summary>
	/// Coroutine that fades the current ambient sound out over 0.5 seconds, waits for it to stop,
	/// clears the marker so the same ambient can be started again, and unloads the bank mapped to
	/// the given sound.
	/// </summary>
	public IEnumerator StopAndUnloadAmbientSound(EAmbientSounds aAmbientSound)
	{
		if (aAmbientSound == EAmbientSounds.NONE)
		{
			yield break;
		}
		
		if (m_AmbientSoundPlaying != null)
		{
			m_AmbientSoundPlaying.Stop(0.5f);
		}
		
		while (m_AmbientSoundPlaying != null && m_AmbientSoundPlaying.IsPlaying())
		{
			yield return null;
		}
		
		m_EAmbientSoundPlaying = EAmbientSounds.NONE;
		
		SoundBankInfo soundBankInfo = EAmbientSoundsMap.GetValue(aAmbientSound);
		if (RData.IsNullOrEmpty(soundBankInfo.m_RData))
		{
			yield break;
		}
		
		if (soundBankInfo.m_RData.target != null)
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(soundBankInfo.m_RData);
		}
	}
	#endregion
	
	
	#region Music
	/// <summary>
	/// Sets pitch on the current music object only. A track started later plays at its own pitch.
	/// </summary>
	public void SetMusicSpeed(float aSpeed)
	{
		if (m_MusicPlaying != null)
		{
			m_MusicPlaying.pitch = aSpeed;
		}
	}
	
	public void SetDefaultMusicSpeed()
	{
		if (m_MusicPlaying != null)
		{
			m_MusicPlaying.pitch = DEFAULT_MUSIC_SPEED;
		}
	}
	
	/// <summary>
	/// Plays a track. If music is playing, it fades out first. If the bank is missing, the track is
	/// loaded and then played. Otherwise it starts at once as 2D, and any pending target is
	/// cleared.
	/// </summary>
	public void PlayMusic(EMusic aMusic, float aVolume = 1f)
	{
		if (aMusic == EMusic.NONE)
		{
			return;
		}
		
		if (m_MusicPlaying != null && m_MusicPlaying.IsPlaying())
		{
			FadeOutThenPlayMusic(aMusic, aVolume);
		}
		else
		{
			RData soundBank = EMusicMap.GetValue(aMusic);
			if (!MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(soundBank))
			{
				// A load for this track is already pending. Its completion will start playback.
				if (aMusic == m_MusicToPlay) return;
				m_MusicToPlay = aMusic;
				LoadSoundBankMusic(aMusic, true);
			}
			else
			{
				m_TargetMusic = new PlayingMusic(EMusic.NONE, EMusicType.NONE);
				
				m_MusicPlaying = MonoSingleton<BelmeZa.AudioManager>.Instance.PlayMusic(aMusic.ToString(), aVolume) as AudioObject;
				
				if (m_MusicPlaying != null)
				{
					UnityEngine.AudioSource source = m_MusicPlaying.GetComponent<UnityEngine.AudioSource>();
					source.spatialBlend = 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Plays "&lt;track&gt;Intro" and then the track itself. The coroutine handle lets
	/// isBossIntroSoundCoroutine and EndBossIntroCoroutine observe or cancel the sequence.
	/// </summary>
	public void PlayMusicWithIntro(EMusic aMusic, float aVolume = 1f)
	{		
		if (aMusic == EMusic.NONE)
		{
			return;
		}
		
		m_SoundBossIntroCoroutine = StartCoroutine(PlayMusicWithIntroUpdate(aMusic, aVolume));
	}
	
	private IEnumerator PlayMusicWithIntroUpdate(EMusic aMusic, float aVolume = 1f)
	{		
		if (m_MusicPlaying != null && m_MusicPlaying.IsPlaying())
		{
			FadeOutThenPlayMusic(aMusic, aVolume, EMusicType.WITH_INTRO);
		}
		else
		{
			RData soundBank = EMusicMap.GetValue(aMusic);
			if (!MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(soundBank))
			{
				if (aMusic == m_MusicWithIntroToPlay) yield break;
				m_MusicWithIntroToPlay = aMusic;
				LoadSoundBankMusic(aMusic, true, EMusicType.WITH_INTRO);
			}
			else
			{
				m_TargetMusic = new PlayingMusic(EMusic.NONE, EMusicType.NONE);
				
				m_MusicPlaying = MonoSingleton<BelmeZa.AudioManager>.Instance.PlayMusic(aMusic + "Intro", aVolume) as AudioObject;
				
				if (m_MusicPlaying != null)
				{
					UnityEngine.AudioSource source = m_MusicPlaying.GetComponent<UnityEngine.AudioSource>();
					source.spatialBlend = 0f;
					
					// Waits for the intro to end. PlayMusic then sees no music playing and starts
					// the looped track without a fade.
					while (m_MusicPlaying != null && m_MusicPlaying.IsPlaying())
					{
						yield return null;
					}
					
					PlayMusic(aMusic, aVolume);
				}
			}
		}
		
		// Cleared when the coroutine ends, on every path, so isBossIntroSoundCoroutine reports
		// false afterwards.
		m_SoundBossIntroCoroutine = null;
	}
	
	/// <summary>
	/// Requests a track change through a fade. The target is overwritten by each call, but only one
	/// fade runs at a time, so the last request wins. For example, with A playing, asking for B and
	/// then C during the fade plays only C.
	/// </summary>
	private void FadeOutThenPlayMusic(EMusic aMusic, float aVolume = 1f, EMusicType aMusicType = EMusicType.REGULAR)
	{
		// Asking for the current track while it fades cancels the change: the volume is restored,
		// the target is cleared and the fade coroutine is stopped.
		if (IsMusicPlaying(aMusic))
		{
			if (m_MusicFadeCoroutine != null)
			{
				m_MusicPlaying.FadeIn(0);
				
				m_TargetMusic = new PlayingMusic(EMusic.NONE, EMusicType.NONE);
				StopCoroutine(m_MusicFadeCoroutine);
				m_MusicFadeCoroutine = null;
			}
			return;
		}
		
		m_TargetMusic = new PlayingMusic(aMusic, aMusicType);
		
		if (m_MusicFadeCoroutine == null)
		{
			m_MusicPlaying.FadeOut(m_MusicFadeOutTime);		
			m_MusicFadeCoroutine = StartCoroutine(PlayNextMusicWhenFinishFading(aVolume));
		}
	}
	
	/// <summary>
	/// Compares only the item name with the enum name. An object that has stopped still counts
	/// until it is replaced.
	/// </summary>
	public bool IsMusicPlaying(EMusic aMusic)
	{
		return m_MusicPlaying != null && m_MusicPlaying.audioItem.Name == aMusic.ToString() ; 
	}
	
	/// <summary>
	/// After the fade, starts the target by its type. A NONE target starts nothing.
	/// </summary>
	private IEnumerator PlayNextMusicWhenFinishFading(float aVolume = 1f)
	{
		while (m_MusicPlaying != null && m_MusicPlaying.IsPlaying())
		{
			yield return null;
		}
		
		switch (m_TargetMusic.m_MusicType)
		{
			case EMusicType.REGULAR: { PlayMusic(m_TargetMusic.m_Music, aVolume); break; }			
			case EMusicType.WITH_INTRO: { PlayMusicWithIntro(m_TargetMusic.m_Music, aVolume); break; }
		}
		
		m_MusicFadeCoroutine = null;
	}
	
	private void LoadSoundBankMusic(EMusic aMusic, bool aPlayMusicAfterLoad = false, EMusicType aMusicType = EMusicType.REGULAR)
	{
		StartCoroutine(LoadSoundBankMusicCoroutine(aMusic, aPlayMusicAfterLoad, aMusicType));
	}
	
	/// <summary>
	/// Loads the track's bank in the MUSIC category, unless it is empty or already loaded. It then
	/// optionally plays the track through the regular or intro path.
	/// </summary>
	private IEnumerator LoadSoundBankMusicCoroutine(EMusic aMusic, bool aPlayMusicAfterLoad = false, EMusicType aMusicType = EMusicType.REGULAR)
	{	
		string category = SoundCategory.MUSIC.ToString();
		RData soundBankToLoad = EMusicMap.GetValue(aMusic);
		if(RData.IsNullOrEmpty(soundBankToLoad))
		{
			yield break;
		}
		
		if (!MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(soundBankToLoad))
		{
			// An unavailable bank is not loaded. The play request that follows finds it still
			// missing and returns, because the track is already marked as pending.
			if (soundBankToLoad.IsAvailable)
			{
				yield return MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(soundBankToLoad, category));
				m_MusicSoundBankLoaded.Add(soundBankToLoad);
				UnloadUnusedSoundBankMusic();
			}
			
			if (aPlayMusicAfterLoad)
			{
				switch(aMusicType)
				{
					case EMusicType.REGULAR:	{ PlayMusic(aMusic); break; }
					case EMusicType.WITH_INTRO: { PlayMusicWithIntro(aMusic); break; }
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps only the newest music bank. For example, [A, B] unloads and disposes A, leaving [B].
	/// </summary>
	private void UnloadUnusedSoundBankMusic()
	{
		while(m_MusicSoundBankLoaded.Count > 1)
		{
			RData soundBankToLoad = m_MusicSoundBankLoaded[0];
			if (!RData.IsNullOrEmpty(soundBankToLoad) && MonoSingleton<BelmeZa.AudioManager>.Instance.IsSoundBankLoaded(soundBankToLoad))
			{
				MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(soundBankToLoad);
				soundBankToLoad.Dispose();
				soundBankToLoad = null;
			}
			m_MusicSoundBankLoaded.RemoveAt(0);
		}
	}
	
	public void StopMusic(float aFade = 0f)
	{
		if (m_MusicPlaying != null)
		{
			m_MusicPlaying.Stop(aFade);
		}
	}
	
	public void PlayPreCombatSelectorMusic(EMusic aMusic)
	{
		if (!IsMusicPlaying(aMusic))
		{
			PlayMusic(aMusic);
		}
	}
	#endregion
	
	
	#region Sounds
	/// <summary>
	/// Plays a non-positional sound. aStartFadeTime is a delay before a fade-out, not a fade-in
	/// time.
	/// </summary>
	public AudioObject Play2DSound(string aSFX, float aVolume = 1f, float aStartFadeTime = 0.0f) 
	{	
		AudioObject audioObj = MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(aSFX, aVolume) as AudioObject;
		
		if (audioObj == null)
		{
			return null;
		}
		
		UnityEngine.AudioSource source = audioObj.GetComponent<UnityEngine.AudioSource>();
		
		if (aStartFadeTime > 0.0f)
		{
			StartCoroutine(FadeSoundCoroutine(audioObj, aStartFadeTime));
		}
		
		source.spatialBlend = 0f;
		
		return audioObj;
	}
	
	/// <summary>
	/// Plays a fully 3D sound with Doppler off. Its volume falls linearly from 1 unit to
	/// aMaxdistance.
	/// </summary>
	public AudioObject Play3DSound(string aSound, Vector3 aPosition, float aStartFadeTime = 0.0f, float aMaxdistance = 500f) 
	{	
		AudioObject audioObj = MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(aSound, aPosition) as AudioObject;
		
		if (audioObj == null)
		{
			return null;
		}

		UnityEngine.AudioSource source = audioObj.GetComponent<UnityEngine.AudioSource>();
		
		if (aStartFadeTime > 0.0f)
		{
			StartCoroutine(FadeSoundCoroutine(audioObj, aStartFadeTime));
		}
		
		source.spatialBlend = 1;
		source.dopplerLevel = 0.0f;
		source.maxDistance = aMaxdistance;
		source.minDistance = 1.0f;
        source.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
		
		
		return audioObj;
	}
	
	/// <summary>
	/// Same 3D settings as Play3DSound, but the library receives the transform and volume, and the
	/// maximum distance is fixed at 500.
	/// </summary>
	public AudioObject Play3DSoundWithParent(string aSound, Transform aTransform, float aVolume = 1f, float aStartFadeTime = 0.0f)
	{
		
		
		AudioObject audioObj = MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(aSound, aTransform, aVolume) as AudioObject;
		
		if (audioObj == null)
		{
			return null;
		}

		UnityEngine.AudioSource source = audioObj.GetComponent<UnityEngine.AudioSource>();
		
		if (aStartFadeTime > 0.0f)
		{
			StartCoroutine(FadeSoundCoroutine(audioObj, aStartFadeTime));
		}

		source.spatialBlend = 1;
		source.dopplerLevel = 0.0f;
		source.maxDistance = 500f;
		source.minDistance = 1.0f;
        source.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
		
		
		return audioObj;
	}
	
	public void StopSounds(string[] a_SoundLinkageList)
	{
		if (a_SoundLinkageList == null)
		{
			return;
		}
		
		for (int i = 0, count = a_SoundLinkageList.Length; i < count; ++i)
		{
			StopSound(a_SoundLinkageList[i]);
		}		
	}
	
	public void StopSound(string a_SoundLinkage)
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound(a_SoundLinkage);
	}
	
	public void FadeSound(AudioObject aAudioObject, float aDelay = 0f)
	{
		StartCoroutine(FadeSoundCoroutine(aAudioObject, aDelay));
	}
	
	/// <summary>
	/// After the delay, lowers volume by the frame time each frame, so a volume of 1 reaches 0 in
	/// about one second. The sound is then stopped, and a destroyed object ends the loop early.
	/// </summary>
	private IEnumerator FadeSoundCoroutine(AudioObject aAudioObj, float aDelay = 0f)
	{
		yield return new WaitForSeconds(aDelay);
		
		while (aAudioObj != null && aAudioObj.volume > 0)
		{
			aAudioObj.volume -= Time.deltaTime;
			yield return null;
		}	
		
		if (aAudioObj != null)
		{
			aAudioObj.Stop();
		}
	}
	
	public float GetCategoryVolume(SoundCategory a_SoundCategory)
	{
		return MonoSingleton<BelmeZa.AudioManager>.Instance.GetCategoryVolume(a_SoundCategory.ToString());
	}
	
	public void PausePowerSounds()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), 0);
	}
	
	/// <summary>
	/// Restores the SFX option volume with no VO ducking applied.
	/// </summary>
	public void ResumePowerSounds()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
	}
	#endregion

	/// <summary>
	/// Mutes every category, VO included. UnPauseAudio brings them back, with VO restored from the
	/// SFX option.
	/// </summary>
	public void PauseAudio()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), 0);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), 0);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), 0);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), 0);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), 0);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), 0);
	}
	
	public void UnPauseAudio()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), MonoSingleton<OptionsManager>.Instance.Options.MusicVolume);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.POWER_SFX.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VO.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.AMBIENT.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
		MonoSingleton<BelmeZa.AudioManager>.Instance.SetCategoryVolume(SoundCategory.VIDEO.ToString(), MonoSingleton<OptionsManager>.Instance.Options.SFXVolume);
	}
	
	public bool isBossIntroSoundCoroutine()
	{
		return !(m_SoundBossIntroCoroutine == null);
	}
	
	public void EndBossIntroCoroutine()
	{
		StopCoroutine(m_SoundBossIntroCoroutine);
		m_SoundBossIntroCoroutine = null;
	}
	
	/// <summary>
	/// Names of the world map's sound effects.
	/// </summary>
	public static class eGameSFX
	{
		public const string Birds = "Birds";
		public const string Boulder = "Boulder";
		public const string Bending_House = "Bending_House";
		public const string Shrinking_House = "Shrinking_House";
		public const string Bending_Tree = "Bending_Tree";
		public const string Releasing_Tree = "Releasing_Tree";
	}

	/// <summary>
	/// Pending music change: which track to play, and whether it starts through its intro.
	/// </summary>
	private struct PlayingMusic
	{
		public EMusic m_Music;
		public EMusicType m_MusicType;
		
		public PlayingMusic(EMusic aMusic, EMusicType aMusicType)
		{
			m_Music = aMusic;
			m_MusicType = aMusicType;	
		}
	}
	
	/// <summary>
	/// Snapshot of the current voice line. The object's name is kept so a changed object is not
	/// mistaken for the same line.
	/// </summary>
	struct PlayingVO
	{
		public VOType m_VOType;
		public AudioObject m_AudioObject;
		public string m_AudioObjectName;
	}
	
	/// <summary>
	/// How a pending track starts. NONE means no change is pending.
	/// </summary>
	private enum EMusicType
	{
		NONE,
		REGULAR,
		WITH_INTRO
	}
}
