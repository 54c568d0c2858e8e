using System;
using BelmeZa;

/// <summary>
/// Times the random mission offered on the world map: a mission stays until it is won or its
/// time runs out, then the timer starts again. Counts random missions played and won by rarity.
/// </summary>
public class RandomMissionTimerManager : MonoSingleton<RandomMissionTimerManager>, ISavedGameDataApplicator
{
    [Serializable]
    public class ValueByDifficulty
    {
        public ERandomMissionDifficulty difficulty;
        /// <summary>
        /// Cumulative chance threshold (0..1).
        /// </summary>
        public float value;
    }

    /// <summary>
    /// Chances used from a given highest completed mission order on.
    /// </summary>
    [Serializable]
    public class DifficultyChance
    {
        public int m_FromMissionOrder;
        public ValueByDifficulty[] m_Chances;
    }

    [Serializable]
    public class MissionFlurry
    {
        public int m_NumberMissionPlayed;
        public int m_NumberMissionWon;
    }

    public float m_MissionDurationInHours = 24f;
    public DifficultyChance[] m_DifficultyChanceByProgression = new DifficultyChance[0];

    private PersistentTimer m_MissionTimer = new PersistentTimer("RandomMissionTimer");
    private MissionFlurry[] m_Flurry = { new MissionFlurry(), new MissionFlurry(), new MissionFlurry() };

    public MissionFlurry GoldMissionFlurry { get { return m_Flurry[(int)EChallengeRarity.GOLD]; } }
    public MissionFlurry SilverMissionFlurry { get { return m_Flurry[(int)EChallengeRarity.SILVER]; } }
    public MissionFlurry BronzeMissionFlurry { get { return m_Flurry[(int)EChallengeRarity.BRONZE]; } }

    /// <summary>
    /// The chances of the last entry reached by the player's highest completed mission.
    /// </summary>
    public ValueByDifficulty[] GetDifficultyChanceByProgression()
    {
        ValueByDifficulty[] vChances = new ValueByDifficulty[0];
        int vOrder = ProgressionManager.Instance.HighestCompletedMissionOrder;
        for (int i = 0; i < m_DifficultyChanceByProgression.Length; i++)
        {
            if (m_DifficultyChanceByProgression[i].m_FromMissionOrder <= vOrder)
            {
                vChances = m_DifficultyChanceByProgression[i].m_Chances;
            }
        }
        return vChances;
    }

    /// <summary>
    /// Time left to the current random mission, "hh:mm:ss".
    /// </summary>
    public string GetCurrentMissionTimer()
    {
        TimeSpan vLeft = m_MissionTimer.Ongoing ? m_MissionTimer.RemainingTime : TimeSpan.Zero;
        if (vLeft < TimeSpan.Zero)
        {
            vLeft = TimeSpan.Zero;
        }
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)vLeft.TotalHours, vLeft.Minutes, vLeft.Seconds);
    }

    public void ExpireAllTimers()
    {
        m_MissionTimer.StartTime = UnbiasedTime.Instance.Now() - m_MissionTimer.Duration;
    }

    /// <summary>
    /// The mission is done: the next one comes after a full duration.
    /// </summary>
    public void ClearRandomMission()
    {
        m_MissionTimer.Reset();
        m_MissionTimer.Start(TimeSpan.FromHours(m_MissionDurationInHours));
    }

    public void CompleteRandomMission(EChallengeRarity aRarity, bool aWon)
    {
        if (aRarity < EChallengeRarity.COMMON)
        {
            m_Flurry[(int)aRarity].m_NumberMissionPlayed++;
            if (aWon)
            {
                m_Flurry[(int)aRarity].m_NumberMissionWon++;
            }
        }
    }

    private void Update()
    {
        if (!m_MissionTimer.Ongoing || m_MissionTimer.IsComplete)
        {
            ClearRandomMission();
        }
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        if (aSaveData.m_RandomMissionTimer != null)
        {
            m_MissionTimer = aSaveData.m_RandomMissionTimer;
        }
        if (aSaveData.m_RandomMissionFlurry != null && aSaveData.m_RandomMissionFlurry.Length == m_Flurry.Length)
        {
            m_Flurry = aSaveData.m_RandomMissionFlurry;
        }
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        aSaveData.m_RandomMissionTimer = m_MissionTimer;
        aSaveData.m_RandomMissionFlurry = m_Flurry;
    }

    /// <summary>
    /// The newest save's timer; the higher counts.
    /// </summary>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        aMergedSaveData.m_RandomMissionTimer = aLocalSaveData.IsNewest(aCloudSaveData) ? aLocalSaveData.m_RandomMissionTimer : aCloudSaveData.m_RandomMissionTimer;
        MissionFlurry[] vLocal = aLocalSaveData.m_RandomMissionFlurry;
        MissionFlurry[] vCloud = aCloudSaveData.m_RandomMissionFlurry;
        aMergedSaveData.m_RandomMissionFlurry = new MissionFlurry[m_Flurry.Length];
        for (int i = 0; i < m_Flurry.Length; i++)
        {
            aMergedSaveData.m_RandomMissionFlurry[i] = new MissionFlurry
            {
                m_NumberMissionPlayed = Math.Max(vLocal[i].m_NumberMissionPlayed, vCloud[i].m_NumberMissionPlayed),
                m_NumberMissionWon = Math.Max(vLocal[i].m_NumberMissionWon, vCloud[i].m_NumberMissionWon)
            };
        }
    }
}
