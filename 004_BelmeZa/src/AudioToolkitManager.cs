/*
 * Only the current music is tracked, in m_Music. Other sounds are found each time by scanning the
 * active AudioObject instances in the scene. Name-based calls match audioID. Bank-based calls
 * match the AudioController that GetSoundBank returns for the RData. The volume calls use the
 * global listener volume.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// The AudioManager over the audio toolkit: a sound bank is a prefab carrying an AudioController,
	/// a sound plays as an AudioObject, and one music plays at a time. The master volume is the
	/// listener's.
	/// </summary>
	public class AudioToolkitManager : AbstractAudioManager<AudioController>
	{
		/// <summary>
		/// Set by PlayMusic and cleared only by StopMusic.
		/// </summary>
		private AudioObject m_Music;

		protected override AudioController GetSoundBankComponent(GameObject aGameObject)
		{
			return aGameObject.GetComponent<AudioController>();
		}

		protected override void SetSoundBankVolume(AudioController aSoundBank, float volume)
		{
			aSoundBank.Volume = volume;
		}

		private static void ForEachSound(Func<AudioObject, bool> aFilter, Action<AudioObject> aAction)
		{
			// Scans every active AudioObject on each call, so the cost grows with the number of
			// playing sounds.
			foreach (AudioObject lSound in FindObjectsOfType<AudioObject>())
			{
				if (aFilter(lSound))
				{
					aAction(lSound);
				}
			}
		}

		private void ForEachSoundOfBank(RData aSoundBank, Action<AudioObject> aAction)
		{
			AudioController lBank = GetSoundBank(aSoundBank);
			// Matched by reference, so only sounds whose bank is that exact controller are
			// affected.
			ForEachSound(s => ReferenceEquals(s.bank, lBank), aAction);
		}

		#region Volume
		public override void SetMasterVolume(float aVolume)
		{
			// Global: this scales every sound and music, not one bank.
			AudioListener.volume = aVolume;
		}

		public override float GetMasterVolume()
		{
			return AudioListener.volume;
		}
		#endregion

		#region Play Music
		public override bool IsMusicPaused
		{
			// False when no music is tracked.
			get { return m_Music != null && m_Music.IsPaused(); }
		}

		public override IAudioObject PlayMusic(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			return PlayMusic(aSoundName, Vector3.zero, null, aVolume, aDelay, aStartTime);
		}

		public override IAudioObject PlayMusic(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			// aParent must be non-null, since its position is read before playing.
			return PlayMusic(aSoundName, aParent.position, aParent, aVolume, aDelay, aStartTime);
		}

		public override IAudioObject PlayMusic(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			// Stopping first keeps a single music. With the default fade of 0, the old music is
			// cut at once.
			StopMusic();
			m_Music = AudioController.Play(aSoundName, aWorldPosition, aParent, aVolume, aDelay, aStartTime);
			return m_Music;
		}

		public override bool PauseMusic(float aFadeOut = 0f)
		{
			// With no tracked music, pause, unpause and stop all do nothing and return false.
			if (m_Music == null)
			{
				return false;
			}
			m_Music.Pause(aFadeOut);
			return true;
		}

		public override bool UnPauseMusic(float aFadeIn = 0f)
		{
			if (m_Music == null)
			{
				return false;
			}
			m_Music.UnPause(aFadeIn);
			return true;
		}

		public override bool StopMusic(float aFadeOut = 0f)
		{
			if (m_Music == null)
			{
				return false;
			}
			m_Music.Stop(aFadeOut);
			// Cleared after stopping, so IsMusicPaused turns false and a second StopMusic returns
			// false.
			m_Music = null;
			return true;
		}
		#endregion

		#region Play Sound
		public override IAudioObject PlaySound(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			return PlaySound(aSoundName, Vector3.zero, null, aVolume, aDelay, aStartTime);
		}

		public override IAudioObject PlaySound(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			return PlaySound(aSoundName, aParent.position, aParent, aVolume, aDelay, aStartTime);
		}

		public override IAudioObject PlaySound(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f)
		{
			// Not tracked: later calls reach this sound only through the name or bank scans.
			return AudioController.Play(aSoundName, aWorldPosition, aParent, aVolume, aDelay, aStartTime);
		}

		public override void PauseSound(string aSoundName, float aFadeOut = 0f)
		{
			// Every playing instance with that exact audioID is affected, not only the latest.
			ForEachSound(s => s.audioID == aSoundName, s => s.Pause(aFadeOut));
		}

		public override void UnPauseSound(string aSoundName, float aFadeIn = 0f)
		{
			ForEachSound(s => s.audioID == aSoundName, s => s.UnPause(aFadeIn));
		}

		public override bool StopSound(string aSoundName)
		{
			return StopSound(aSoundName, 0f);
		}

		public override bool StopSound(string aSoundName, float aFadeOut)
		{
			bool lStopped = false;
			// The closure sets lStopped, so the result is true when at least one instance matched.
			ForEachSound(s => s.audioID == aSoundName, s => { s.Stop(aFadeOut); lStopped = true; });
			return lStopped;
		}
		#endregion

		#region Bank
		public override void PauseSoundBank(RData aSoundBank, float aFadeOut = 0f)
		{
			ForEachSoundOfBank(aSoundBank, s => s.Pause(aFadeOut));
		}

		public override void UnPauseSoundBank(RData aSoundBank, float aFadeIn = 0f)
		{
			ForEachSoundOfBank(aSoundBank, s => s.UnPause(aFadeIn));
		}

		public override void StopSoundBank(RData aSoundBank)
		{
			StopSoundBank(aSoundBank, 0f);
		}

		public override void StopSoundBank(RData aSoundBank, float aFadeOut)
		{
			ForEachSoundOfBank(aSoundBank, s => s.Stop(aFadeOut));
		}
		#endregion

		#region Global
		public override void PauseAll(float aFadeOut = 0f)
		{
			// The filter accepts every sound, the music included.
			ForEachSound(s => true, s => s.Pause(aFadeOut));
		}

		public override void UnPauseAll(float aFadeIn = 0f)
		{
			ForEachSound(s => true, s => s.UnPause(aFadeIn));
		}

		public override void StopAll()
		{
			StopAll(0f);
		}

		public override void StopAll(float aFadeOut)
		{
			ForEachSound(s => true, s => s.Stop(aFadeOut));
		}
		#endregion

		public override IAudioObject PlaySoundScheduled(string aSoundName, double aDspTime, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aStartTime = 0f)
		{
			// Like PlaySound, the result is not tracked as music.
			return AudioController.PlayScheduled(aSoundName, aDspTime, aWorldPosition, aParent, aVolume, aStartTime);
		}
	}
}
