/*
 * Serializable progression that holds one data object for each of four equipment slots, each
 * created in the constructor. A flag is set as soon as any slot is updated, and Reset clears that
 * flag along with every slot.
 */
using UnityEngine;
using System;
using BelmeZa;

[Serializable]
public class KnightEquipmentProgression
{
	bool mIsInitialized = false;
	public bool IsInitialized
	{
		get
		{
			return mIsInitialized;
		}
	}

	public KnightEquipmentProgressionData[] ProgressionByEquipmentSlot = new KnightEquipmentProgressionData[4];
	public KnightEquipmentProgression()
	{
		for (int i = 0; i < ProgressionByEquipmentSlot.Length; i++)
		{
			ProgressionByEquipmentSlot[i] = new KnightEquipmentProgressionData();
		}
	}

	public void Reset()
	{
		mIsInitialized = false;

		foreach (KnightEquipmentProgressionData __data in ProgressionByEquipmentSlot)
		{
			__data.ResetProgression();
		}
	}

	public void UpdateNextLevelProgression(EBlueprintEquipmentSlotType aSlotType, ItemProgressionEntry aNextLevelEntry, int aMaxLevel)
	{
		// The slot enum is cast straight to an array index, so its value must fall within 0 to 3
		// or this throws.
		ProgressionByEquipmentSlot[(int)aSlotType].SlotType = aSlotType;
		ProgressionByEquipmentSlot[(int)aSlotType].UpdateNextLevelData(aNextLevelEntry, aMaxLevel);

		// on marque la progression comme initialisée quand on a mis à jour au moins 1 slot
		mIsInitialized = true;
	}
}
