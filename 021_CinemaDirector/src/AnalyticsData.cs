/*
 * Analytics counters and flags kept in the save. MergeBestValues fills this instance from a local
 * copy and a cloud copy so that no counter goes down after a merge.
 */
using System;

[Serializable]
public class AnalyticsData
{
    public long m_LastGameSessionNumber;
    public double m_LastGameSessionTotalDuration;
    public bool m_WeeklyBossFirst;
    public long m_MiniMapOpenCount;
    public bool m_RandomMissionPlayed;
    public int m_RandomMissionPlayedSequence;
    public int m_TotalGemCrafted;
    public int m_TotalKnightBlueprintSpent;
    public int m_TotalMechBlueprintSpent;

    /// <summary>
    /// Counters take the higher of both saves; flags and the mission sequence come from the newest.
    /// </summary>
    public void MergeBestValues(AnalyticsData aLocal, AnalyticsData aCloud, bool aLocalIsNewest)
    {
        AnalyticsData vNewest = aLocalIsNewest ? aLocal : aCloud;
        // Example: 12 sessions locally and 15 in the cloud give 15. This instance may itself be
        // aLocal or aCloud, since each field is read from both copies before it is written.
        m_LastGameSessionNumber = Math.Max(aLocal.m_LastGameSessionNumber, aCloud.m_LastGameSessionNumber);
        m_LastGameSessionTotalDuration = Math.Max(aLocal.m_LastGameSessionTotalDuration, aCloud.m_LastGameSessionTotalDuration);
        m_MiniMapOpenCount = Math.Max(aLocal.m_MiniMapOpenCount, aCloud.m_MiniMapOpenCount);
        m_TotalGemCrafted = Math.Max(aLocal.m_TotalGemCrafted, aCloud.m_TotalGemCrafted);
        m_TotalKnightBlueprintSpent = Math.Max(aLocal.m_TotalKnightBlueprintSpent, aCloud.m_TotalKnightBlueprintSpent);
        m_TotalMechBlueprintSpent = Math.Max(aLocal.m_TotalMechBlueprintSpent, aCloud.m_TotalMechBlueprintSpent);
        m_WeeklyBossFirst = vNewest.m_WeeklyBossFirst;
        m_RandomMissionPlayed = vNewest.m_RandomMissionPlayed;
        m_RandomMissionPlayedSequence = vNewest.m_RandomMissionPlayedSequence;
    }
}
