/*
 * In play mode, draws scene-view gizmos for each bone of the clip: a sphere at its global position
 * and a line to its parent. The bone selected in MovieClipDebugInfo is highlighted green. Start
 * registers this component with that console so that selections reach selectedIndex.
 */
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class MovieClipShowBonesDebug : MonoBehaviour {
		internal int selectedIndex = -1;
		RuntimeMovieClip mc;

		/// <summary>
		/// Holds one entry for each possible byte bone id, so parentId can index it. The first loop
		/// fills it before any lines are drawn.
		/// </summary>
		readonly Vector3[] pos = new Vector3[byte.MaxValue + 1];

		void Start() {
			mc = GetComponent<RuntimeMovieClip>();

			MovieClipDebugInfo info = GetComponent<MovieClipDebugInfo>();
			if (info != null) {
				info.debug = this;
			}
		}

		void OnDrawGizmos() {
			if (!Application.isPlaying || !enabled) {
				return;
			}

			Bone[] bones = MovieClipSystem.instance.GetBones(mc.skeletonId);
			for (int i = 0; i < bones.Length; ++i) {
				Gizmos.color = selectedIndex == i ? Color.green : Color.red;

				// Y is flipped and both axes are divided by 100 before TransformPoint, so a bone
				// at (200, 50) maps to local (2, -0.5).
				Vector3 p = new Vector3(bones[i].globalTransformBone.x, bones[i].globalTransformBone.y * -1f, 0);
				p.x /= 100f;
				p.y /= 100f;
				pos[i] = transform.TransformPoint(p);

				Gizmos.DrawSphere(pos[i], selectedIndex == i ? .15f : .075f);
			}

			for (int i = 0; i < bones.Length; ++i) {
				byte pId = bones[i].parentId;
				// byte.MaxValue marks a root bone with no parent.
				if (pId != byte.MaxValue) {
					Gizmos.color = selectedIndex == i ? Color.green : Color.blue;
					Gizmos.DrawLine(pos[i], pos[pId]);
				}
			}
		}
	}
}
