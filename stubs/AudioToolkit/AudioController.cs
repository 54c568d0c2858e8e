// Audio toolkit stand-in: AudioController, a sound bank (categories of named items) with a volume applied to every
// sound it plays; the banks in the scene together answer play requests by item name. Nothing is heard: a change of
// a bank's volume and each sound started are written to the console.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	private static readonly List<AudioController> s_Banks = new List<AudioController>();

	public AudioCategory[] AudioCategories = new AudioCategory[0];
	private float m_Volume = 1f;

	public float Volume
	{
		get { return m_Volume; }
		set
		{
			if (value != m_Volume)
			{
				Console.WriteLine("Audio: bank " + name + " volume " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			m_Volume = value;
		}
	}

	private void Awake()
	{
		s_Banks.Add(this);
	}

	private void OnDestroy()
	{
		s_Banks.Remove(this);
	}

	public static AudioObject Play(string aAudioID, Vector3 aWorldPosition, Transform aParent, float aVolume, float aDelay, float aStartTime)
	{
		return Play(aAudioID, aWorldPosition, aParent, aVolume, aStartTime, s => s.PlayDelayed(aDelay));
	}

	public static AudioObject PlayScheduled(string aAudioID, double aDspTime, Vector3 aWorldPosition, Transform aParent, float aVolume, float aStartTime)
	{
		return Play(aAudioID, aWorldPosition, aParent, aVolume, aStartTime, s => s.PlayScheduled(aDspTime));
	}

	/// <summary>
	/// The first bank holding the item plays it; null (with a warning) when no bank holds it.
	/// </summary>
	private static AudioObject Play(string aAudioID, Vector3 aWorldPosition, Transform aParent, float aVolume, float aStartTime, Action<AudioSource> aStart)
	{
		foreach (AudioController lBank in s_Banks)
			foreach (AudioCategory lCategory in lBank.AudioCategories)
				foreach (AudioItem lItem in lCategory.AudioItems)
					if (lItem.Name == aAudioID)
						return AudioObject.Create(lBank, lItem, aWorldPosition, aParent, aVolume, aStartTime, aStart);
		Debug.LogWarning("Audio item not found: " + aAudioID);
		return null;
	}
}
