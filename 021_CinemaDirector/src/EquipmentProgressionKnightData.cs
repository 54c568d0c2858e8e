/*
 * Serializable list of equipment levels for one knight type, stored as an int; the copy
 * constructor duplicates every entry through InsertNewEquipmentDataCopy.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EquipmentProgressionKnightData
{
    /// <summary>
    /// EKnightType as int.
    /// </summary>
    public int m_KnightType;
    public List<EquipmentData> m_EquipmentData = new List<EquipmentData>();

    public EquipmentProgressionKnightData()
    {
    }

    public EquipmentProgressionKnightData(int aKnightType)
    {
        m_KnightType = aKnightType;
    }

    /// <summary>
    /// Deep copy.
    /// </summary>
    public EquipmentProgressionKnightData(EquipmentProgressionKnightData aOther)
    {
        m_KnightType = aOther.m_KnightType;
        for (int i = 0; i < aOther.m_EquipmentData.Count; i++)
        {
            InsertNewEquipmentDataCopy(aOther.m_EquipmentData[i]);
        }
    }

    public void InsertNewEquipmentDataCopy(EquipmentData aData)
    {
        // A new EquipmentData is added instead of aData itself, so two lists never share entries
        // and editing a copy leaves the source unchanged.
        EquipmentData vCopy = new EquipmentData();
        vCopy.CopyFrom(aData);
        m_EquipmentData.Add(vCopy);
    }
}
