/*
 * Records each event of the clip on the same GameObject as a rich-text line tagged with the frame
 * number. OnGUI shows the newest count lines in a box. Lifecycle events appear light blue and
 * frame events silver.
 */
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	internal class MovieClipDebugEvents : MonoBehaviour {
		static GUIStyle style;
		IList<string> events = new List<string>();
		RuntimeMovieClip mc;
		/// <summary>
		/// {0,7} right-aligns the frame number in seven characters, {1} is the event name and {2}
		/// is the colour.
		/// </summary>
		const string fmt = "<color=grey><size=10>{0,7}:</size></color> <color={2}>{1}</color>";

		public uint count = 10;

		void Start() {
			mc = GetComponent<RuntimeMovieClip>();
			if (mc != null) {
				mc.Created += Handler("Created");
				mc.Started += Handler("Started");
				mc.Completed += Handler("Completed");
				mc.LoopCompleted += Handler("LoopCompleted");
				mc.FrameEvent += Handler;
			}
		}

		/// <summary>
		/// Closes over the event name so that each lifecycle event gets its own handler with the
		/// EventHandler signature.
		/// </summary>
		MovieClipSkeleton.EventHandler Handler(string name) {
			return (mc) => {
				Event(name, "lightblue");
			};
		}

		/// <summary>
		/// This overload handles frame events, and name is the event name the clip passes in.
		/// </summary>
		void Handler(MovieClipSkeleton sender, string name) {
			Event(name, "silver");
		}

		void Event(string name, string color) {
			events.Add(string.Format(fmt, Time.frameCount, name, color));
		}


		void OnGUI() {
			if (!enabled || mc == null) {
				return;
			}

			if (style == null) {
				// Shared by all instances and created lazily in OnGUI, since the named style is
				// looked up in the current GUI skin, which only exists there.
				style = new GUIStyle("label") { richText = true };
			}

			// Trimming happens only here, so the list grows between GUI passes. Skip keeps the
			// newest entries: with 13 entries and a count of 10, the first 3 are dropped.
			if (events.Count > count) {
				events = events.Skip(events.Count - (int)count).ToList();
			}

			GUILayout.BeginVertical("box");
			foreach (string e in events) {
				GUILayout.Label(e, style);
			}
			GUILayout.EndVertical();
		}
	}
}
