/*
 * Builds loot progression rows from parsed CSV data in row order, each with a level and a min and
 * max loot count. The indexer is one-based: this[1] returns Table[0], and this[0] throws.
 */
using System.Collections.Generic;

using UnityEngine;

public class RandomLootProgressionTable : ScriptableObject, ICsvImporter
{
    public RandomLootProgression[] Table;

    public RandomLootProgression this[int aIndex]
    {
        get { return Table[aIndex - 1]; }
    }

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        int tableSize = aData.Count;

        Table = new RandomLootProgression[tableSize];
        for (int i = 0; i < tableSize; ++i)
        {
            Dictionary<string, object> currData = aData[i];
            RandomLootProgression progression = new RandomLootProgression();

            // These casts require the parser to box each column as int, or they throw
            // InvalidCastException.
            progression.Level = (int)currData["Level"];
            progression.MinLoot = (int)currData["MinLoot"];
            progression.MaxLoot = (int)currData["MaxLoot"];

            Table[i] = progression;
        }
    }
}

[System.Serializable]
public class RandomLootProgression
{
	public int Level;
	public int MinLoot;
	public int MaxLoot;

    /// <summary>
    /// Overwrites all three values in this instance, so existing references see the copied row.
    /// </summary>
    public void CopyFrom(RandomLootProgression aToCopy)
    {
        Level = aToCopy.Level;
        MinLoot = aToCopy.MinLoot;
        MaxLoot = aToCopy.MaxLoot;
    }
}
