// Engine stand-in: RenderTexture, a texture a camera draws into; keeps its size and settings (no pixels, no depth buffer).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			this.format = format;
		}

		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;

		public void Release() { }
	}
}
