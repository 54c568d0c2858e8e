// Stand-in for the Vuforia library: a camera frame (its size and pixels).
using UnityEngine;

namespace Vuforia
{
	public class Image
	{
		public enum PIXEL_FORMAT { GRAYSCALE }

		public int Width;
		public int Height;
		public byte[] Pixels;

		/// Grayscale pixels into the texture.
		public void CopyToTexture(Texture2D aTexture)
		{
			Color32[] lColors = new Color32[Width * Height];
			for (int i = 0; i < lColors.Length && i < Pixels.Length; i++)
				lColors[i] = new Color32(Pixels[i], Pixels[i], Pixels[i], 255);
			aTexture.SetPixels32(lColors);
		}
	}
}
