/*
 * Subscribes to the created, started, completed and loop-completed events of the RuntimeMovieClip
 * on the same GameObject when Start runs, and logs each one to the console with this component as
 * context.
 */
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class AnimationEvents : MonoBehaviour {


		private void Start() {
			// GetComponent returns null if no RuntimeMovieClip is attached, so the subscriptions
			// below need one on this GameObject.
			RuntimeMovieClip clip = GetComponent<RuntimeMovieClip>();

			// This is how you register for animation events.
			clip.Created += OnCreated;
			clip.Started += OnStarted;
			clip.Completed += OnCompleted;
			clip.LoopCompleted += OnLoopCompleted;
		}


		private void OnCreated(MovieClipSkeleton mc) {
			Debug.Log("OnCreated", this);
		}


		private void OnStarted(MovieClipSkeleton mc) {
			Debug.Log("OnStarted", this);
		}


		private void OnCompleted(MovieClipSkeleton mc) {
			Debug.Log("OnCompleted", this);
		}


		private void OnLoopCompleted(MovieClipSkeleton mc) {
			Debug.Log("OnLoopCompleted", this);
		}


		public void OnFrameEvent(MovieClipSkeleton mc, string eventName) {
			Debug.Log("OnFrameEvent", this);
		}
	}
}
