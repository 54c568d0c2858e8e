/*
 * Stud loot setup: named lists tagged with a rarity, each holding possible stud drops with color,
 * amount and drop rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootTableStud : ScriptableObject
{
    public List<LootTableStudList> m_AllLootTables;
}

[System.Serializable]
public class LootTableStudList
{
    public string name;
    public ERarity m_LootTableRarity;
    public List<LootTableStudEntry> m_PossibleLoot;
}

[System.Serializable]
public class LootTableStudEntry
{
    public EChallengeRarity m_StudRarity;
    public EPowerColor m_Color;
    /// <summary>
    /// Defaults give one stud with a drop rate of 1 unless the asset overrides them.
    /// </summary>
    public int m_Amount = 1;
    public float m_DropRate = 1f;
}
