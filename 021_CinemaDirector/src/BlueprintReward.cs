/*
 * Serializable data pairing a knight type and blueprint equipment slot with its RData.
 */
using System;
using BelmeZa;

[Serializable]
public class BlueprintReward
{
	public EKnightType m_KnightType;
	public EBlueprintEquipmentSlotType m_SlotType;
	public RData m_BlueprintRData;
}
