// Engine stand-in: InputField, text typed in code (no keyboard) shown by its Text; onValueChanged and onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
		public ContentType contentType { get; set; }
		public LineType lineType { get; set; }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				var lText = value ?? string.Empty;
				if (m_CharacterLimit > 0 && lText.Length > m_CharacterLimit) lText = lText.Substring(0, m_CharacterLimit);
				if (m_Text == lText) return;
				m_Text = lText;
				if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', lText.Length) : lText;
				if (m_Placeholder != null) m_Placeholder.enabled = lText.Length == 0;
				m_OnValueChanged.Invoke(lText);
			}
		}

		public void ActivateInputField() { isFocused = true; }

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
	}
}
