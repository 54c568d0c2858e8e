// Engine stand-in: Texture, the base of every texture; keeps the size and settings it is given.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
		public Vector2 texelSize => new Vector2(1f / width, 1f / height);
	}
}
