/*
 * Password screen. On confirm, the field's text is compared with CODE, and on a match the button
 * is disabled and OnPasswordEntered is raised. Any edit to the field hides the wrong-password
 * text. Awake removes the ObbBackground when one exists.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;
using TMPro;
using System;

public class KeyCodeScreen : UIScreen
{
    public Action OnPasswordEntered = null;

    public InputField m_PasswordInputField;
    public ButtonIgloo m_Button;
    public TextMeshProUGUI m_StaticText;
    public TextMeshProUGUI WrongPasswordText;

    public const string CODE = "futureknights";

    private void Awake()
    {
        if (ObbBackground.Instance != null)
        {
            ObbBackground.Instance.Remove();
        }
    }

    private void Start()
    {
        m_PasswordInputField.onValueChanged.AddListener(OnValueChange);
        EnableScreenInteractivity();
    }

    public void EnableScreenInteractivity()
    {
        m_Button.gameObject.SetActive(true);
        m_PasswordInputField.gameObject.SetActive(true);
        m_StaticText.gameObject.SetActive(true);
    }

    void OnValueChange(string aValue)
    {
        WrongPasswordText.gameObject.SetActive(false);
    }

    protected void OnDestroy()
    {
        m_PasswordInputField.onValueChanged.RemoveListener(OnValueChange);
        base.OnDestroy();
    }

    /// <summary>
    /// Exact, case-sensitive comparison; after a match the button stays disabled, so tapping it
    /// again cannot raise the event a second time.
    /// </summary>
    public void OnConfirmationClick()
    {
        if (m_PasswordInputField.text == CODE)
        {
            m_Button.interactable = false;
            if (OnPasswordEntered != null) OnPasswordEntered();
        }
        else
        {
            WrongPasswordText.gameObject.SetActive(true);
        }
    }
}
