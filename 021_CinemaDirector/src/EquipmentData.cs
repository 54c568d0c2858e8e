/*
 * Serializable level of one equipment item, starting at 1, copied from another item, taken from
 * progression data, or raised to the better of two.
 */
using System;

[Serializable]
public class EquipmentData
{
    public int m_Level = 1;

    public EquipmentData()
    {
    }

    public EquipmentData(KnightEquipmentProgressionData aProgression)
    {
        m_Level = aProgression.Level;
    }

    public void CopyFrom(EquipmentData aOther)
    {
        m_Level = aOther.m_Level;
    }

    /// <summary>
    /// Keeps the higher of both levels.
    /// </summary>
    public void ApplyBestData(EquipmentData aOther)
    {
        m_Level = Math.Max(m_Level, aOther.m_Level);
    }
}
