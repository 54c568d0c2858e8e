/*
 * Serializable snapshot of one knight's vehicle: the knight type and one record per vehicle part,
 * in the same order. It can be built empty, from a live VehiculeProgression, or as a copy of
 * another snapshot.
 */
using System;

[Serializable]
public class VehicleProgressionSaveData
{
    public EKnightType m_Knight;
    public VehiclePartProgressionSaveData[] m_VehiclePartProgression = new VehiclePartProgressionSaveData[0];

    public VehicleProgressionSaveData()
    {
    }

    public VehicleProgressionSaveData(VehiculeProgression aProgression)
    {
        m_Knight = aProgression.m_KnightType;
        // The array is sized to the part list, so index i here matches m_Parts[i].
        m_VehiclePartProgression = new VehiclePartProgressionSaveData[aProgression.m_Parts.Count];
        for (int i = 0; i < m_VehiclePartProgression.Length; i++)
        {
            VehiculePartProgression vPart = aProgression.m_Parts[i];
            m_VehiclePartProgression[i] = new VehiclePartProgressionSaveData();
            m_VehiclePartProgression[i].m_Level = vPart.CurrentLevel;
            m_VehiclePartProgression[i].m_IsBuilded = vPart.IsBuilded;
            m_VehiclePartProgression[i].m_IsPlacedOnVehicle = vPart.IsPlacedOnVehicule;
            // The timer is assigned directly, with no copy made here.
            m_VehiclePartProgression[i].m_UpgradeTimer = vPart.UpgradeTimer;
        }
    }

    /// <summary>
    /// Deep copy.
    /// </summary>
    public VehicleProgressionSaveData(VehicleProgressionSaveData aOther)
    {
        m_Knight = aOther.m_Knight;
        m_VehiclePartProgression = new VehiclePartProgressionSaveData[aOther.m_VehiclePartProgression.Length];
        for (int i = 0; i < m_VehiclePartProgression.Length; i++)
        {
            m_VehiclePartProgression[i] = new VehiclePartProgressionSaveData();
            // Each part gets a fresh record filled by CloneFrom, so no part record is shared with
            // aOther. aOther's array must hold no null entries.
            m_VehiclePartProgression[i].CloneFrom(aOther.m_VehiclePartProgression[i]);
        }
    }
}
