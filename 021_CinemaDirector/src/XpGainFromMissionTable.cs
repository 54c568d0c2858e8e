using UnityEngine;

/// <summary>
/// XP rates indexed by EMissionDifficulty, and the share of the XP kept on a lost battle, indexed
/// by the number of chests reached.
/// </summary>
public class XpGainFromMissionTable : ScriptableObject
{
    public XPGainForMission[] Table;
    public float[] m_XPPercentPerChest;
}
