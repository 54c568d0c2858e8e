/*
 * Writes the found blueprint count into a TextMeshPro label, in red when the count is below the
 * required number and in green otherwise, and can show or hide itself.
 */
using UnityEngine;
using TMPro;

public class KnightEquipmentBlueprintView : MonoBehaviour
{
    public TextMeshProUGUI CountDisplayLabel;
    /// <summary>
    /// Static, so changing it recolors the count for every instance.
    /// </summary>
    static public Color m_BluePrintMissingColor = Color.red;
    static public Color m_BluePrintOkColor = Color.green;
    public void UpdateBlueprintDisplay(int aBluePrintFound, int aRequiredBlueprint)
    {
        string rFoundText = string.Empty;
        // Example: 3 found with 5 required takes the missing-color branch; only the found count is
        // printed, followed by an empty white color tag.
        if (aBluePrintFound < aRequiredBlueprint)
        {
            rFoundText = "<color=" + ColorUtil.ColorToHex(m_BluePrintMissingColor) + ">" + aBluePrintFound + "</color><color=" + ColorUtil.ColorToHex(Color.white) + "></color>"; 
        } else {
            rFoundText = "<color=" + ColorUtil.ColorToHex(m_BluePrintOkColor) + ">" + aBluePrintFound + "</color><color=" + ColorUtil.ColorToHex(Color.white) + "></color>"; 
        }
        CountDisplayLabel.text = rFoundText;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
