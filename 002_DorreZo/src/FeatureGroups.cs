/*
 * Once the clip is created, enables feature groups first by name and then by a bitmask.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class FeatureGroups : MonoBehaviour {


		private void Start() {
			GetComponent<RuntimeMovieClip>().Created += mc => {

				mc.SetFeatures("feature-a", "feature-d", "feature-f");

				IDictionary<string, byte> featLookup = mc.library.skeletons.armatures[mc.skeletonDataId].featLookup;

				// Each feature's index from the armature lookup sets bit 1 << index, so an index
				// of 3 adds 8 to the mask.
				int mask = 0;
				mask |= 1 << featLookup["feature-d"];
				mask |= 1 << featLookup["feature-g"];

				mc.SetFeaturesMask(mask);
			};
		}
	}
}
