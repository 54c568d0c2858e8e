/*
 * Builds an equipment upgrade table from parsed CSV rows, one entry per row in row order. After
 * filling the table, it takes the last row's two bonuses as the maximum modifier values, so the
 * CSV must list levels in ascending order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipmentProgressionTable : ScriptableObject, ICsvImporter	
{
    public  EEquipmentStatModifierCategory ModifierBonusCategory;
    public ECharacterStatsType FirstModifierBonusType;
    public ECharacterStatsType SecondModifierBonusType;
    public EStatModifierComputation ModifierComputation;
    public EEquipmentRarity EquipmentRarity;
    public float Max1stModifierValue;
    public float Max2ndModifierValue; 
	
	public ItemProgressionEntry[] Table;
	
    public ItemProgressionEntry this[int aIndex]
    {
        get { return Table[aIndex];}
    }

	public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
	{
		int tableSize = aData.Count;
		
		Table = new ItemProgressionEntry[tableSize];
		for(int i = 0; i < tableSize; ++i)
		{
			ItemProgressionEntry currEntry = new ItemProgressionEntry();
			Dictionary<string, object> currData = aData[i];
			
			// Convert.ToSingle accepts any numeric type the parser produced for the bonus columns.
			currEntry.FirstBonus = Convert.ToSingle(currData["FirstBonus"]);
			currEntry.SecondBonus = Convert.ToSingle(currData["SecondBonus"]);
			
			// These direct casts succeed only if the parser boxed the cost columns as int; any
			// other boxed type throws InvalidCastException.
			currEntry.CurrencyCost = (int)currData["CurrencyCost"];
			currEntry.BlueprintCost = (int)currData["BlueprintCost"];

			Table[i] = currEntry;
		}

        // The last row defines the cap; with no rows, Table.Length - 1 is -1 and this index
        // throws.
        Max1stModifierValue = Table[Table.Length - 1].FirstBonus;
        Max2ndModifierValue = Table[Table.Length - 1].SecondBonus;
    }
}
