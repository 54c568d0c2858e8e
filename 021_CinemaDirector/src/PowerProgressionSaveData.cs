/*
 * Serializable list of per-power progress records plus the EPower held in
 * m_PowerUnlockedToDisplay.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PowerProgressionSaveData
{
    public EPower m_PowerUnlockedToDisplay;
    public List<PowerProgressionData> m_PowerProgressionList = new List<PowerProgressionData>();
}
