/*
 * Serializable save record of weekly boss times and gauntlet progress.
 */
using System;

[Serializable]
public class BossProgressionSaveData
{
    public double m_LastWeeklyBossTime;
    public double m_CurrentWeeklyBossTime;
    public int m_GauntletState;
    /// <summary>
    /// Both arrays have one slot per gauntlet state valued below ALL_BOSSES_DONE, because that
    /// value sets their length.
    /// </summary>
    public int[] m_NbTryOnCurrentGauntlet = new int[(int)BossProgressionManager.EGauntletState.ALL_BOSSES_DONE];
    public int[] m_GauntletBossTimes = new int[(int)BossProgressionManager.EGauntletState.ALL_BOSSES_DONE];
    public bool m_GauntletIntroShown;
    public bool m_NewWeekGauntlet;
    public bool m_GauntletReplayedOnce;
}
