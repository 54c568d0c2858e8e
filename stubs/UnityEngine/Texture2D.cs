// Engine stand-in: Texture2D keeping its pixels in memory.
namespace UnityEngine
{
	/// <summary>
	/// Pixels live only in a managed array here: format, mipChain and miplevel are ignored, Apply
	/// does nothing, and GetPixel gives Color.clear outside the texture, where Unity clamps or
	/// repeats by wrap mode.
	/// </summary>
	public class Texture2D : Texture
	{
		private static Texture2D s_White;
		private Color[] m_Pixels;

		public Texture2D() : this(4, 4) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null)
				{
					s_White = new Texture2D(4, 4) { name = "White" };
					s_White.SetPixels(Fill(16, Color.white));
				}
				return s_White;
			}
		}

		private static Color[] Fill(int aCount, Color aColor)
		{
			var lArray = new Color[aCount];
			for (int i = 0; i < aCount; i++) lArray[i] = aColor;
			return lArray;
		}

		private Color[] Pixels => m_Pixels ?? (m_Pixels = new Color[width * height]);

		public Color GetPixel(int x, int y)
		{
			return (x < 0 || y < 0 || x >= width || y >= height) ? Color.clear : Pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < Pixels.Length; i++) Pixels[i] = colors[i];
		}

		public void Apply() { }
	}
}
