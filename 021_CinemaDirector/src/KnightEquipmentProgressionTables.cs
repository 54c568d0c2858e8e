/*
 * Holds serialized references to four equipment progression tables (armor, helmet, shoulder pads,
 * weapon). Init turns them into a lookup keyed by equipment slot, so it needs their targets to be
 * available first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class KnightEquipmentProgressionTables
{
	public RData m_ArmorProgressionTable;
	public RData m_HelmetProgressionTable;
	public RData m_ShoulderPadsProgressionTable;
	public RData m_WeaponProgressionTable;

	public Dictionary<EBlueprintEquipmentSlotType, EquipmentProgressionTable> ProgressionTableByEquipmentSlot;


	// Methods

	public void Init()
	{
		// The capacity of 4 matches the four slots filled below. Because of the as cast, a slot's
		// value is null when its resource target is not an EquipmentProgressionTable.
		ProgressionTableByEquipmentSlot = new Dictionary<EBlueprintEquipmentSlotType, EquipmentProgressionTable>(4);
		ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Armor]          = m_ArmorProgressionTable.target as EquipmentProgressionTable;
		ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Helmet]         = m_HelmetProgressionTable.target as EquipmentProgressionTable;
		ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.ShoulderPads]   = m_ShoulderPadsProgressionTable.target as EquipmentProgressionTable;
		ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Weapon]         = m_WeaponProgressionTable.target as EquipmentProgressionTable;
	}
}
