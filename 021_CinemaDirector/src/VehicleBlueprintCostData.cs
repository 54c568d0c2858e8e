/*
 * Builds vehicle blueprint costs per knight from parsed CSV rows, with one column per knight. Rows
 * are taken in groups of three, and each group becomes one part's cost array for every knight,
 * stored at index row / 3 of that knight's array.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleBlueprintCostData: ScriptableObject, ICsvImporter
{
    public VehiclePartShopData[] m_AxlVehicleShopData;
    public VehiclePartShopData[] m_ClayVehicleShopData;
    public VehiclePartShopData[] m_AaronVehicleShopData;
    public VehiclePartShopData[] m_LanceVehicleShopData;
    public VehiclePartShopData[] m_MacyVehicleShopData;

    /// <summary>
    /// Serves both as the number of rows per part and as the number of part entries per knight.
    /// </summary>
    private const int BLUEPRINT_COUNT_BY_PART = 3;

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        List<int> _ClayBlueprintCostList = new List<int>();
        List<int> _LanceBlueprintCostList = new List<int>();
        List<int> _MacyBlueprintCostList = new List<int>();
        List<int> _AxlBlueprintCostList = new List<int>();
        List<int> _AaronBlueprintCostList = new List<int>();

        m_AxlVehicleShopData = new VehiclePartShopData[BLUEPRINT_COUNT_BY_PART];
        m_ClayVehicleShopData = new VehiclePartShopData[BLUEPRINT_COUNT_BY_PART];
        m_AaronVehicleShopData = new VehiclePartShopData[BLUEPRINT_COUNT_BY_PART];
        m_LanceVehicleShopData = new VehiclePartShopData[BLUEPRINT_COUNT_BY_PART];
        m_MacyVehicleShopData = new VehiclePartShopData[BLUEPRINT_COUNT_BY_PART];

        for (int i = 0; i < aData.Count; i++)
        {
            Dictionary<string, object> _CurrentData = aData[i];
            int _ClayCost = (int)_CurrentData["Clay"];
            int _LanceCost =  (int)_CurrentData["Lance"];
            int _MacyCost = (int)_CurrentData["Macy"];           
            int _AxlCost = (int)_CurrentData["Axl"];
            int _AaronCost = (int)_CurrentData["Aaron"];

            // A -1 cell is left out, so that knight's array for this part holds fewer than three
            // costs.
            if (_ClayCost != -1) _ClayBlueprintCostList.Add(_ClayCost);
            if (_LanceCost != -1) _LanceBlueprintCostList.Add(_LanceCost);
            if (_MacyCost != -1) _MacyBlueprintCostList.Add(_MacyCost);
            if (_AxlCost != -1) _AxlBlueprintCostList.Add(_AxlCost);
            if (_AaronCost != -1) _AaronBlueprintCostList.Add(_AaronCost);

            // Every third row (i = 2, 5, 8) closes a group: at i = 5 the part index is 5 / 3 = 1,
            // built from rows 3 to 5.
            int _CurrentArrayIndex = i % BLUEPRINT_COUNT_BY_PART;
            if (_CurrentArrayIndex == (BLUEPRINT_COUNT_BY_PART - 1)) {
                // Rows after the ninth give a part index of 3 or more, past the three-entry
                // arrays; rows left over after the last full group are never stored, and part
                // entries that are never reached stay null.
                int _CurrentPartIndex = i / BLUEPRINT_COUNT_BY_PART;

                m_ClayVehicleShopData[_CurrentPartIndex] = new VehiclePartShopData();
                m_LanceVehicleShopData[_CurrentPartIndex] = new VehiclePartShopData();
                m_MacyVehicleShopData[_CurrentPartIndex] = new VehiclePartShopData();

                m_AxlVehicleShopData[_CurrentPartIndex] = new VehiclePartShopData();
                m_AaronVehicleShopData[_CurrentPartIndex] = new VehiclePartShopData();

                m_ClayVehicleShopData[_CurrentPartIndex].m_VehicleBluePrintCost = _ClayBlueprintCostList.ToArray();
                m_LanceVehicleShopData[_CurrentPartIndex].m_VehicleBluePrintCost = _LanceBlueprintCostList.ToArray();
                m_MacyVehicleShopData[_CurrentPartIndex].m_VehicleBluePrintCost = _MacyBlueprintCostList.ToArray();

                m_AxlVehicleShopData[_CurrentPartIndex].m_VehicleBluePrintCost = _AxlBlueprintCostList.ToArray();
                m_AaronVehicleShopData[_CurrentPartIndex].m_VehicleBluePrintCost = _AaronBlueprintCostList.ToArray();

                // Clearing starts the next group empty, so costs never carry over from one part to
                // the next.
                _ClayBlueprintCostList.Clear();
                _LanceBlueprintCostList.Clear();
                _MacyBlueprintCostList.Clear();
                _AxlBlueprintCostList.Clear();
                _AaronBlueprintCostList.Clear();
            }
        }
    }
}

[System.Serializable]
public class VehiclePartShopData
{
    public int[] m_VehicleBluePrintCost;

    public string m_TitleID;
}
