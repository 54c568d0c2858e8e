// Engine stand-in: SpriteState, the sprite of a Selectable in each state.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}
}
