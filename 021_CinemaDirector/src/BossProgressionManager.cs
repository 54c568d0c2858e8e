/*
 * Tracks a weekly gauntlet of eight boss fights: which boss the player must beat next, the best
 * time per boss, a per-boss m_NbTryOnCurrentGauntlet count, and the server-driven weekly reset.
 * UpdateNextGauntletTime fetches the next reset date and then the server time, and starts a
 * persistent countdown to that date. When the countdown completes, OnWeeklyBossTimerDone asks
 * again. When the fetched date differs from the one the current gauntlet was built for,
 * GenerateNewGauntlet wipes progress, raises the new-week delegate and saves. Failed requests
 * retry every 10 seconds through a coroutine. Save data is copied both ways, and local and cloud
 * copies are merged by keeping the later week, or the best of both for the same week.
 */
using UnityEngine;
using System;
using System.Collections;
using BelmeZa;
using I2.Loc;
using I2.Loc.SimpleJSON;
using TMPro;
using UnityEngine.UI;

[Serializable]
public class BossProgressionManager : ISavedGameDataApplicator 
{
    #region properties

    /// <summary>
    /// BOSS1 to BOSS8 are 0 to 7 and index the per-boss arrays and match a mission's m_IndexInZone.
    /// ALL_BOSSES_DONE is 8 and serves both as the finished state and as the array length.
    /// </summary>
    public enum EGauntletState
    {
        BOSS1,
        BOSS2,
        BOSS3,
        BOSS4,
        BOSS5,
        BOSS6,
        BOSS7,
        BOSS8,
        ALL_BOSSES_DONE
    }
    public DateTime TimeUserSawWeeklyReveal
    {
        get;
        set;
    }
    public DateTime TimeUserSawWeeklyPopup
    {
        get;
        set;
    }

    /// <summary>
    /// Invoked by GenerateNewGauntlet after progress has been reset and before the game is saved.
    /// </summary>
    public Action OnNewWeeklyBossGeneratedDelegate = null;
    /// <summary>
    /// Invoked on every assignment to HasServerTime, on failure as well as success, so listeners
    /// must read HasServerTime to learn which.
    /// </summary>
    public Action OnServerConnect = null;

    /// <summary>
    /// Reset date the current gauntlet was generated for, in milliseconds since 1970 UTC. A
    /// difference from m_CurrentGauntletResetDate means a new gauntlet is due.
    /// </summary>
    public double m_LastGauntletResetDate = 0;
    /// <summary>
    /// Latest reset date received from the server, in the same millisecond form.
    /// </summary>
    public double m_CurrentGauntletResetDate = 0;
    public int[] m_NbTryOnCurrentGauntlet = new int[(int)EGauntletState.ALL_BOSSES_DONE];
    /// <summary>
    /// Best time per boss in milliseconds. 0 means no time yet, and every comparison below treats 0
    /// that way instead of as a fastest time.
    /// </summary>
    public int[] m_GauntletTimes = new int[(int)EGauntletState.ALL_BOSSES_DONE];
    public bool m_GauntletReplayedOnce;
    /// <summary>
    /// The weekly boss whose leaderboard is shown; its value is the board's mission id. NONE while
    /// no weekly boss is known.
    /// </summary>
    public EEnemy m_CurrentWeeklyBoss = EEnemy.NONE;
    /// <summary>
    /// Set when the player heads for the weekly boss fight from a weekly boss screen.
    /// </summary>
    public static bool s_IsWeeklyRememberShown;
    /// <summary>
    /// Set to true by each new gauntlet and restored from save data.
    /// </summary>
    private bool m_NewWeekGauntletIcon = true;
   

    /// <summary>
    /// Boss the player must beat next. It only moves forward through CompleteBossGauntlet and
    /// returns to BOSS1 on a new gauntlet.
    /// </summary>
    EGauntletState m_GauntletState = EGauntletState.BOSS1;

    bool m_BossGauntletPopupShown = false;
    bool m_HasServerTime = false;

