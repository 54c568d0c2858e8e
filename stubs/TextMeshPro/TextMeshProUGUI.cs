// Stand-in for the TextMeshPro library: the UI text component keeps its text, colours, gradient and font material (no
// glyphs are laid out or drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected VertexGradient m_fontColorGradient;
		[SerializeField] protected bool m_enableVertexGradient;
		[SerializeField] protected Material m_fontMaterial;

		public string text { get { return m_text; } set { m_text = value; } }
		public float alpha { get { return color.a; } set { Color lColor = color; lColor.a = value; color = lColor; } }
		public VertexGradient colorGradient { get { return m_fontColorGradient; } set { m_fontColorGradient = value; } }
		public bool enableVertexGradient { get { return m_enableVertexGradient; } set { m_enableVertexGradient = value; } }
		public Material fontMaterial { get { return m_fontMaterial; } set { m_fontMaterial = value; } }

		public void SetText(string text)
		{
			this.text = text;
		}

		/// The format's {0} takes the value, as string.Format writes it.
		public void SetText(string text, float arg0)
		{
			this.text = string.Format(text, arg0);
		}
	}
}
