// Engine stand-in: Text, a label keeping its string and font settings; preferred sizes are a rough estimate.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; SetVerticesDirty(); } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public bool supportRichText { get; set; } = true;
		public float lineSpacing { get; set; } = 1f;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		public bool alignByGeometry { get; set; }

		/// Half the font size a character, on the longest line.
		public virtual float preferredWidth
		{
			get
			{
				int lLongest = 0;
				foreach (var lLine in m_Text.Split('\n')) lLongest = Mathf.Max(lLongest, lLine.Length);
				return lLongest * m_FontSize * 0.5f;
			}
		}

		public virtual float preferredHeight => m_Text.Split('\n').Length * m_FontSize * lineSpacing;
	}
}
