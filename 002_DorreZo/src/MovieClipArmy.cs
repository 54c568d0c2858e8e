/*
 * Spawns count clips of one armature when Start runs. Each clip gets a random skin, animation,
 * speed and position, and plays another random animation whenever it completes or finishes a loop.
 * The spawning code and PlayNext share one System.Random and the animation count. Update moves
 * only this object, not the spawned clips, which are created without a parent. It drifts left
 * while autoPlay is set and follows the WASD and arrow keys, with Q/E or Page Up/Down for depth.
 */
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public sealed class MovieClipArmy : MonoBehaviour {
		public MovieClipAsset asset;
		public uint count = 1000;
		/// <summary>
		/// This System.Random is kept for PlayNext, separate from UnityEngine.Random, which sets
		/// speed and position.
		/// </summary>
		System.Random rand;
		public bool autoPlay;

		public byte skeletonId;

		int numSkins;
		int numAnims;

		void Start() {
			transform.position = new Vector3(50f, 0.0f, -30.0f);
			// Skin and animation counts come from the armature every clip is made of.
			numSkins = asset.library.skeletons.armatures[skeletonId].skins.Length;
			numAnims = asset.library.skeletons.armatures[skeletonId].anims.Length;
			rand = new System.Random();
			for (int i = 0; i < count; ++i) {
				GameObject go = new GameObject();
				RuntimeMovieClip clip = go.AddComponent<RuntimeMovieClip>();
				// rand.Next stays below the count, so skin and animation indices are always valid.
				clip.Init(asset.library, skeletonId, (byte)rand.Next(numSkins), (byte)rand.Next(numAnims), 0, false, true, false, float.NaN, -1, true, 0, true,
					true);
				// Random.value lies in [0, 1], so playback speeds range from 0 to 2.
				clip.timeScale = Random.value * 2f;

				clip.LoopCompleted += PlayNext;
				clip.Completed += PlayNext;
				clip.FrameEvent += LogEvent;
				// Gives x in [-50, 50], y in [-10, 10] and z in [-25, 25].
				go.transform.position = new Vector3(Random.value * 100f - 50f, Random.value * 20f - 10f, Random.value * 50f - 25f);
			}
		}

		/// <summary>
		/// Handles both loop and completion events. The count comes from the armature of
		/// skeletonId, which every spawned clip uses, so any index drawn here exists.
		/// </summary>
		void PlayNext(MovieClipSkeleton mc) {
			mc.GotoAndPlay((byte)rand.Next(numAnims));
		}

		void LogEvent(MovieClipSkeleton mc, string eventName) {
		}

		void Update() {
			// This is 5 units per second. At 60 fps that is about 0.083 units per frame, or 0.83
			// with Shift held.
			float speed = Time.deltaTime * 5f;
			if (Input.GetKey(KeyCode.LeftShift)) {
				speed *= 10f;
			}

			if (autoPlay) {
				transform.position = new Vector3(transform.position.x - speed, transform.position.y, transform.position.z);
			}

			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
				transform.position = new Vector3(transform.position.x, transform.position.y + speed, transform.position.z);
			}
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
				transform.position = new Vector3(transform.position.x, transform.position.y - speed, transform.position.z);
			}
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
				transform.position = new Vector3(transform.position.x - speed, transform.position.y, transform.position.z);
			}
			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
				transform.position = new Vector3(transform.position.x + speed, transform.position.y, transform.position.z);
			}
			if (Input.GetKey(KeyCode.PageUp) || Input.GetKey(KeyCode.Q)) {
				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + speed);
			}
			if (Input.GetKey(KeyCode.PageDown) || Input.GetKey(KeyCode.E)) {
				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - speed);
			}
		}
	}
}
