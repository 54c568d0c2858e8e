/*
 * Contract for one playing sound returned by the manager's play calls: pausing, fading, volume, a
 * completion callback, scheduled stopping and disposal.
 */
using System;

namespace BelmeZa
{
	public interface IAudioObject : IDisposable
	{
		string SoundName { get; }

		void SetPlayingCompleteCallback(Action<IAudioObject> aCallback);
		
		void Pause();
		void Pause(float aFadeOut);
		void UnPause();
		void UnPause(float aFadeIn);

		bool IsPaused(bool aIncludeFadeOut = true);
		bool IsPlaying();
		
		float Volume {get;set;}

		void FadeIn(float aDuration);
		void FadeOut(float aDuration);
		bool StopAfterFadeOut {get;set;}

		void StopScheduled(double aDspTime);
	}
}
