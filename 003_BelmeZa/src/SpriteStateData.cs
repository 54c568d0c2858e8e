namespace BelmeZa
{
	/// <summary>
	/// The atlas entries of a control's highlighted, pressed and disabled sprites; null where unnamed
	/// or missing.
	/// </summary>
	public class SpriteStateData
	{
		public SpriteData HighlightedSpriteData;
		public SpriteData PressedSpriteData;
		public SpriteData DisabledSpriteData;
	}
}