    /// <summary>
    /// Counts down to the next weekly reset. It is restarted by each successful
    /// UpdateNextGauntletTime.
    /// </summary>
    private PersistentTimer mGauntletResetTimer = new PersistentTimer("GauntletTimer");
    public PersistentTimer GauntletResetTimer
    {
        get { return mGauntletResetTimer; }
    }

    #endregion

    #region methods

   
    const string BOSS_ICON_STRING = "Screens/Leaderboards/WeeklyBoss/{R}/UiWeeklyBoss{0}_Ui";

    /// <summary>
    /// The arguments passed in are already zero-padded strings, so D2 does not apply to them.
    /// </summary>
    const string WEEKLYBOSS_TIMER_FORMAT = "{0:D2}:{1:D2}:{2:D2}";

    /// <summary>
    /// Both dates end up 0 and equal, so no new gauntlet is spawned until the server reports a
    /// different date. The time arrays are left as they are; ClearCurrentProgression zeroes them.
    /// </summary>
    public void Init()
    {
        m_LastGauntletResetDate = 0;
        m_CurrentGauntletResetDate = 0;

        TimeUserSawWeeklyReveal = DateTime.MinValue;
        TimeUserSawWeeklyPopup = DateTime.MinValue;

        m_GauntletState = EGauntletState.BOSS1; 
    }

