// Engine stand-in: Sprite, a rectangle of a texture with a pivot and pixels-per-unit; keeps what Create is given.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		/// Pivot in pixels from the rect's bottom-left corner.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// Left, bottom, right, top.
		public Vector4 border { get; private set; }

		public Bounds bounds
		{
			get
			{
				Vector2 lSize = new Vector2(rect.width, rect.height) / pixelsPerUnit;
				Vector2 lCenter = (new Vector2(rect.width, rect.height) * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(new Vector3(lCenter.x, lCenter.y, 0f), new Vector3(lSize.x, lSize.y, 0f));
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				border = border
			};
		}
	}
}
