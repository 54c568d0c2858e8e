using BelmeZa;
using UnityEngine;

namespace DorreZo {
	public class CustomShaders : MonoBehaviour {
		
		private void Start() {
			RuntimeMovieClip clip = GetComponent<RuntimeMovieClip>();

			// Use a custom shader on the skeleton.
			clip.shaderId = MovieClipSystem.instance.InitShaders("MyShader", true);
		}
	}
}