    private void OnDestroy()
    {
        if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(mGauntletResetTimer))
            MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mGauntletResetTimer, OnWeeklyBossTimerDone);
    }

    /// <summary>
    /// Updates timer label
    /// </summary>
    public void ShowGauntletTimeLeft(TextMeshProUGUI aTextBox)
    {

        string lReturnValue = string.Empty;

        // Only two or more whole days use the day text. Below that, TotalHours keeps counting past
        // 24, so 1 day 5 h 3 m 7 s shows as "29:03:07".
        if (mGauntletResetTimer.RemainingTime.Days > 1)
        {
            lReturnValue = mGauntletResetTimer.RemainingTime.Days + " " + LocalizationManager.GetTermTranslation("Leaderboard/Boss/Days");
        }
        else
        {
            lReturnValue = string.Format(WEEKLYBOSS_TIMER_FORMAT,
                                                               ((int)mGauntletResetTimer.RemainingTime.TotalHours).ToString("00"),
                                                               mGauntletResetTimer.RemainingTime.Minutes.ToString("00"),
                                                               mGauntletResetTimer.RemainingTime.Seconds.ToString("00"));
        }
        // Checked last so a completed timer overrides either branch above.
        if (mGauntletResetTimer.IsComplete)
        {
            lReturnValue = "00:00:00";
        }

        aTextBox.text = lReturnValue;
    }

    /// <summary>
    /// Sums the per-boss milliseconds before formatting. For example, {61000, 2500} gives 63500,
    /// shown as "01:03:50".
    /// </summary>
    public void UpdateScoreEntryDisplay( int aRank, int[] aTimes, TextMeshProUGUI aTime, TextMeshProUGUI aRankText = null)
    {
        int lScore = 0;

        for (int i = 0, imax = aTimes.Length; i < imax; i++)
        {
            lScore += aTimes[i];
        }
        
        UpdateTimeDisplay(lScore, aTime);

        if (aRankText != null)
            aRankText.text = aRank.ToString();
    }

    /// <summary>
    /// Wraps the single score in a one-element array so the rank and time path is shared.
    /// </summary>
    public void UpdateScoreEntryDisplay(ScoreEntry aScore, TextMeshProUGUI aTime, TextMeshProUGUI aRankText = null)
    {
        UpdateScoreEntryDisplay(aScore.m_Rank, new int[] { aScore.m_Score }, aTime, aRankText);
    }

    /// <summary>
    /// Leaves the UI untouched while no weekly boss is known. Otherwise it resolves the enemy data
    /// through EEnemyMap and loads its texture from Resources.
    /// </summary>
    public void ShowWeeklyBossImageAndName(RawImage aImage, TextMeshProUGUI aName)
    {
        if (m_CurrentWeeklyBoss == EEnemy.NONE)
            return;
        EnemyData lData = EEnemyMap.GetValue(m_CurrentWeeklyBoss).target as EnemyData;
        aName.text = lData.m_NameLocID.Text;
        aImage.texture = Resources.Load<Texture>(LeaderboardPopup.GetBossTextureFilename(lData));
        aImage.enabled = true;
    }

    public void UpdateTimeDisplay(int aScore, TextMeshProUGUI aTime)
    {
        TimeSpan lScoreSpan = TimeSpan.FromMilliseconds(aScore);
        // TotalMinutes keeps counting past an hour, and the last field is hundredths truncated by
        // integer division. For example, 3,723,450 ms shows as "62:03:45".
        aTime.text = string.Format("{0:00}:{1:00}:{2:00}", (int)lScoreSpan.TotalMinutes, lScoreSpan.Seconds, Mathf.RoundToInt(lScoreSpan.Milliseconds / 10));
    }

    public void UpdateNextGauntletTime(bool aIsLocalTimerExpired)
    {
        // Two chained requests: first the next reset date, then the server time. The countdown is
        // measured against the server clock rather than the device clock. Any failure clears
        // HasServerTime and schedules a retry.
        CloudServices.Instance.GetGauntletNextTime((result, nextReset) =>
        {
            if (result == EAsyncResult.SUCCESS)
            {
                CloudServices.Instance.GetTime((resultTime, serverTime) =>
                {
                    if (resultTime == EAsyncResult.SUCCESS)
                    {
                        HasServerTime = true;

                        // Retry later if the weekly gauntlet is already registered locally
                        if (aIsLocalTimerExpired && m_CurrentGauntletResetDate == nextReset)
                        {
                            RetryGetTime(aIsLocalTimerExpired);
                            return;
                        }

                        m_CurrentGauntletResetDate = nextReset;

                        // Converts Unix epoch milliseconds into a UTC date. For example,
                        // 86,400,000 becomes 1970-01-02 00:00.
                        DateTime gauntletReset = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(m_CurrentGauntletResetDate);

                        TimeSpan remainingTime = gauntletReset - serverTime;
                        // Resetting first makes Start replace any countdown still running instead
                        // of continuing it.
                        mGauntletResetTimer.Reset();
                        mGauntletResetTimer.Start(remainingTime);

                        // OnWeeklyBossTimerDone removes this registration before calling back into
                        // this method.
                        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(mGauntletResetTimer, OnWeeklyBossTimerDone);

                        // Runs after m_CurrentGauntletResetDate is updated, so the comparison sees
                        // the new date.
                        if (IsNeedToSpawnNewGauntlet())
                            GenerateNewGauntlet();
                    }
                    else
                    {
                        HasServerTime = false;
                        RetryGetTime(aIsLocalTimerExpired);
                    }
                });
            }
            else
            {
                HasServerTime = false;
                RetryGetTime(aIsLocalTimerExpired);
            }
        });
    }

    // Wait 10 seconds before another retry
    private void RetryGetTime( bool aIsLocalTimerExpired )
    {
        MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitAndRetryGetTime(aIsLocalTimerExpired));
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitAndRetryGetTime(aIsLocalTimerExpired));
    }

    /// <summary>
    /// Runs on the CoroutineManager singleton. It passes the expired flag through unchanged, so the
    /// retry keeps the same-date check.
    /// </summary>
    private IEnumerator WaitAndRetryGetTime(bool aIsLocalTimerExpired)
    {
        yield return new WaitForSeconds(10);
        UpdateNextGauntletTime(aIsLocalTimerExpired);
    }


    //Save and load functions

    public void ClearCurrentProgression()
    {
        m_LastGauntletResetDate = 0;
        m_CurrentGauntletResetDate = 0;
        for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
        {
            m_GauntletTimes[i] = 0;
            m_NbTryOnCurrentGauntlet[i] = 0;
        }
    }

    private bool IsNeedToSpawnNewGauntlet()
    {
        // Exact comparison of the two stored doubles, both copied from the server value or from
        // save data.
        return m_CurrentGauntletResetDate != m_LastGauntletResetDate;
    }

    public void GenerateNewGauntlet()
    {
        // Hides the world map mission confirm only when it shows a BOSS_GAUNTLET mission. Each
        // link of the chain is checked for null first.
        if (MonoSingleton<WorldMapManager>.Instance.WorldMapHud != null && MonoSingleton<WorldMapManager>.Instance.WorldMapHud.MissionConfirm != null && MonoSingleton<WorldMapManager>.Instance.WorldMapHud.MissionConfirm.GetMissionData() != null && MonoSingleton<WorldMapManager>.Instance.WorldMapHud.MissionConfirm.GetMissionData().BattleType == EBattleType.BOSS_GAUNTLET)
        {
            MonoSingleton<WorldMapManager>.Instance.HideMissionConfirm();
        }

        m_GauntletReplayedOnce = false;

        m_GauntletState = EGauntletState.BOSS1;
        for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
        {
            m_GauntletTimes[i] = 0;
            m_NbTryOnCurrentGauntlet[i] = 0;
        }

        m_NewWeekGauntletIcon = true;

        // Stamping the date makes IsNeedToSpawnNewGauntlet false until the server date changes
        // again. It happens before the save, so the save records it.
        m_LastGauntletResetDate = m_CurrentGauntletResetDate;

        if (OnNewWeeklyBossGeneratedDelegate != null)
            OnNewWeeklyBossGeneratedDelegate();

        MonoSingleton<SaveManager>.Instance.SaveGameData();

       
    }

    /// <summary>
    /// Only gauntlet missions qualify, and only once onboarding or Lavaland has unlocked them. Then
    /// a mission is active when its index matches the current boss, or always once all bosses are
    /// done. For example, at BOSS3 only m_IndexInZone 2 is active.
    /// </summary>
    public bool IsBossGauntletMissionActive(MissionData aMissionData)
    {
        if (aMissionData.BattleType == EBattleType.BOSS_GAUNTLET)
        {
            if (MonoSingleton<OnboardingManager>.Instance.IsBossGauntletUnlocked || MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Lavaland))
            {
                return ((int)m_GauntletState == aMissionData.m_IndexInZone) || (m_GauntletState == EGauntletState.ALL_BOSSES_DONE);
            }
        }
        return false;
    }

    /// <summary>
    /// Ignores ids outside 0 to 7. PreviousScore captures the old best (null when 0) before the
    /// update. The best time only falls. For example, best 45000 and run 47000 gives PreviousScore
    /// 45000, CurrentScore 47000, and the best stays 45000.
    /// </summary>
    public void SaveGauntletBossScore(int aBossId, int aTime)
    {
        if (aBossId < 0 || aBossId > (int)EGauntletState.BOSS8)
            return;

        PreviousScore = m_GauntletTimes[aBossId] > 0 ? new ScoreEntry { m_Score = m_GauntletTimes[aBossId] } : null;
        CurrentScore = new ScoreEntry { m_Score = aTime };

        if ((aTime < m_GauntletTimes[aBossId]) || m_GauntletTimes[aBossId] == 0)
        {
            m_GauntletTimes[aBossId] = aTime;
        }

    }

    public void UdpateLocalScores(ScoreEntry aScore)
    {
        // The bound is the shorter of the two lengths, so a short incoming array is safe. Incoming
        // zeros are skipped and the lower nonzero time wins. For example, local {0, 50000} and
        // incoming {42000, 51000} become {42000, 50000}.
        for (int i = 0; i < Mathf.Min((int)EGauntletState.ALL_BOSSES_DONE, aScore.m_Times.Length); ++i)
        {
            //keep smaller score
            if (aScore.m_Times[i] != 0 && (aScore.m_Times[i] < m_GauntletTimes[i] || m_GauntletTimes[i] == 0))
                m_GauntletTimes[i] = aScore.m_Times[i];
        }
    }

    public void CompleteBossGauntlet(int aMissionIdInZone)
    {
        // Advances only when the finished mission is the current boss, so replaying an earlier
        // boss does not advance. Finishing BOSS8 moves the state to ALL_BOSSES_DONE. The incentive
        // flag is set in every case.
        if ((int)m_GauntletState == aMissionIdInZone)
        {
            m_GauntletState++;          
        }
        m_MustShowIncentive = true;
    }

    /// <summary>
    /// Called by TimeManager when the countdown completes. Passing true makes an unchanged server
    /// date trigger a retry rather than a restart.
    /// </summary>
    private void OnWeeklyBossTimerDone(PersistentTimer aTimer)
    {
        if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(mGauntletResetTimer))
            MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mGauntletResetTimer, OnWeeklyBossTimerDone);

        UpdateNextGauntletTime(true);
    }

    #endregion

    #region Save

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        BossProgressionSaveData aProgression = aSaveData.m_ProgressionData.m_BossProgression;

        m_LastGauntletResetDate = aProgression.m_LastWeeklyBossTime;
        m_CurrentGauntletResetDate = aProgression.m_CurrentWeeklyBossTime;

        // The per-boss arrays are copied only when both saved arrays exist and hold at least eight
        // entries. Otherwise the values already in memory stay.
        if (aProgression.m_NbTryOnCurrentGauntlet != null && aProgression.m_GauntletBossTimes != null && aProgression.m_NbTryOnCurrentGauntlet.Length >= (int)EGauntletState.ALL_BOSSES_DONE && aProgression.m_GauntletBossTimes.Length >= (int)EGauntletState.ALL_BOSSES_DONE)
        {
            for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
            {
                m_NbTryOnCurrentGauntlet[i] = aProgression.m_NbTryOnCurrentGauntlet[i];
                m_GauntletTimes[i] = aProgression.m_GauntletBossTimes[i];
            }
        }
        m_GauntletState = (EGauntletState)aProgression.m_GauntletState;
        m_BossGauntletPopupShown = aProgression.m_GauntletIntroShown;
        m_NewWeekGauntletIcon = aProgression.m_NewWeekGauntlet;
        m_GauntletReplayedOnce = aProgression.m_GauntletReplayedOnce;
    }

    /// <summary>
    /// Writes into the save data's existing arrays in place, so both must already hold at least
    /// eight entries.
    /// </summary>
    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        BossProgressionSaveData aProgression = aSaveData.m_ProgressionData.m_BossProgression;
        aProgression.m_LastWeeklyBossTime = m_LastGauntletResetDate;
        aProgression.m_CurrentWeeklyBossTime = m_CurrentGauntletResetDate;
        aProgression.m_GauntletState = (int)m_GauntletState;
        for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
        {
            aProgression.m_NbTryOnCurrentGauntlet[i] = m_NbTryOnCurrentGauntlet[i];
            aProgression.m_GauntletBossTimes[i] = m_GauntletTimes[i];
        }
        aProgression.m_GauntletIntroShown = m_BossGauntletPopupShown;
        aProgression.m_NewWeekGauntlet = m_NewWeekGauntletIcon;
        aProgression.m_GauntletReplayedOnce= m_GauntletReplayedOnce;
    }

    /// <summary>
    /// The merged arrays start as fresh zero-filled arrays of eight. The side with the later
    /// m_CurrentWeeklyBossTime is copied whole. A null or empty array on that side leaves zeros.
    /// </summary>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        BossProgressionSaveData aMergedProgression = aMergedSaveData.m_ProgressionData.m_BossProgression;
        BossProgressionSaveData aLocalProgression = aLocalSaveData.m_ProgressionData.m_BossProgression;
        BossProgressionSaveData aCloudProgression = aCloudSaveData.m_ProgressionData.m_BossProgression;

        aMergedProgression.m_NbTryOnCurrentGauntlet = new int[(int)EGauntletState.ALL_BOSSES_DONE];
        aMergedProgression.m_GauntletBossTimes = new int[(int)EGauntletState.ALL_BOSSES_DONE];

        //If the weeks differ, take the progression of the most recent week
        if (aLocalProgression.m_CurrentWeeklyBossTime > aCloudProgression.m_CurrentWeeklyBossTime)
        {
            aMergedProgression.m_LastWeeklyBossTime = aLocalProgression.m_LastWeeklyBossTime;
            aMergedProgression.m_CurrentWeeklyBossTime = aLocalProgression.m_CurrentWeeklyBossTime;

            for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; i++)
            {
                if (aLocalProgression.m_NbTryOnCurrentGauntlet != null && aLocalProgression.m_NbTryOnCurrentGauntlet.Length > 0)
                {
                    aMergedProgression.m_NbTryOnCurrentGauntlet[i] = aLocalProgression.m_NbTryOnCurrentGauntlet[i];
                }
                if (aLocalProgression.m_GauntletBossTimes != null && aLocalProgression.m_GauntletBossTimes.Length > 0)
                {
                    aMergedProgression.m_GauntletBossTimes[i] = aLocalProgression.m_GauntletBossTimes[i];
                }
            }

            aMergedProgression.m_GauntletState = aLocalProgression.m_GauntletState;
            aMergedProgression.m_GauntletIntroShown = aLocalProgression.m_GauntletIntroShown;
            aMergedProgression.m_NewWeekGauntlet = aLocalProgression.m_NewWeekGauntlet;
            aMergedProgression.m_GauntletReplayedOnce =  aLocalProgression.m_GauntletReplayedOnce;
        }
        else if (aLocalProgression.m_CurrentWeeklyBossTime < aCloudProgression.m_CurrentWeeklyBossTime)
        {
            aMergedProgression.m_LastWeeklyBossTime = aCloudProgression.m_LastWeeklyBossTime;
            aMergedProgression.m_CurrentWeeklyBossTime = aCloudProgression.m_CurrentWeeklyBossTime;

            for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; i++)
            {
                if (aCloudProgression.m_NbTryOnCurrentGauntlet != null && aCloudProgression.m_NbTryOnCurrentGauntlet.Length > 0)
                {
                    aMergedProgression.m_NbTryOnCurrentGauntlet[i] = aCloudProgression.m_NbTryOnCurrentGauntlet[i];
                }
                if (aCloudProgression.m_GauntletBossTimes != null && aCloudProgression.m_GauntletBossTimes.Length > 0)
                {
                    aMergedProgression.m_GauntletBossTimes[i] = aCloudProgression.m_GauntletBossTimes[i];
                }
            }

            aMergedProgression.m_GauntletState = aCloudProgression.m_GauntletState;
            aMergedProgression.m_GauntletIntroShown = aCloudProgression.m_GauntletIntroShown;
            aMergedProgression.m_NewWeekGauntlet = aCloudProgression.m_NewWeekGauntlet;
            aMergedProgression.m_GauntletReplayedOnce = aCloudProgression.m_GauntletReplayedOnce;
        }
        else//Else, take the best result, even if list are different
        {
            aMergedProgression.m_LastWeeklyBossTime = aLocalProgression.m_LastWeeklyBossTime;
            aMergedProgression.m_CurrentWeeklyBossTime = aLocalProgression.m_CurrentWeeklyBossTime;

            if (aLocalProgression.m_NbTryOnCurrentGauntlet != null && aLocalProgression.m_NbTryOnCurrentGauntlet.Length > 0 && aCloudProgression.m_NbTryOnCurrentGauntlet != null && aCloudProgression.m_NbTryOnCurrentGauntlet.Length > 0)
            {
                aMergedProgression.m_NbTryOnCurrentGauntlet = new int[(int)EGauntletState.ALL_BOSSES_DONE];
                for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; i++)
                {
                    //Take the most result try on the week
                    if (aLocalProgression.m_NbTryOnCurrentGauntlet[i] > aCloudProgression.m_NbTryOnCurrentGauntlet[i])
                    {
                        aMergedProgression.m_NbTryOnCurrentGauntlet[i] = aLocalProgression.m_NbTryOnCurrentGauntlet[i];
                    }
                    else
                    {
                        aMergedProgression.m_NbTryOnCurrentGauntlet[i] = aCloudProgression.m_NbTryOnCurrentGauntlet[i];
                    }

                    //take the best times
                    if (((aLocalProgression.m_GauntletBossTimes[i] < aCloudProgression.m_GauntletBossTimes[i]) && aLocalProgression.m_GauntletBossTimes[i] != 0) || (aCloudProgression.m_GauntletBossTimes[i] == 0))
                    {
                        aMergedProgression.m_GauntletBossTimes[i] = aLocalProgression.m_GauntletBossTimes[i];

                    }
                    else
                    {
                        aMergedProgression.m_GauntletBossTimes[i] = aCloudProgression.m_GauntletBossTimes[i];
                    }
                }
            }

            // Keeps the further progressed state. For example, local 2 and cloud 4 give 4. Every
            // flag is an OR of both sides.
            aMergedProgression.m_GauntletState = aLocalProgression.m_GauntletState > aCloudProgression.m_GauntletState ? aLocalProgression.m_GauntletState : aCloudProgression.m_GauntletState;
            aMergedProgression.m_GauntletIntroShown = aLocalProgression.m_GauntletIntroShown || aCloudProgression.m_GauntletIntroShown;
            aMergedProgression.m_NewWeekGauntlet = aLocalProgression.m_NewWeekGauntlet || aCloudProgression.m_NewWeekGauntlet;
            aMergedProgression.m_GauntletReplayedOnce = aLocalProgression.m_GauntletReplayedOnce || aCloudProgression.m_GauntletReplayedOnce;
        }
    }
    #endregion

    #region properties

    public bool HasChestReward(int aId)
    {
        // With eight bosses the chest ids are 7, 4 and 2.
        return (aId == (int)EGauntletState.ALL_BOSSES_DONE - 1) || (aId == (int)EGauntletState.ALL_BOSSES_DONE / 2) || (aId == (int)EGauntletState.ALL_BOSSES_DONE / 4);
    }

    public int GauntletState { get { return (int)m_GauntletState; } }

    /// <summary>
    /// The last time saved for a boss and that boss's best time before it (null when it had none).
    /// </summary>
    public ScoreEntry PreviousScore { get; private set; }
    /// <summary>
    /// The time just submitted to SaveGauntletBossScore.
    /// </summary>
    public ScoreEntry CurrentScore { get; private set; }

    public bool BossGauntletPopupShown
    {
        get { return m_BossGauntletPopupShown; }
        set { m_BossGauntletPopupShown = value; }
    }


    /// <summary>
    /// Set to true by CompleteBossGauntlet. It is only cleared through this setter.
    /// </summary>
    public bool MustShowIncentive
    {
        get { return m_MustShowIncentive; }
        set { m_MustShowIncentive = value; }
    }

    private bool m_MustShowIncentive = false;

    #endregion

    #region other method

    /// <summary>
    /// Only positive times are added, as strings, so the array can be shorter than eight and its
    /// positions stop matching boss indices. For example, {40000, 0, 38000} gives ["40000",
    /// "38000"].
    /// </summary>
    public JSONNode GetScoresJSONArray()
    {
        JSONNode lOutput = new JSONArray();
        for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
        {
            if (m_GauntletTimes[i] > 0)
            {
                lOutput.Add(m_GauntletTimes[i].ToString());
            }
        }
        return lOutput;
    }

    #endregion


    public bool NewWeekGauntlet
    {
        get { return m_NewWeekGauntletIcon; }
        set
        {
            m_NewWeekGauntletIcon = value;
        }
    }

    public bool IsGauntletFinished()
    {
        // 8 is the value of ALL_BOSSES_DONE.
        return GauntletState >= 8;
    }

    /// <summary>
    /// Sum of best times in milliseconds. Bosses without a time add 0.
    /// </summary>
    public int GetTotalGauntletTime()
    {
        int lTotal = 0;
        for (int i = 0; i < (int)EGauntletState.ALL_BOSSES_DONE; ++i)
        {
            lTotal += m_GauntletTimes[i];
        }

        return lTotal;
    }

    public bool HasServerTime {
        get
        {
            return m_HasServerTime;
        }

        // Every assignment, including false or a repeated value, invokes OnServerConnect.
        // UpdateNextGauntletTime assigns it on each server response.
        set
        {
            m_HasServerTime = value;
            if (OnServerConnect != null)
                OnServerConnect();
        }
    }
}
