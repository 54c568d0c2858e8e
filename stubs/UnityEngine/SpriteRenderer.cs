// Engine stand-in: SpriteRenderer keeping the sprite and settings it is given.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds lBounds = sprite.bounds;
				lBounds.center += transform.position;
				return lBounds;
			}
		}
	}
}
