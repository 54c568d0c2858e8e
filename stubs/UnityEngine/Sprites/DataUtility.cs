// Engine stand-in: UnityEngine.Sprites.DataUtility, the UVs of a sprite inside its texture.
namespace UnityEngine.Sprites
{
	public static class DataUtility
	{
		/// Inner UV rect (xMin, yMin, xMax, yMax) of the sprite, its border left out.
		public static Vector4 GetInnerUV(Sprite sprite)
		{
			Rect r = sprite.textureRect;
			Vector4 b = sprite.border;
			float w = sprite.texture.width, h = sprite.texture.height;
			return new Vector4((r.xMin + b.x) / w, (r.yMin + b.y) / h, (r.xMax - b.z) / w, (r.yMax - b.w) / h);
		}
	}
}
