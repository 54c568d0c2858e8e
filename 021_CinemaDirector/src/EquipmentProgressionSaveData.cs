/*
 * Serializable save of equipment progression, one entry per knight type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EquipmentProgressionSaveData
{
    public List<EquipmentProgressionKnightData> m_EquipmentKnightData = new List<EquipmentProgressionKnightData>();
}
