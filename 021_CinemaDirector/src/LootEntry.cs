/*
 * Holds serializable loot-table rows: a LootInfo with a drop rate and a count that the Inspector
 * clamps to 0–100, and an RData paired with an integer chance.
 */
using System.Xml.Serialization;


using UnityEngine;

using BelmeZa;

[System.Serializable]
public class LootEntry
{
	public LootInfo LootInfoData;
	[Range(0, 100)]
	public float DropRate;
	[Range(0, 100)]
	public int Count = 1 ;
	public LootEntry()
	{
		LootInfoData = ScriptableObject.CreateInstance<LootInfo>() ;
	}
}

[System.Serializable]
public class LootTableEntry
{
	public RData m_LootInfoData ;

	public int m_DropChance ;
}
