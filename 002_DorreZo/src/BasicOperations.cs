using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class BasicOperations : MonoBehaviour {

		// This is our handle to the animation skeleton.
		RuntimeMovieClip mc;

		private void Start() {
			mc = GetComponent<RuntimeMovieClip>();
		}

		private void Playback() {
			// Play an animation.
			mc.GotoAndPlay("my-anim");
			// The byte overload stops on the given frame index, here the first one.
			mc.GotoAndStop("my-anim", 0);
			mc.Play();
			mc.Stop();
			mc.NextAnim();
			mc.PrevAnim();
		}

		private void Settings() {
			// Invert the y-axis.
			bool flipY = mc.flipY;

			// Playback speed multiplier applied to the clip.
			float timeScale = mc.timeScale;

			// Continue animating even if this component isn't found inside the camera's view.
			// You should set it to true if your skeletons range far beyond the edge of the screen.
			bool updateWhenOffscreen = mc.updateWhenOffscreen;

			// Use a different shader on the skeleton.
			ushort shaderId = mc.shaderId;
		}

		private void Status() {
			// Get the current time of the animation in milliseconds.
			int currentTime = mc.currentTimeMilSec;

			// Get the animation's total length.
			int totalTime = mc.totalTimeMilSec;

			// Get the progress as a fraction.
			float progress = currentTime / (float)totalTime;

			// Get the number of times that the animation has been played back.
			int playTimes = mc.playTimes;

			// Get the total number of playbacks.
			int totalPlayTimes = mc.totalPlayTimes;

			// Get the original playback speed.
			float originalTimeScale = mc.originalTimeScale;

			// Check, if the speed is locked
			bool isTimeScaleLocked = mc.isTimeScaleLocked;

			// Restore the playback speed to its original value.
			mc.ResetTimeScale();
		}

		/// <summary>
		/// These ids index into the library's skeleton data, so they stay valid only while the same
		/// library is in use.
		/// </summary>
		private void Information() {
			// Get handles to the skeleton data, armature, and animation.
			ushort skeletonId = mc.skeletonId;
			byte dataId = mc.skeletonDataId;
			byte skinDataId = mc.skinDataId;
			byte animDataId = mc.animDataId;
			// Bit n of this mask is set when the feature with index n is active.
			int featureDataMask = mc.featureDataMask;
		}

		private void Library() {
			// Get the library of the movie clip.
			MovieClipLibrary library = mc.library;

			// Get the library index of the movie clip.
			byte libraryId = mc.libraryId;
		}
	}
}
