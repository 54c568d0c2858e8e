/*
 * Fills in a knight's name and a list of stat slots for the upgrade screen. UpdateAllDisplayData
 * first resets every slot to the knight's plain stats. It then applies each equipment slot's
 * progression in turn through UpdateStatDisplayData, so later progressions overwrite slots of the
 * same stat type. ShowLevelUpAnim replays the selection effect on the slots tied to one
 * progression's two stats.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using BelmeZa;

public class KnightUpgradeStat : MonoBehaviour
{
	public TextMeshProUGUI KnightNameLabel;
	public List<KnightUpgradeStatSlot> StatList;
	
	public void UpdateAllDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgression aProgression)
	{
		KnightData knightData = EKnightMap.GetKnightData(aKnightType);
		KnightNameLabel.text = knightData.LocalizedFirstName;

		foreach(KnightUpgradeStatSlot statSlot in StatList)
		{
			// Set "default display" --> without equipment bonus
			statSlot.UpdateDisplay(aknightStats, null, false);
		}

		foreach(KnightEquipmentProgressionData progressionData in aProgression.ProgressionByEquipmentSlot)
		{
			UpdateStatDisplayData(aKnightType, aknightStats, progressionData);
		}
	}
	
	public void UpdateStatDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData, bool aShowNextLevelData = false)
	{
		// Bonus labels are hidden first, so only slots matching this progression can show
		// next-level values.
		foreach(KnightUpgradeStatSlot statSlot in StatList)
			statSlot.ClearNextLevelDisplay();

		foreach(KnightUpgradeStatSlot statSlot in StatList)
		{
			// The knight type is set before UpdateDisplay because the slot's equipment bonus
			// lookup uses it.
			statSlot.SetKnightType(aKnightType);

			if (statSlot.StatModifierType == aSlotProgressionData.FirstStatModifierType)
			{	
				statSlot.UpdateDisplay(aknightStats, aSlotProgressionData, true, aShowNextLevelData);
			}
			if (statSlot.StatModifierType == aSlotProgressionData.SecondStatModifierType)
			{	
				statSlot.UpdateDisplay(aknightStats, aSlotProgressionData, false, aShowNextLevelData);
			}
			// The Speed slot is always refreshed from this progression, but never with next-level
			// data.
			if (statSlot.StatModifierType == ECharacterStatsType.Speed)
			{
				statSlot.UpdateDisplay(aknightStats, aSlotProgressionData, false, false, true);
			}
		}
	}

	public void ShowLevelUpAnim(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData)
	{
		foreach(KnightUpgradeStatSlot statSlot in StatList)
		{
			if (statSlot.StatModifierType == aSlotProgressionData.FirstStatModifierType)
			{
				statSlot.PlaySelectedEffect();
			}
			if (statSlot.StatModifierType == aSlotProgressionData.SecondStatModifierType)
			{
				statSlot.PlaySelectedEffect();
			}
		}
	}
}
