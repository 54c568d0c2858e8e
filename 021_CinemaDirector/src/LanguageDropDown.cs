/*
 * Drives a language drop-down for either text or voice-over, chosen by m_IsVODropDown. Each entry
 * pairs a language code with a label, a list button and a check box. Awake marks the current
 * language. OnDropDownPressed closes the sibling drop-downs, scrolls to the selected entry and
 * then toggles the list open or shut. OnLanguagePressed checks a new entry, forwards the choice to
 * OptionsManager and toggles the list again. When OptionsManager reports a canceled change,
 * OnLanguageCanceled puts the check mark and label back on the given code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using BelmeZa;

/// <summary>
/// One entry of the list. The first child of the check box is the mark that is switched on for the
/// selected language.
/// </summary>
[Serializable]
public class LanguageDataUI
{
    public string m_LanguageCode;
    public Text m_LanguageNameLabel;
    public ButtonIgloo m_DropDownListButtonChoice;
    public GameObject m_DropDownListChoicesCheckBox;
}

public class LanguageDropDown : MonoBehaviour
{
    public GameObject m_IconArrow;
    public GameObject m_IconArrowDown;
    public GameObject m_DropDownContainer;
    public GameObject m_ScrollBar;
    public ScrollbarIgloo m_ScrollBarScript;
    public List<LanguageDataUI> m_LanguageDataUI;

    public RectTransform m_Content;

    public QualityDropDown m_QualityDropDown;
    public LanguageDropDown m_OtherLanguageDropDown;
    public GameObject m_LanguageSelected;
    public Text m_LanguageSelectedLabel;

    public bool m_IsVODropDown;
    public int m_ScrollIndex;
    public int m_LanguageActive;

    public float m_ScrollDistance;

    private float DROPDOWN_ACTIVE_OPACITY = 1.0f;
    private float DROPDOWN_INACTIVE_OPACITY = 0.4f;

    /// <summary>
    /// Content positions span from -615 to 615 local units, which gives SetDynamicPosition a
    /// 1230-unit scroll range.
    /// </summary>
    private float MIN_POSITION_Y = -615f;
    private float MAX_POSITION_Y = 615f;

    public void Awake()
    {
        InitializeDropDown();
    }

    void Start ()
    {
        MonoSingleton<OptionsManager>.Instance.OnLanguageCanceled += OnLanguageCanceled;
    }

    void OnDestroy()
    {
        MonoSingleton<OptionsManager>.Instance.OnLanguageCanceled -= OnLanguageCanceled;
    }

    private void InitializeDropDown()
    {
        m_QualityDropDown.LocalizeString();

        m_LanguageSelected.SetActive(true);

        bool isCorrectLanguage;

        // The entry whose code equals the current text or voice-over code gets the mark, the label
        // and m_ScrollIndex. If no entry matches, the index and label keep their earlier values.
        for(int i = 0; i < m_LanguageDataUI.Count; ++i)
        {
            string currentLang = m_IsVODropDown ?  LocalizationManager.CurrentLanguageCodeVO : LocalizationManager.CurrentLanguageCode;

            isCorrectLanguage = currentLang == m_LanguageDataUI[i].m_LanguageCode;
            m_LanguageDataUI[i].m_DropDownListChoicesCheckBox.transform.GetChild(0).gameObject.SetActive(isCorrectLanguage);

            if (isCorrectLanguage)
            {
                m_ScrollIndex = i;
                m_LanguageSelectedLabel.text = m_LanguageDataUI[i].m_LanguageNameLabel.text;
            }
        }
    }

    public void OnDropDownPressed()
    {
        m_QualityDropDown.CloseLanguageDropDown();
        m_OtherLanguageDropDown.CloseQualityDropDown();
        
        SetDynamicPosition();

        // A visible up arrow means the list is shut, so this press opens it. Opening dims the
        // selected label to 0.4 and shows only the buttons whose codes ApplicationManager reports
        // as active. Closing restores full opacity and hides every button.
        bool backToDefault = m_IconArrow.activeSelf;
        m_IconArrowDown.SetActive(backToDefault);
        m_IconArrow.SetActive(!backToDefault);
        m_DropDownContainer.SetActive(backToDefault);

        m_ScrollBar.SetActive(backToDefault);

        if (backToDefault)
        {
            ChangeAlphaOfChildCanvasRenderer(m_LanguageSelected.transform, DROPDOWN_INACTIVE_OPACITY);    
        }
        else
        {
            ChangeAlphaOfChildCanvasRenderer(m_LanguageSelected.transform, DROPDOWN_ACTIVE_OPACITY);
        }

        for (int i = 0; i < m_LanguageDataUI.Count; ++i)
        {
            m_LanguageDataUI[i].m_DropDownListButtonChoice.gameObject.SetActive(backToDefault && MonoSingleton<ApplicationManager>.Instance.IsLanguageCodeActive(m_LanguageDataUI[i].m_LanguageCode));
        }
    }

    private void SetDynamicPosition()
    {
        // m_ScrollIndex divided by the count of active languages gives the factor used for both
        // the content position and the scroll bar. For index 2 with 6 active, the factor is 0.333
        // and y is -615 + 410 = -205.
        m_ScrollDistance = Mathf.Abs(MIN_POSITION_Y - MAX_POSITION_Y);

        m_LanguageActive = 0;
        for(int i = 0; i < m_LanguageDataUI.Count; ++i)
        {
            if (MonoSingleton<ApplicationManager>.Instance.IsLanguageCodeActive(m_LanguageDataUI[i].m_LanguageCode))
            {
                ++m_LanguageActive;
            }
        }

        float factor = (m_ScrollIndex) / ((float)m_LanguageActive);
        
        float scroll = m_ScrollDistance * factor; 
        Vector3 contentPosition = m_Content.transform.localPosition;
        contentPosition.y = MIN_POSITION_Y + scroll;

        m_Content.transform.localPosition = contentPosition;
        m_ScrollBarScript.value = factor;
    }

    /// <summary>
    /// Forces the shut state whatever the current one, so the other drop-down can close this one.
    /// </summary>
    public void CloseQualityDropDown()
    {
        m_IconArrowDown.SetActive(false);
        m_IconArrow.SetActive(true);
        m_DropDownContainer.SetActive(false);
        m_ScrollBar.SetActive(false);

        ChangeAlphaOfChildCanvasRenderer(m_LanguageSelected.transform, DROPDOWN_ACTIVE_OPACITY);

        for (int i = 0; i < m_LanguageDataUI.Count; ++i)
        {
            m_LanguageDataUI[i].m_DropDownListButtonChoice.gameObject.SetActive(false);
        }
    }

    public void OnLanguagePressed(int aIndex)
    {
        for (int i = 0; i < m_LanguageDataUI.Count; ++i)
        {
            bool isCorrectLanguage = (i == aIndex);
            m_LanguageDataUI[i].m_DropDownListChoicesCheckBox.transform.GetChild(0).gameObject.SetActive(isCorrectLanguage);

            if(isCorrectLanguage)
            {
                m_LanguageSelectedLabel.text = m_LanguageDataUI[i].m_LanguageNameLabel.text;
            }
        }

        m_LanguageSelected.gameObject.SetActive(true);
        ChangeAlphaOfChildCanvasRenderer(m_LanguageSelected.transform, DROPDOWN_ACTIVE_OPACITY);
        
        // The choice is sent first. The list is open at this point, so the following
        // OnDropDownPressed call shuts it.
        OnLanguageClick(m_LanguageDataUI[aIndex].m_LanguageCode, m_LanguageDataUI[aIndex].m_LanguageNameLabel.text, m_IsVODropDown);
        OnDropDownPressed();
    }

    /// <summary>
    /// Events meant for the other kind of drop-down are ignored. Nothing is sent back to
    /// OptionsManager from here.
    /// </summary>
    public void OnLanguageCanceled(string aLanguageCode, bool aIsVO)
    {
        if (aIsVO == m_IsVODropDown)
        {
            for (int i = 0; i < m_LanguageDataUI.Count; ++i)
            {
                bool isCorrectLanguage = m_LanguageDataUI[i].m_LanguageCode == aLanguageCode;
                m_LanguageDataUI[i].m_DropDownListChoicesCheckBox.transform.GetChild(0).gameObject.SetActive(isCorrectLanguage);

                if (isCorrectLanguage)
                {
                    m_LanguageSelectedLabel.text = m_LanguageDataUI[i].m_LanguageNameLabel.text;
                }
            }
        }
    }

    /// <summary>
    /// Every direct child must carry a CanvasRenderer, because the GetComponent result is used
    /// unchecked.
    /// </summary>
    private void ChangeAlphaOfChildCanvasRenderer(Transform aTransform, float aAlpha)
    {
        for(int i = 0; i < aTransform.childCount; ++i)
        {
            aTransform.GetChild(i).GetComponent<CanvasRenderer>().SetAlpha(aAlpha);
        } 
    }

    /// <summary>
    /// Voice-over drop-downs route to ChangeLanguageVO and text ones to ChangeLanguage.
    /// </summary>
    private void OnLanguageClick(string aLangageCode, string aLanguageName, bool aIsVODropdown)
    {
        if (aIsVODropdown)
        {
            MonoSingleton<OptionsManager>.Instance.ChangeLanguageVO(aLangageCode, aLanguageName);
        }
        else
        {
            MonoSingleton<OptionsManager>.Instance.ChangeLanguage(aLangageCode, aLanguageName);
        }
    }
}
