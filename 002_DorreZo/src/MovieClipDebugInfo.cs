/*
 * Draws an on-screen table of the clip's state in OnGUI. A header shows time, play count, progress
 * and flags. Below it, each slot gets one row with its timeline frame, display index, scale,
 * offset, times, progress and flags, plus swatches for its colour offset and multiplier. Hovering
 * a row selects it, a left click locks that selection and the next click releases it. The
 * selection is copied to a MovieClipShowBonesDebug on the same object. Awake adds a hidden
 * MovieClipDebugInfoPanel that shows details of the selected slot beside the table, positioned
 * using the width measured here.
 */
using System.Linq;
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	/// <summary>
	/// Debug console that displays the current state of the skeleton, including the slots.
	/// </summary>
	public sealed class MovieClipDebugInfo : MonoBehaviour {
		/// <summary>
		/// Created lazily in OnGUI because the "button" style is taken from the current GUI skin.
		/// </summary>
		internal static GUIStyle colorStyle;
		/// <summary>
		/// Monospaced style shared with the panel, built by the first instance's Start.
		/// </summary>
		internal static GUIStyle style;
		MovieClipDebugInfoPanel panel;

		/// <summary>
		/// References the MovieClipShowBonesDebug component in the entity.
		/// </summary>
		internal MovieClipShowBonesDebug debug;
		internal RuntimeMovieClip mc;

		/// <summary>
		/// Current slot selection in the console.
		/// </summary>
		internal int selection;


		/// <summary>
		/// Set to true to show the detail panel of the selected slot.
		/// </summary>
		public bool showBoneInfo = true;

		/// <summary>
		/// Screen space kept free beside the console.
		/// </summary>
		public uint padding = 300;
		/// <summary>
		/// Set when a click lands while a row is hovered; it holds the selection until the next
		/// click.
		/// </summary>
		bool lockSelection;
		/// <summary>
		/// Latched by a left mouse-down and cleared at the end of the Repaint pass, where the hit
		/// testing runs.
		/// </summary>
		bool clicked;
		/// <summary>
		/// Written by DrawColor during Repaint and drawn at the end of OnGUI, so the tooltip sits
		/// above the table.
		/// </summary>
		bool colorHovered;
		string colorTooltip;
		Rect colorPosition;
		Vector2 scrollPosition;

		/// <summary>
		/// The width of the console.
		/// </summary>
		internal float width;

		/// <summary>
		/// Slot flags that mark a slot as disabled.
		/// </summary>
		const BoneFlag
			disabledFlags = BoneFlag.RenderHidden | BoneFlag.MeshHidden;

		/// <summary>
		/// The panel is a separate component, so it has to be destroyed along with this one.
		/// </summary>
		void OnDestroy() {
			Destroy(panel);
		}

		void OnDisable() {
			panel.enabled = false;
		}

		void OnEnable() {
			panel.enabled = showBoneInfo;
		}

		/// <summary>
		/// Reapplied every frame so that toggling showBoneInfo in the inspector takes effect while
		/// enabled.
		/// </summary>
		void Update() {
			panel.enabled = showBoneInfo;
		}

		/// <summary>
		/// Awake runs before OnEnable, so the panel exists by the time OnEnable and OnDisable use
		/// it. HideAndDontSave keeps it out of the inspector and out of saved scenes.
		/// </summary>
		void Awake() {
			panel = gameObject.AddComponent<MovieClipDebugInfoPanel>().Init(this);
			panel.enabled = enabled;
			panel.hideFlags = HideFlags.HideAndDontSave;
		}

		/// <summary>
		/// Reverse lookup by value that scans the whole dictionary. First throws
		/// InvalidOperationException if no name maps to the index.
		/// </summary>
		internal static string BoneName(int index, System.Collections.Generic.IDictionary<string, byte> lookup) {
			return lookup.First(x => x.Value == index).Key;
		}

		internal static string VisualName(ref Slot slot) {
			// A currentDisplay of -1 means the slot shows nothing.
			if (slot.currentDisplay == -1) {
				return "<none>";
			}

			// Regions referencing movie clip assets are the only ones that don't have a region id.
			MovieClipSystem instance = MovieClipSystem.instance;
			ushort rid = slot.visuals[slot.currentDisplay].regionId;
			if (rid == ushort.MaxValue) {
				return instance.GetMovieClip(slot.visuals[slot.currentDisplay].skeletonId).skeletonName;
			}

			System.Collections.Generic.IDictionary<string, ushort> lookup = slot.visuals[slot.currentDisplay].atlas.lookup;

			if (lookup == null) {
				return "<no name>";
			}

			// For atlas regions, the name is found by searching the lookup for the region id.
			return lookup.First(x => x.Value == rid).Key;
		}

		void Start() {
			mc = GetComponent<RuntimeMovieClip>();
			debug = GetComponent<MovieClipShowBonesDebug>();

			if (style == null) {
				style = new GUIStyle {
					font = Resources.Load<Font>("MovieClips/Courrier New"),
					fontSize = 12,
					fixedHeight = 12,
					normal = {
						textColor = Color.white
					}
				};
			}
		}

		/// <summary>
		/// Does nothing until the clip has been created, because the system arrays are keyed by its
		/// skeletonId.
		/// </summary>
		void OnGUI() {
			if (mc == null || !mc.isCreated) {
				return;
			}

			if (colorStyle == null) {
				colorStyle = new GUIStyle("button") {
					normal = { background = Texture2D.whiteTexture },
					focused = { background = Texture2D.whiteTexture },
					hover = { background = Texture2D.whiteTexture },
				};
			}

			// OnGUI runs once per GUI event, so the click is latched here and used in the later
			// Repaint pass, when row rectangles are known.
			if (Event.current.type == EventType.MouseDown && Event.current.button == 0) {
				clicked = true;
			}
			// MaxWidth leaves padding pixels free for the panel: on a 1920-wide screen with
			// padding 300, the box is at most 1620 wide.
			GUILayout.BeginVertical("box", GUILayout.MaxWidth(Screen.width - padding));

			scrollPosition = GUILayout.BeginScrollView(scrollPosition);

			MovieClipSystem system = MovieClipSystem.instance;
			SkeletonAnim skeletonAnim = system.GetState(mc.skeletonId);
			BoneFlag[] flags = system.GetBoneFlags(mc.skeletonId);
			Slot[] bones = system.GetSlots(mc.skeletonId);
			// Timelines and flags are indexed by slot index in the loop, so they must cover every
			// slot.
			Timeline[] timelines = system.GetTimelines(mc.skeletonId);
			var boneLookup = mc.library.skeletons.armatures[mc.skeletonDataId].boneLookup;

			style.fontStyle = FontStyle.Normal;
			GUILayout.Label(string.Format("Total Time: {0}  Play Times: {1}  Progess: {2,-8:F5}  Flags: {3}",
				skeletonAnim.totalTimeMilSec,
				skeletonAnim.currentPlayTimes, skeletonAnim.progress,
				system.GetFlags(mc.skeletonId)), style);
			GUILayout.Label(
				string.Format("Frame Time Interval: ({0}, {1}]  Next Event Index: {2}", skeletonAnim.previousTimeMilSec, skeletonAnim.currentTimeMilSec,
					skeletonAnim.nextEvent),
				style);
			style.fontStyle = FontStyle.Bold;
			GUILayout.Space(10);
			GUILayout.Label(
				"Color  Bone Name                Frame Disp Scale Offset Total   Current Progress     Bone Flags",
				style);

			bool hit = false;
			Color color = GUI.color;

			for (int i = 0, n = bones.Length; i < n; ++i) {

				int total = timelines[i].totalTimeMilSec;
				int current = timelines[i].currentTimeMilSec;
				// Negative current times are shown as 0.
				if (current < 0) {
					current = 0;
				}

				style.fontStyle = selection == i ? FontStyle.Bold : FontStyle.Normal;

				// Slots with either hidden flag are drawn grey.
				style.normal.textColor = (flags[i] & disabledFlags) == 0 ? Color.white : new Color(0.75f, 0.75f, 0.75f);
				// The row starts with seven spaces, which leaves room for the two swatches drawn
				// over it. Progress is 0 when the total is 0; otherwise, 250 of 1000 ms shows as
				// 0.25.
				GUILayout.Label(
					string.Format(
						"       {0,-24} {1,-5} {2,-4} {3,-5} {4,-6} {5,-7} {6,-7} {7,-12} {8,-10}", BoneName(i, boneLookup), timelines[i].currentFrameIndex,
						bones[i].currentDisplay,
						timelines[i].scale, timelines[i].offset, total, current, total == 0 ? 0 : current / (float)total, flags[i]), style);

				style.fontStyle = FontStyle.Normal;
				style.normal.textColor = Color.white;
				// GetLastRect only returns the row's real rectangle in the Repaint pass, so
				// swatches and hit testing run there.
				if (Event.current.type == EventType.Repaint) {
					Rect rc = GUILayoutUtility.GetLastRect();
					Rect rc2 = rc;
					DrawColor(rc2, bones[i].color.offset);

					rc2.x += 22;
					DrawColor(rc2, bones[i].color.multiplier);
					GUI.color = color;

					// Only the first matching row in a pass acts. When unlocked, the hovered row
					// becomes the selection and a pending click locks it. When locked, any click
					// clears the selection and unlocks it.
					if (!hit) {
						bool hover = rc.Contains(Event.current.mousePosition);

						if (!lockSelection) {
							if (hover) {
								lockSelection = clicked;
								hit = true;
								selection = i;
							}
						} else if (clicked) {
							lockSelection = false;
							hit = true;
							selection = -1;
						}
					}
				}
			}

			GUILayout.EndScrollView();
			GUILayout.EndVertical();

			// When unlocked and no row is hovered, the selection is cleared. The box width is
			// stored so that the panel can be placed to its right.
			if (Event.current.type == EventType.Repaint) {
				if (!lockSelection && !hit) {
					selection = -1;
				}

				if (debug != null) {
					debug.selectedIndex = selection;
				}


				clicked = false;
				width = GUILayoutUtility.GetLastRect().width;
			}

			// Drawn last so the tooltip sits on top. It is reset each time, so it shows only while
			// a swatch is hovered.
			if (colorHovered) {
				colorHovered = false;
				GUI.color = Color.white;
				GUI.Box(colorPosition, colorTooltip);
			}
		}

		/// <summary>
		/// Draws a 14×14 swatch of the RGB value at full alpha and a 2-pixel bar whose grey level
		/// follows w, black at 0 and white at 1. The hover area spans 20 pixels across both. On
		/// hover, a 200×22 tooltip is placed 14 pixels lower and shows the raw vector.
		/// </summary>
		void DrawColor(Rect rc, Vector4 color) {
			rc.width = 14;
			rc.height = 14;

			GUI.color = new Color(color.x, color.y, color.z, 1f);
			GUI.Box(rc, "", colorStyle);

			rc.x += 15;
			rc.width = 2;
			GUI.color = Color32.Lerp(Color.black, Color.white, color.w);
			GUI.Box(rc, "", colorStyle);

			rc.x -= 15;
			rc.width = 20;

			if (Event.current.type != EventType.Repaint) {
				return;
			}

			if (rc.Contains(Event.current.mousePosition)) {
				rc.y += 14;
				colorHovered = true;
				colorTooltip = color.ToString();
				colorPosition = rc;
				colorPosition.width = 200;
				colorPosition.height = 22;
				rc.y -= 14;
			}
		}
	}
}
