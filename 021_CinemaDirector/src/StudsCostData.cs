/*
 * Builds the four rarity cost entries for the stud shop from the first parsed CSV row, reading one
 * named column per rarity.
 */
using System.Collections.Generic;
using UnityEngine;

public class StudsCostData : ScriptableObject, ICsvImporter
{
    public StudsCostByRarityType[] m_StudsCost;

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        int _NumOfRarity = 4;
        string[] _RaritiesString = new string[] { "Gold", "Silver", "Bronze", "Blue" };

        // Only the first row is read: an empty list makes this index throw, and any further rows
        // are ignored.
        Dictionary<string, object> _CurrentData = aData[0];
        int _GoldCost = (int)_CurrentData[_RaritiesString[0]]; //en or
        int _SilverCost = (int)_CurrentData[_RaritiesString[1]]; //en argent
        int _BronzeCost = (int)_CurrentData[_RaritiesString[2]]; //en bronze
        int _BlueCost = (int)_CurrentData[_RaritiesString[3]]; //en bleu

        m_StudsCost = new StudsCostByRarityType[_NumOfRarity];
        for (int i = 0; i < _NumOfRarity; i++) //Add Cost by challenge rarity
        {
            m_StudsCost[i] = new StudsCostByRarityType();
            int _CostByRarity = 0;
            switch (i)
            {
                case 0: _CostByRarity = _GoldCost; break;
                case 1: _CostByRarity = _SilverCost; break;
                case 2: _CostByRarity = _BronzeCost; break;
                case 3: _CostByRarity = _BlueCost; break;
                default: _CostByRarity = 0; break;
            }
            m_StudsCost[i].m_Cost = _CostByRarity;
            // The rarity is the loop index cast to the enum, so entry 0 pairs the Gold cost with
            // rarity value 0 and entry 3 pairs the Blue cost with value 3; the pairing is right
            // only if the enum follows that column order.
            m_StudsCost[i].m_Rarity = (EChallengeRarity)i;
        }
    }
}

[System.Serializable]
public class StudsCostByRarityType
{
    public EChallengeRarity m_Rarity;
    public int m_Cost;
}
