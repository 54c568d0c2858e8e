// Engine stand-in: InputField, text set in code (no keyboard) and shown by its Text; onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Setting text applies no content type, character limit or validation, all of which Unity's
	/// InputField applies before storing the text.
	/// </summary>
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				var lText = value ?? string.Empty;
				if (m_Text == lText) return;
				m_Text = lText;
				if (m_TextComponent != null) m_TextComponent.text = lText;
				if (m_Placeholder != null) m_Placeholder.enabled = lText.Length == 0;
				m_OnValueChanged.Invoke(lText);
			}
		}
	}
}
