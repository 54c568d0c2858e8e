using System;

[Serializable]
public class VehiclePartProgressionSaveData
{
    public int m_Level;
    public bool m_IsBuilded;
    public bool m_IsPlacedOnVehicle;
    public PersistentTimer m_UpgradeTimer;

    public void CloneFrom(VehiclePartProgressionSaveData aOther)
    {
        m_Level = aOther.m_Level;
        m_IsBuilded = aOther.m_IsBuilded;
        m_IsPlacedOnVehicle = aOther.m_IsPlacedOnVehicle;
        m_UpgradeTimer = aOther.m_UpgradeTimer;
    }

    /// <summary>
    /// For equal levels: a part built or placed on either side stays so.
    /// </summary>
    public void ApplyBestData(VehiclePartProgressionSaveData aOther)
    {
        m_IsBuilded |= aOther.m_IsBuilded;
        m_IsPlacedOnVehicle |= aOther.m_IsPlacedOnVehicle;
    }
}
