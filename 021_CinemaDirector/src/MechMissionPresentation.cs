/*
 * Presentation screen that shows the current mission's forbidden power name for four seconds and
 * raises OnContinue through Continue.
 */
using BelmeZa;
using TMPro;
using UnityEngine;
using System.Collections;

public class MechMissionPresentation : UIScreen
{
	public GameObject m_VSText;
    public TextMeshProUGUI m_ForbiddenText;
    public GameObject m_ForbiddenTextGO;

    public event System.Action OnContinue;
	public event System.Action OnFakeSkip;

    private void Continue()
    {
		if(OnContinue != null)
        {
            OnContinue();
        }
    }

    public void ShowForbiddenText()
    {
        StartCoroutine(ShowForbiddenTextCoroutine());
    }

    IEnumerator ShowForbiddenTextCoroutine()
    {
        // Set texture
        GenericPowerData forbiddenPower = EForbiddenPowerMap.GetForbiddenPowerData(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower);
        // When no power data is found, the text keeps whatever it held before, but the object is
        // still shown.
        if (forbiddenPower != null)
        {
            m_ForbiddenText.text = forbiddenPower.m_PowerNameLocID.Text;
        }

        // Show text
        m_ForbiddenTextGO.SetActive(true);
        yield return new WaitForSeconds(4f);
        m_ForbiddenTextGO.SetActive(false);
    }
}
