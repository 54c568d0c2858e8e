/*
 * The constructor builds the widgets once. Each Create method reconfigures them through Show, and
 * HideCheatLineDisplay deactivates the line and drops its click listeners and linked lines. The
 * value type chosen in Show decides which widget is visible and how FetchArgument reads it back.
 * Values are written and parsed with the invariant culture, so text round-trips the same on every
 * locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    /// <summary>
    /// One pooled line of the cheat console: a title, a value field (input or toggle) and an OK
    /// button. The same line is reused as cheat, property or argument line.
    /// </summary>
    public class CheatLineDisplayUGui
    {
        /// <summary>
        /// Scaled by the zoom factor and truncated to an int: a zoom of 1.5 gives 30.
        /// </summary>
        private const float FONT_SIZE = 20f;

        public GameObject m_Parent;
        public Image m_BackGround;
        public Button m_OkButton;
        /// <summary>
        /// Argument lines of a method cheat, in parameter order.
        /// </summary>
        public List<CheatLineDisplayUGui> m_LinkedCheatLineDisplay = new List<CheatLineDisplayUGui>();

        private readonly Text m_Title;
        private readonly InputField m_InputField;
        private readonly Toggle m_Toggle;
        private Type m_ValueType;

        public CheatLineDisplayUGui(RectTransform aParent, float aZoomFactor, Sprite aSprite, Material aMaterial)
        {
            int fontSize = (int)(FONT_SIZE * aZoomFactor);
            m_BackGround = UGuiFactory.CreateImage2D("CheatLine", aParent, aSprite, aMaterial);
            m_BackGround.color = Color.gray;
            m_Parent = m_BackGround.gameObject;
            m_Title = UGuiFactory.CreateLabel("Title", string.Empty, fontSize, m_Parent.transform);
            // Anchor layout across the line: title over the left half, input from 0.5 to 0.8,
            // toggle from 0.6 to 0.7 and OK from 0.8 to 1. The last three span 10% to 90% of the
            // height.
            UGuiFactory.SnapToAnchorBounds(m_Title.rectTransform, new Vector2(0f, 0f), new Vector2(0.5f, 1f));
            m_InputField = UGuiFactory.CreateInputField("Value", fontSize, aSprite, aMaterial, m_Parent.transform);
            UGuiFactory.SnapToAnchorBounds(m_InputField.GetComponent<RectTransform>(), new Vector2(0.5f, 0.1f), new Vector2(0.8f, 0.9f));
            m_Toggle = UGuiFactory.CreateToggle("Toggle", aSprite, aMaterial, m_Parent.transform);
            UGuiFactory.SnapToAnchorBounds(m_Toggle.GetComponent<RectTransform>(), new Vector2(0.6f, 0.1f), new Vector2(0.7f, 0.9f));
            m_OkButton = UGuiFactory.CreateButtonWithLabel("OkButton", "OK", fontSize, m_Parent.transform, aSprite, aMaterial);
            UGuiFactory.SnapToAnchorBounds(m_OkButton.GetComponent<RectTransform>(), new Vector2(0.8f, 0.1f), new Vector2(1f, 0.9f));
        }

        /// <summary>
        /// Shows the cheat with its key; OK runs it as the shortcut does.
        /// </summary>
        public void CreateShortcutCheatLineDisplay(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            // The cast requires the cheat's attribute to be a CheatKeyCodeAttribute; any other
            // type throws here.
            Show(aMethodCheat.m_Cheat.Title + " [" + ((CheatKeyCodeAttribute)aMethodCheat.m_Cheat).Key + "]", null, null, true);
            // Listeners build up until HideCheatLineDisplay, so a line must be hidden before it is
            // reused for another cheat.
            m_OkButton.onClick.AddListener(() =>
            {
                if (aMethodCheat.IsPropertyCheat)
                {
                    // A property cheat is toggled: its static getter must return bool, and the
                    // setter gets the inverse.
                    aMethodCheat.m_Set.Invoke(null, new object[] { !(bool)aMethodCheat.m_Get.Invoke(null, null) });
                }
                else
                {
                    // Static invoke with the stored parameter values.
                    aMethodCheat.m_Set.Invoke(null, aMethodCheat.m_ParameterValue);
                }
            });
        }

        public void CreateButtonCheatLineDisplay(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            Show(aMethodCheat.m_Cheat.Title, null, null, true);
        }

        /// <summary>
        /// The field starts with the property's current value.
        /// </summary>
        public void CreatePropertyDisplay(AbstractCheatManager.MethodCheat aMethodCheat, Type aType)
        {
            // Reads the value once, when shown. Later changes to the property do not refresh the
            // field.
            Show(aMethodCheat.m_Cheat.Title, aType, aMethodCheat.m_Get.Invoke(null, null), true);
        }

        /// <summary>
        /// The field starts with the cheat's default value for that parameter, if it has one.
        /// </summary>
        public void CreateArgumentsDisplay(AbstractCheatManager.MethodCheat aMethodCheat, Type aType, string aName, int aIndex)
        {
            // An index past the stored values gives null, which Show turns into the type's default
            // for value types.
            object value = aIndex < aMethodCheat.m_ParameterValue.Length ? aMethodCheat.m_ParameterValue[aIndex] : null;
            // Argument lines hide OK, so the controller input never runs them directly.
            Show(aName + " (" + aType.Name + ")", aType, value, false);
        }

        /// <summary>
        /// Reads the field as the line's value type.
        /// </summary>
        public object FetchArgument(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            if (m_ValueType == typeof(bool))
            {
                return m_Toggle.isOn;
            }
            if (m_ValueType == typeof(string))
            {
                return m_InputField.text;
            }
            // Example: "1.5" becomes the float 1.5 on any locale. Text that does not parse throws.
            return Convert.ChangeType(m_InputField.text, m_ValueType, CultureInfo.InvariantCulture);
        }

        public Transform GetComponentToHighlight()
        {
            // Lines without an OK button highlight the whole line.
            return m_OkButton.gameObject.activeSelf ? m_OkButton.transform : m_Parent.transform;
        }

        public void HideCheatLineDisplay()
        {
            m_Parent.SetActive(false);
            // Clearing links and listeners keeps a pooled line from running or reading the
            // previous cheat's data.
            m_LinkedCheatLineDisplay.Clear();
            m_OkButton.onClick.RemoveAllListeners();
        }

        private void Show(string aTitle, Type aValueType, object aValue, bool aShowOk)
        {
            m_ValueType = aValueType;
            m_Parent.SetActive(true);
            m_Title.text = aTitle;
            m_OkButton.gameObject.SetActive(aShowOk);
            // A null type, as for shortcut and button lines, shows neither a toggle nor an input
            // field.
            m_Toggle.gameObject.SetActive(aValueType == typeof(bool));
            m_InputField.gameObject.SetActive(aValueType != null && aValueType != typeof(bool));
            if (aValueType == typeof(bool))
            {
                // A null value shows the toggle off.
                m_Toggle.isOn = aValue != null && (bool)aValue;
            }
            else if (aValueType != null)
            {
                if (aValue == null && aValueType.IsValueType)
                {
                    // A missing value of a value type shows its default, such as "0" for an int.
                    aValue = Activator.CreateInstance(aValueType);
                }
                // Invariant formatting matches the parsing in FetchArgument.
                m_InputField.text = Convert.ToString(aValue, CultureInfo.InvariantCulture);
            }
        }
    }
}
