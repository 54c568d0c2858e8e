/*
 * Builds per-tier blueprint cost arrays from parsed CSV rows. Each row's Helmet, Shoulder and
 * Armor values go to the bronze, silver and gold arrays in row order, and cells holding -1 are
 * left out.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightBlueprintCostData : ScriptableObject, ICsvImporter
{
    public int[] m_BronzeBlueprintCost;
    public int[] m_SilverBlueprintCost;
    public int[] m_GoldBlueprintCost;

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        List<int> _BronzeBlueprintCostList = new List<int>();
        List<int> _SilverBlueprintCostList = new List<int>();
        List<int> _GoldBlueprintCostList = new List<int>();

        List<int> _ShieldBlueprintCostList = new List<int>();

        for (int i = 0; i < aData.Count; i++)
        {
            Dictionary<string, object> _CurrentData = aData[i];
            // These casts unbox each cell, so every row needs all four columns holding int values
            // or the import throws.
            int _BronzeCost = (int)_CurrentData["Helmet"];
            int _SilverCost = (int)_CurrentData["Shoulder"];
            int _GoldCost = (int)_CurrentData["Armor"];
            int _ShieldCost = (int)_CurrentData["Weapon"];

            // Skipping -1 shifts later costs down: a column of 100, -1, 300 becomes [100, 300].
            if (_BronzeCost != -1) _BronzeBlueprintCostList.Add(_BronzeCost);
            if (_SilverCost != -1) _SilverBlueprintCostList.Add(_SilverCost);
            if (_GoldCost != -1) _GoldBlueprintCostList.Add(_GoldCost);
            if (_ShieldCost != -1) _ShieldBlueprintCostList.Add(_ShieldCost);
        }

        m_BronzeBlueprintCost = _BronzeBlueprintCostList.ToArray();
        m_SilverBlueprintCost = _SilverBlueprintCostList.ToArray();
        m_GoldBlueprintCost = _GoldBlueprintCostList.ToArray();
    }
}
