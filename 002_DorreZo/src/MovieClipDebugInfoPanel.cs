/*
 * Draws a detail box for the slot selected in MovieClipDebugInfo, shifted right by that console's
 * measured width through GUI.matrix. It lists the slot's name and visual, blend mode and vertex
 * count, its global transform both decomposed and as a matrix, its pivot and its size. Init must
 * be given the owning console before the first OnGUI, since every read goes through it.
 */
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	internal class MovieClipDebugInfoPanel : MonoBehaviour {
		MovieClipDebugInfo info;

		const string matrixFormat = "{0,-10} {1,8:0.000} {2,8:0.000} {3,8:0.000}";

		public MovieClipDebugInfoPanel Init(MovieClipDebugInfo info) {
			this.info = info;
			return this;
		}

		void OnGUI() {
			// A selection of -1 means no row is selected, so nothing is drawn.
			if (!enabled || info.selection == -1 || info.mc == null || !info.mc.isCreated) {
				return;
			}

			GUI.matrix = Matrix4x4.TRS(new Vector3(info.width, 0), Quaternion.identity, Vector3.one);
			GUILayout.BeginVertical("box");
			Draw(ref MovieClipSystem.instance.GetSlots(info.mc.skeletonId)[info.selection]);
			GUILayout.EndVertical();
		}

		void Draw(ref Slot slot) {
			Transform2D transform2D = new Transform2D();
			// Decomposes the global matrix into the position, skew and scale printed by Draw(ref
			// Transform2D).
			slot.globalTransformMatrix.ToTransform(ref transform2D, false, false);
			var boneLookup = info.mc.library.skeletons.armatures[info.mc.skeletonDataId].boneLookup;
			Label("Name:      {0}", MovieClipDebugInfo.BoneName(info.selection, boneLookup));
			Label("Visual:    {0}", MovieClipDebugInfo.VisualName(ref slot));
			Separator();
			Label("Blending:  {0}", slot.blendMode);
			Label("Vertices:  {0}", slot.numVertices);
			Separator();
			Draw(ref transform2D);
			Draw("Matrix:", ref slot.globalTransformMatrix);
			Draw("Pivot:", ref slot.pivot);
			Separator();
			Label("Dimension: {0,4} {1,4}", slot.width, slot.height);
		}

		void Draw(ref Transform2D t) {
			Label("Position:  {0,8:0.000} {1,8:0.000}", t.x, t.y);
			// The Rotation line shows the two skew angles.
			Label("Rotation:  {0,8:0.000} {1,8:0.000}", t.skewX, t.skewY);
			Label("Scale:     {0,8:0.000} {1,8:0.000}", t.scaleX, t.scaleY);
		}

		/// <summary>
		/// Prints the 2×3 affine matrix as two rows, with a, c, tx above b, d, ty.
		/// </summary>
		void Draw(string label, ref Matrix3x2 mat) {
			Label(matrixFormat, label, mat.a, mat.c, mat.tx);
			Label(matrixFormat, "", mat.b, mat.d, mat.ty);
		}

		void Draw(string label, ref Vector2 vec) {
			Label("{0,-10} {1,8:0.000} {2,8:0.000}", label, vec.x, vec.y);
		}

		static void Label(string format, params object[] args) {
			GUILayout.Label(string.Format(format, args), MovieClipDebugInfo.style);
		}

		static void Separator() {
			GUILayout.Space(5);
		}
	}
}
