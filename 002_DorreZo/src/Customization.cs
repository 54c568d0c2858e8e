/*
 * Once the clip is created, swaps one atlas region for another on a named bone, looking up both
 * region ids by name in the library atlas.
 */
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class Customization : MonoBehaviour {


		private void Start() {
			GetComponent<RuntimeMovieClip>().Created += mc => {
				byte boneId = mc.GetBoneId("bone-name");
				ushort oldRegion = mc.library.atlas.lookup["my-region"];
				ushort newRegion = mc.library.atlas.lookup["my-new-region"];

				mc.Customize(boneId, oldRegion, newRegion, mc.library.atlas);
			};
		}
	}
}
