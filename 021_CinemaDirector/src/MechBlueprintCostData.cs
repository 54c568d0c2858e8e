/*
 * Builds per-tier mech blueprint cost arrays from parsed CSV rows. Each row's Shield, Weapon and
 * Chest values go to the bronze, silver and gold arrays in row order, and cells holding -1 are
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class MechBlueprintCostData : ScriptableObject, ICsvImporter
{
    public int[] m_BronzeblueprintCost;
    public int[] m_SilverblueprintCost;
    public int[] m_GoldblueprintCost;

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        List<int> _BronzeblueprintCostList = new List<int>();
        List<int> _SilverblueprintCostList = new List<int>();
        List<int> _GoldblueprintCostList = new List<int>();

        List<int> _ShieldblueprintCostList = new List<int>();

        for (int i = 0; i < aData.Count; i++)
        {
            Dictionary<string, object> _CurrentData = aData[i];
            // Each cast unboxes the cell, so every row must have all four columns with int values
            // or the import throws.
            int _BronzeCost = (int)_CurrentData["Shield"];
            int _SilverCost = (int)_CurrentData["Weapon"];
            int _GoldCost = (int)_CurrentData["Chest"];
            int _ShieldCost = (int)_CurrentData["Legs"];

            // A -1 cell is dropped instead of stored, so array positions do not match row numbers:
            // 50, -1, 70 becomes [50, 70].
            if (_BronzeCost != -1) _BronzeblueprintCostList.Add(_BronzeCost);
            if (_SilverCost != -1) _SilverblueprintCostList.Add(_SilverCost);
            if (_GoldCost != -1) _GoldblueprintCostList.Add(_GoldCost);
            if (_ShieldCost != -1) _ShieldblueprintCostList.Add(_ShieldCost);
        }

        m_BronzeblueprintCost = _BronzeblueprintCostList.ToArray();
        m_SilverblueprintCost = _SilverblueprintCostList.ToArray();
        m_GoldblueprintCost = _GoldblueprintCostList.ToArray();
    }
}
