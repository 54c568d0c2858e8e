/*
 * Adds a RuntimeMovieClip when Start runs and initialises it from the asset library with a random
 * skeleton, skin and animation.
 */
using System;
using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class ManualCreation : MonoBehaviour {

		public MovieClipAsset asset;

		private void Start() {
			SkeletonData data = asset.library.skeletons;

			System.Random r = new System.Random();
			// Next excludes its upper bound, so each id stays below the count of its lookup. Skin
			// and animation counts are read from the chosen skeleton.
			byte skeletonId = (byte)r.Next(0, data.lookup.Count);
			byte skinId = (byte)r.Next(0, data.armatures[skeletonId].skinLookup.Count);
			byte animId = (byte)r.Next(0, data.armatures[skeletonId].animLookup.Count);
			RuntimeMovieClip clip = gameObject.AddComponent<RuntimeMovieClip>();
			clip.Init(asset.library, skeletonId, skinId, animId, 0, false, true, false, float.NaN, -1, true, 0, true, true);
		}
	}
}
