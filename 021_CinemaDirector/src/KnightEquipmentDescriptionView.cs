/*
 * Shows a knight's first name and a list of stat rows. UpdateAllDisplayData resets every row
 * without slot data, then applies each equipment slot's progression in turn. UpdateStatDisplayData
 * clears all next-level previews, then updates each row whose modifier type matches the slot's
 * first or second stat modifier. ShowLevelUpAnim plays the selected effect on those same matching
 * rows.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class KnightEquipmentDescriptionView : MonoBehaviour
{
    public TextMeshProUGUI KnightNameLabel;
    public List<KnightEquipmentStatView> StatList;
    
    public void UpdateAllDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgression aProgression)
    {
        KnightData rKnightData = EKnightMap.GetKnightData(aKnightType);

        KnightNameLabel.text = rKnightData.LocalizedFirstName;
        foreach (KnightEquipmentStatView rStatView in StatList)
        {
            // Passes null slot data, so every row first shows the plain knight stats before the
            // slots are applied.
            rStatView.UpdateDisplay(aknightStats, null, false, false);
        }

        foreach(KnightEquipmentProgressionData rProgressionData in aProgression.ProgressionByEquipmentSlot)
        {
            UpdateStatDisplayData(aKnightType, aknightStats, rProgressionData, false);
        }
    }

    /// <summary>
    /// Clearing every row's next-level display first means that only one slot's preview is visible
    /// at a time.
    /// </summary>
    public void UpdateStatDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData, bool aShowNextLevelData = false)
    {
        foreach (KnightEquipmentStatView rStatView in StatList)
        {
            rStatView.ClearNextLevelDisplay();
        }

        foreach (KnightEquipmentStatView rStatView in StatList)
        {
            rStatView.SetKnightType(aKnightType);

            // The third argument is true for the slot's first modifier and false for its second; a
            // row matching both types is updated twice, ending with false.
            if (rStatView.StatModifierType == aSlotProgressionData.FirstStatModifierType)
            {
                rStatView.UpdateDisplay(aknightStats, aSlotProgressionData, true, aShowNextLevelData);
            }
            if (rStatView.StatModifierType == aSlotProgressionData.SecondStatModifierType)
            {
                rStatView.UpdateDisplay(aknightStats, aSlotProgressionData, false, aShowNextLevelData);
            }
        }
    }

    public void ShowLevelUpAnim(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData)
    {
        foreach (KnightEquipmentStatView rStatView in StatList)
        {
            if (rStatView.StatModifierType == aSlotProgressionData.FirstStatModifierType)
            {
                // A row matching both modifier types plays its effect twice.
                rStatView.PlaySelectedEffect();
            }
            if (rStatView.StatModifierType == aSlotProgressionData.SecondStatModifierType)
            {
                rStatView.PlaySelectedEffect();
            }
        }
    }
}
