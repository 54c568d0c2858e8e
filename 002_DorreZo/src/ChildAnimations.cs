using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class ChildAnimations : MonoBehaviour {


		private void Start() {
			// Children exist only once the skeleton is created, so all lookups run inside the
			// Created handler.
			GetComponent<RuntimeMovieClip>().Created += mc => {
				MovieClipSkeleton child;
				// TryFind will yield true, if the parent animation contains 'my-child'.
				mc.TryFindChildSkeleton("my-child", out child);

				// 'true' makes it follow the full hierarchy.
				MovieClipSkeleton canThrow = mc.FindChildSkeleton("my-child", true);


				// Return a list of all children named 'hello'.
				List<MovieClipSkeleton> list = mc.FindChildSkeletons("hello", false);

				// Return an array of all components of the type MovieClipSkeleton.
				MovieClipSkeleton[] array = mc.GetComponents<MovieClipSkeleton>();
			};
		}
	}
}
