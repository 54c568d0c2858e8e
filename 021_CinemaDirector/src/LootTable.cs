/*
 * Loot table asset that tags itself LOOT_TABLE; the LootInfo base holds the loot type Item also
 * sets.
 */
using System;
using UnityEngine;

public class LootTable : LootInfo, ICsvImporter
{
	public LootTableEntry[] Table;

	public LootTable()
	{
		LootType = ELootType.LOOT_TABLE;
	}

	public LootTableEntry this[int aIndex]
	{
		get
		{
			return Table[aIndex];
		}
	}
}

[Serializable]
public class LootInfo : ScriptableObject
{
	public ELootType LootType;
}
