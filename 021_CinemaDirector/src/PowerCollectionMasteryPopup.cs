/*
 * Shows a mastery level-up popup by activating it and tinting both the popup animation and its
 * star effect with the top text gradient color of the power's color; hiding the popup deactivates
 * its object.
 */
using UnityEngine;

public class PowerCollectionMasteryPopup : MonoBehaviour
{
    public Animator m_PopupAnimator;
    public FXStartColor m_PopupAnimColor;
    public FXStartColor m_PopupStarColor;

    public void ShowLevelUp(GenericPowerData aPowerData)
    {
        this.gameObject.SetActive(true);

        Color lPowerColor = EPowerColorMap.GetPowerColorData(aPowerData.PowerColor).m_TextGradientColorTop;
        m_PopupAnimColor.SetColor(FX_COLOR_INDEX.COLOR_01, lPowerColor);
        m_PopupStarColor.SetColor(FX_COLOR_INDEX.COLOR_01, lPowerColor);        
    }

    public void HideLevelUp()
    {
        this.gameObject.SetActive(false);
    }
}
