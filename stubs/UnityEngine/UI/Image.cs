// Engine stand-in: Image, a sprite graphic with its fill settings (nothing is drawn).
namespace UnityEngine.UI
{
	/// <summary>
	/// The sprite and fill setters only store values; unlike Unity, none of them marks the graphic
	/// for a rebuild.
	/// </summary>
	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum OriginHorizontal { Left = 0, Right = 1 }
		public enum OriginVertical { Bottom = 0, Top = 1 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private float m_FillAmount = 1f;
		[SerializeField] private int m_FillOrigin;
		private Sprite m_OverrideSprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		/// Falls back to sprite while no override is set.
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
		public virtual float flexibleHeight => -1f;
		public virtual float flexibleWidth => -1f;

		public Texture mainTexture => overrideSprite != null ? overrideSprite.texture : Texture2D.whiteTexture;
	}
}
