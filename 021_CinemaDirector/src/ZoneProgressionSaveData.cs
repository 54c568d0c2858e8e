/*
 * Serializable zone progress: twelve per-zone flag records, a named touch point video timer and a
 * first-serialization flag.
 */
using System;

[Serializable]
public class ZoneProgressionSaveData
{
    public SingleZoneProgressionSaveData[] m_AllZoneProgression = new SingleZoneProgressionSaveData[12];
    public PersistentTimer m_TouchPointVideoTimer = new PersistentTimer("TouchPointTimer");
    public bool m_FirstTimesSerialized;

    public ZoneProgressionSaveData()
    {
        // Fills every slot so that a fresh instance holds no null zone records.
        for (int i = 0; i < m_AllZoneProgression.Length; i++)
        {
            m_AllZoneProgression[i] = new SingleZoneProgressionSaveData();
        }
    }
}
