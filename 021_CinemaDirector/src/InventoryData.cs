/*
 * Serializable inventory: memory bits earned and spent, equipped powers and saved combos, earned
 * and spent blueprints, and stud counts by rarity and color.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InventoryData
{
    public uint m_EarnedMemoryBits;
    public uint m_SpentMemoryBits;
    public EPower[] m_EquippedPowerList = new EPower[0];
    public EPower[][] m_SavedComboPowers;
    public List<BlueprintData> m_EarnedBlueprintList = new List<BlueprintData>();
    public List<BlueprintData> m_SpentBlueprintList = new List<BlueprintData>();
    public int[] m_StudsByRarity;
    public int[] m_StudsByColor;
}
