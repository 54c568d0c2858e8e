/*
 * Runs the graphics-quality drop-down of an options screen, reading and writing the current
 * setting through the QualityManagerNex singleton. The choice, checkmark and label lists are
 * index-aligned with the EQualitySettings values, so entry i stands for quality i.
 * InitializeDropDown marks the current quality and fills the localized texts; OnDropDownPressed
 * opens or closes the list and closes both language drop-downs; OnQualityCategoryPressed sets the
 * new quality and then collapses the list through OnDropDownPressed. Auto-detection redraws the
 * marks once calibration reports completion.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using BelmeZa;

public class QualityDropDown : MonoBehaviour
{
    public ButtonIgloo m_DropDownButton;

    public List<ButtonIgloo> m_DropDownListButtonChoices;

    public List<GameObject> m_DropDownListChoicesCheckmark;

    public List<GameObject> m_DropDownListLabelChoices;

    public GameObject m_IconArrow;
    public GameObject m_IconArrowDown;

    public TextMeshProUGUI m_FastSelectedText;
    public TextMeshProUGUI m_MediumSelectedText;
    public TextMeshProUGUI m_HighSelectedText;

    public TextMeshProUGUI m_TitleText;
    public TextMeshProUGUI m_FastText;
    public TextMeshProUGUI m_MediumText;
    public TextMeshProUGUI m_HighText;

    public LanguageDropDown m_LanguageVoDropDown;
    public LanguageDropDown m_LanguageTextDropDown;

    private const string I2_TITLE_KEY = "Option/GraphicQuality";

    /// <summary>
    /// Label opacity while the list is open (0.4) and while it is closed (1).
    /// </summary>
    private float DROPDOWN_ACTIVE_OPACITY = 1f;
    private float DROPDOWN_INACTIVE_OPACITY = 0.4f;

    public void InitializeDropDown()
    {
        // Initialize the check mark and text
        InitializeDropDownVisual();

        // Localize the string 
        LocalizeString();
    }

    private void InitializeDropDownVisual()
    {
        // The loop runs over the checkmark count but also indexes the label list, so both lists
        // need the same length.
        for (int i = 0; i < m_DropDownListChoicesCheckmark.Count; i++)
        {
            bool isSelected = i == (int)BelmeZa.MonoSingleton<QualityManagerNex>.Instance.GetQuality();

            m_DropDownListLabelChoices[i].gameObject.SetActive(isSelected);
            m_DropDownListChoicesCheckmark[i].SetActive(isSelected);
        }
    }

    public void LocalizeString()
    {
		m_TitleText.text = LocalizationManager.GetTermTranslation(I2_TITLE_KEY);

        m_FastSelectedText.text = BelmeZa.MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.Fastest);
        m_MediumSelectedText.text = BelmeZa.MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.Mid);
        m_HighSelectedText.text = BelmeZa.MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.High);

        m_FastText.text = m_FastSelectedText.text;
        // not the actual value of medium since he can change in the calibration test
        m_MediumText.text = m_MediumSelectedText.text;
        m_HighText.text = m_HighSelectedText.text;
    }

   public void OnDropDownPressed()
    {
        if (m_LanguageVoDropDown != null)
        {
            m_LanguageVoDropDown.CloseQualityDropDown();
        }
        if(m_LanguageTextDropDown)
        {
            m_LanguageTextDropDown.CloseQualityDropDown();
        }

        // An active up arrow means the list is closed, so a press opens it: showList true shows
        // the down arrow and the choice buttons and dims the labels to 0.4, and the next press
        // reverses all three.
        bool showList = m_IconArrow.activeSelf;

        m_IconArrowDown.SetActive(showList);
        m_IconArrow.SetActive(!showList);

        for (int i = 0; i < m_DropDownListButtonChoices.Count; i++)
        {
            m_DropDownListButtonChoices[i].gameObject.SetActive(showList);

            float newAlpha = showList ? DROPDOWN_INACTIVE_OPACITY : DROPDOWN_ACTIVE_OPACITY;

            ChangeAlphaOfChildCanvasRenderer(m_DropDownListLabelChoices[i].transform, newAlpha);
        }
    }

    /// <summary>
    /// Unlike OnDropDownPressed this always collapses the list, whatever its current state.
    /// </summary>
    public void CloseLanguageDropDown()
    {
        m_IconArrowDown.SetActive(false);
        m_IconArrow.SetActive(true);

        for (int i = 0; i < m_DropDownListButtonChoices.Count; i++)
        {
            m_DropDownListButtonChoices[i].gameObject.SetActive(false);

            ChangeAlphaOfChildCanvasRenderer(m_DropDownListLabelChoices[i].transform, DROPDOWN_ACTIVE_OPACITY);
        }
    }

    public void OnQualityCategoryPressed(int aIndex)
    {
        for (int i = 0; i < m_DropDownListChoicesCheckmark.Count; i++)
        {
            if (i == aIndex)
            {
                m_DropDownListChoicesCheckmark[i].SetActive(true);
                m_DropDownListLabelChoices[i].SetActive(true);
                // The selected label is dimmed to match the open list; the OnDropDownPressed call
                // below then finds the up arrow inactive, closes the list and restores alpha to 1.
                ChangeAlphaOfChildCanvasRenderer(m_DropDownListLabelChoices[i].transform, DROPDOWN_INACTIVE_OPACITY);
            }
            else
            {
                m_DropDownListChoicesCheckmark[i].SetActive(false);
                m_DropDownListLabelChoices[i].SetActive(false);
            }
        }

        BelmeZa.MonoSingleton<QualityManagerNex>.Instance.SetQuality((EQualitySettings)aIndex);
        OnDropDownPressed();
    }

    private void ChangeAlphaOfChildCanvasRenderer(Transform aTransform, float aAlpha)
    {
        for (int i = 0; i < aTransform.childCount; i++)
        {
            // Only direct children are changed, and each child is expected to carry a
            // CanvasRenderer.
            aTransform.GetChild(i).GetComponent<CanvasRenderer>().SetAlpha(aAlpha);
        }
    }

    //auto detect the quality of the device
    public void LaunchAutoDetectQuality()
    {
        BelmeZa.MonoSingleton<QualityManagerNex>.Instance.StartQualityQualibration(true);
        // Each call adds one handler, and OnAutoCalibrationCompleted removes it when it fires, so
        // the refresh runs once per launch.
        BelmeZa.MonoSingleton<QualityManagerNex>.Instance.OnCalibrationCompleted += OnAutoCalibrationCompleted;
    }

    private void OnAutoCalibrationCompleted()
    {
        BelmeZa.MonoSingleton<QualityManagerNex>.Instance.OnCalibrationCompleted -= OnAutoCalibrationCompleted;
        // Redraws the checkmark and label for the quality chosen by calibration.
        InitializeDropDownVisual();
    }
}
