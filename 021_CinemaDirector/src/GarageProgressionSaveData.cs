/*
 * Serializable save of garage progression, one entry per vehicle.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GarageProgressionSaveData
{
    public List<VehicleProgressionSaveData> m_VehicleProgression = new List<VehicleProgressionSaveData>();
}
