// Audio toolkit stand-in: AudioObject, one sound played through an AudioSource on its own object. The volume set on
// the source is item x bank x script volume x fade; fades, pause and the end of play are real, and the object is
// destroyed when the sound ends or is stopped (after its complete callback).
using System;
using BelmeZa;
using UnityEngine;

public class AudioObject : MonoBehaviour, IAudioObject
{
	private AudioController m_Bank;
	private AudioItem m_Item;
	private AudioSource m_Source;
	private float m_Volume = 1f;
	private float m_Fade = 1f;
	private float m_FadeTarget = 1f;
	private float m_FadeSpeed;
	private bool m_Paused;
	private bool m_PauseAfterFade;
	private bool m_StopAfterFade;
	private bool m_Stopped;
	private Action<IAudioObject> m_OnComplete;

	internal static AudioObject Create(AudioController aBank, AudioItem aItem, Vector3 aWorldPosition, Transform aParent, float aVolume, float aStartTime, Action<AudioSource> aStart)
	{
		GameObject lGo = new GameObject("AudioObject:" + aItem.Name);
		lGo.transform.SetParent(aParent, false);
		lGo.transform.position = aWorldPosition;
		AudioSource lSource = lGo.AddComponent<AudioSource>();
		lSource.clip = aItem.Clip;
		lSource.loop = aItem.Loop;
		lSource.time = aStartTime;
		AudioObject lObject = lGo.AddComponent<AudioObject>();
		lObject.m_Bank = aBank;
		lObject.m_Item = aItem;
		lObject.m_Source = lSource;
		lObject.volume = aVolume;
		aStart(lSource);
		// Prints each play to the console, which the real toolkit's AudioObject does not do.
		Console.WriteLine("Audio: play " + aItem.Name + " (bank " + aBank.name + ")");
		return lObject;
	}

	public AudioController bank { get { return m_Bank; } }
	public AudioItem audioItem { get { return m_Item; } }
	public string audioID { get { return m_Item.Name; } }
	public string SoundName { get { return audioID; } }
	public float clipLength { get { return m_Source.clip != null ? m_Source.clip.length : 0f; } }
	public float pitch { get { return m_Source.pitch; } set { m_Source.pitch = value; } }
	public float volume { get { return m_Volume; } set { m_Volume = value; Apply(); } }
	public float Volume { get { return volume; } set { volume = value; } }
	public bool StopAfterFadeOut { get; set; } = true;

	private void Apply()
	{
		m_Source.volume = m_Item.Volume * m_Bank.Volume * m_Volume * m_Fade;
	}

	private void Update()
	{
		if (m_FadeSpeed != 0f)
		{
			m_Fade = Mathf.MoveTowards(m_Fade, m_FadeTarget, m_FadeSpeed * Time.unscaledDeltaTime);
			if (m_Fade == m_FadeTarget)
			{
				EndFade();
			}
		}
		Apply();
		if (!m_Paused && !m_Stopped && !m_Source.isPlaying)
		{
			Stop();
		}
	}

	private void Fade(float aTarget, float aDuration)
	{
		m_FadeTarget = aTarget;
		m_FadeSpeed = aDuration > 0f ? Mathf.Abs(aTarget - m_Fade) / aDuration : 0f;
		if (m_FadeSpeed == 0f)
		{
			m_Fade = aTarget;
			EndFade();
		}
	}

	private void EndFade()
	{
		m_FadeSpeed = 0f;
		if (m_Fade > 0f)
		{
			return;
		}
		if (m_PauseAfterFade)
		{
			m_PauseAfterFade = false;
			m_Source.Pause();
		}
		else if (m_StopAfterFade || StopAfterFadeOut)
		{
			Stop();
		}
	}

	public void SetPlayingCompleteCallback(Action<IAudioObject> aCallback)
	{
		m_OnComplete = aCallback;
	}

	public void FadeIn(float aDuration)
	{
		m_Fade = 0f;
		Fade(1f, aDuration);
	}

	public void FadeOut(float aDuration)
	{
		Fade(0f, aDuration);
	}

	public void Pause()
	{
		Pause(0f);
	}

	public void Pause(float aFadeOut)
	{
		m_Paused = true;
		m_PauseAfterFade = true;
		Fade(0f, aFadeOut);
	}

	public void UnPause()
	{
		UnPause(0f);
	}

	public void UnPause(float aFadeIn)
	{
		if (!m_Paused)
		{
			return;
		}
		m_Paused = m_PauseAfterFade = false;
		m_Source.UnPause();
		FadeIn(aFadeIn);
	}

	public bool IsPaused(bool aIncludeFadeOut = true)
	{
		return m_Paused && (aIncludeFadeOut || !m_PauseAfterFade);
	}

	public bool IsPlaying()
	{
		return !m_Stopped && m_Source.isPlaying;
	}

	public void Stop()
	{
		if (m_Stopped)
		{
			return;
		}
		m_Stopped = true;
		m_Source.Stop();
		if (m_OnComplete != null)
		{
			m_OnComplete(this);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// A fade of zero or less stops at once.
	/// </summary>
	public void Stop(float aFadeOut)
	{
		m_StopAfterFade = true;
		Fade(0f, aFadeOut);
	}

	public void StopScheduled(double aDspTime)
	{
		m_Source.SetScheduledEndTime(aDspTime);
	}

	public void Dispose()
	{
		Stop();
	}
}
