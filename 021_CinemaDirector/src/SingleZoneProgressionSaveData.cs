/*
 * Serializable per-zone flags for the zone being unlocked and its touch point being ready.
 */
using System;

[Serializable]
public class SingleZoneProgressionSaveData
{
    public bool m_IsZoneUnlocked;
    public bool m_IsTouchPointReady;
}
