/*
 * Gathers statistics for one battle at a time and reports them through the shared AnalyticsManager
 * as arrays of named parameters. StartBattle clears the counters and snapshots the two knights and
 * the equipped powers. The On... callbacks bump those counters while the battle runs. EndBattle
 * stores the result and mission data, sends the end-of-battle events and clears the counters
 * again. Gauntlet and random-mission progress are read from and written to game-wide singletons,
 * so the order StartBattle, callbacks, EndBattle matters. The define keeps calls to the
 * Conditional methods in this file compiled in.
 */
#define ENABLE_ANALYTICS

using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using BelmeZa;
using UnityEngine;

public class BattleAnalytics
{

    private string					m_MissionId					= null;
    /// <summary>
    /// Holds one entry per distinct power equipped at battle start, each mapped to how many times
    /// it was used. Powers that are not keys here are never counted.
    /// </summary>
    private Dictionary<EPower, int>	m_PowerUsedByPower			= new Dictionary<EPower, int>();
	private EKnightType				m_FirstKnight				= EKnightType.None;
	/// <summary>
	/// Starts at 1 in StartBattle because the first knight is the active one when the battle
	/// begins; the second knight starts at 0.
	/// </summary>
	private int						m_FirstKnightTimeUsed		= 0;
	private EKnightType				m_SecondKnight				= EKnightType.None;
	private int						m_SecondKnightTimeUsed		= 0;
	private int						m_ChargeAttackUsed			= 0;
	private int						m_HealthGained				= 0;
	private int						m_HealtLost					= 0;
	private EBattleType				m_BattleType				= EBattleType.NONE;
	/// <summary>
	/// Has no initializer and is not touched by Reset, so it keeps the previous battle's result
	/// until EndBattle overwrites it.
	/// </summary>
	private EBattleResult			m_BattleResult;
    private MissionData             m_MissionData               = null;
    /// <summary>
    /// Neither this field nor m_MissionId is cleared by Reset; only StartBattle overwrites them.
    /// </summary>
    private bool                    m_IsRandomMission           = false;
    private AnalyticsManager        m_Manager                   = null;


    public BattleAnalytics(AnalyticsManager aManager)
	{
        m_Manager = aManager;
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void Reset()
	{
		m_PowerUsedByPower.Clear();
		m_FirstKnight			= EKnightType.None;
		m_FirstKnightTimeUsed	= 0;
		m_SecondKnight			= EKnightType.None;
		m_SecondKnightTimeUsed	= 0;
		m_ChargeAttackUsed		= 0;
		m_HealthGained			= 0;
		m_HealtLost				= 0;
        m_BattleType            = EBattleType.NONE;
	}

	// STAT TRACKING
	[Conditional("ENABLE_ANALYTICS")]
    public void StartBattle(string aMissionId, EKnightType aFirstKnight, EKnightType aSecondKnight, EBattleType aBattleType, bool aRandomMission, EChallengeRarity aRarety)
	{
        // Set before Reset; Reset does not touch it, so the order of these two lines is free. The
        // id is later read by every event built with CreateParameterArrayWithMissionId.
        m_MissionId = aMissionId;
        
		Reset();

		// The gauntlet-start event is checked before the new battle type is stored, using the
		// argument directly.
		if(aBattleType == EBattleType.BOSS_GAUNTLET)
		{
			LogGauntletStarted();
		}

		m_BattleType	= aBattleType;
		m_FirstKnight	= aFirstKnight;
		// Counts the starting knight as one use, so a battle with no switches reports first knight
		// 1, second knight 0.
		m_FirstKnightTimeUsed++;
		m_SecondKnight	= aSecondKnight;

		// SETUP PLAYER STATE SNAPSHOT
		ReadOnlyCollection<EPower> lSelectedPowers;
		// Relies on the enum's declared order: every battle type after BOSS_MINIBOSS_DEFEAT takes
		// its powers from ComboPowerManager, the rest from InventoryManager.
		if(aBattleType > EBattleType.BOSS_MINIBOSS_DEFEAT)
		{
			lSelectedPowers = ComboPowerManager.Instance.GetEquippedPowers();
		}
		else
		{
			lSelectedPowers = InventoryManager.Instance.GetEquippedPowers();
		}

		// Both sources must return at least three entries, because indexes 0 to 2 are read without
		// a length check.
		InitSelectedPowers(lSelectedPowers[0], lSelectedPowers[1], lSelectedPowers[2]);

        m_IsRandomMission = aRandomMission;
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void LogGauntletStarted()
	{
		int lCurrentGauntletState = ProgressionManager.Instance.BossProgressionManager.GauntletState;
		// The event is sent only when the gauntlet state is exactly 0.
		if(lCurrentGauntletState == 0)
		{
			m_Manager.LogEvent(AnalyticsEvent.StartedGauntlet);
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void LogGauntletBossFinished()
	{
		int lCurrentGauntletState	= ProgressionManager.Instance.BossProgressionManager.GauntletState;
		// The mission's index in its zone selects the slot in the per-boss try and time arrays
		// below. m_MissionData must already have been set by EndBattle.
		int lCurrentBossIndex		= m_MissionData.m_IndexInZone;

		// if we just finish gauntlet
		if(lCurrentGauntletState == 7)
		{
			m_Manager.LogEvent(AnalyticsEvent.FinishedGauntlet);
		}

        //after complete gauntlet
        //replayed a boss once
		if(lCurrentGauntletState == 8 && !ProgressionManager.Instance.BossProgressionManager.m_GauntletReplayedOnce)
		{
			m_Manager.LogEvent(AnalyticsEvent.GauntletMissionReplayedOnce);
			ProgressionManager.Instance.BossProgressionManager.m_GauntletReplayedOnce = true;
			SaveManager.Instance.SaveGameData(null, true);
		}

		string[] lParameters;
		// Eight parameters: the mission id at index 2 and the gauntlet values at indexes 3 to 8.
		// Across this file, the highest index written always equals the count passed in.
		CreateParameterArrayWithMissionId(8, out lParameters);

		// GauntletBoss
		// NumberOfTry
		// TimeToBeat
		// GauntletTime
		// GauntletBossResult
		// IsLegoIDLogged

		//set gauntlet parameters
		m_Manager.SetupParameter("GauntletBoss", m_MissionData.MinibossEnemyType.ToString(), 3, ref lParameters);
		m_Manager.SetupParameter("Battle Result", m_BattleResult.ToString(), 4, ref lParameters);
		
		
		
		//gauntlet set try amount
		ProgressionManager.Instance.BossProgressionManager.m_NbTryOnCurrentGauntlet[lCurrentBossIndex] ++;
		int lgauntletTry = 	ProgressionManager.Instance.BossProgressionManager.m_NbTryOnCurrentGauntlet[lCurrentBossIndex];
		int lgauntletTime = ProgressionManager.Instance.BossProgressionManager.m_GauntletTimes[lCurrentBossIndex];
		int gauntletTotalTime = ProgressionManager.Instance.BossProgressionManager.GetTotalGauntletTime();

		//grouping and parsing amount try yes
		EGauntletBossReplay lCategory = AnalyticsManager.ProgressionAnalytics.GauntletReplayGrouping(lgauntletTry);
		m_Manager.SetupParameter("Number of try", lCategory.ToString(), 5, ref lParameters);

		//grouping and parsing time to beat
		TimeSpan tSpan1 = TimeSpan.FromMilliseconds(lgauntletTime);
		// Only the hours, minutes and seconds components are formatted, so any whole days are
		// dropped. For example, 3,725,000 ms becomes "1h02m05s".
		string lTime1 = string.Format(@"{0}h{1:D2}m{2:D2}s",tSpan1.Hours,tSpan1.Minutes,tSpan1.Seconds);		
		m_Manager.SetupParameter("Time to beat", lTime1, 6, ref lParameters);

		//grouping and parsing gauntlet Total time
		TimeSpan tSpan2 = TimeSpan.FromMilliseconds(gauntletTotalTime);
		string lTime2 = string.Format(@"{0}h{1:D2}m{2:D2}s",tSpan2.Hours,tSpan2.Minutes,tSpan2.Seconds);
		m_Manager.SetupParameter("Gauntlet Total time", lTime2, 7, ref lParameters);

		//is lego id logged condition
		m_Manager.SetupParameter("Is LegoId logged", LegoIdManager.Instance.IsTokenRetrieved.ToString(), 8, ref lParameters);

		m_Manager.LogEventWithParameters(AnalyticsEvent.GauntletBossBattle, lParameters);
	}
        
	////////////////////////

	[Conditional("ENABLE_ANALYTICS")]
	public void EndBattle(EBattleResult aResult, int aKnightHealth, MissionData aMissionData)
	{
        // Random-mission completion is recorded here for a Win or a Lose only. Any other result
        // skips CompleteRandomMission but is still logged below.
        if (aMissionData.m_IsRandomBattle)
        {
            //HARDCODE if is challenge win / loose
            EChallengeRarity lChallengeRarity = aMissionData.m_ChallengeDataList != null && aMissionData.m_ChallengeDataList.Length > 0
                                                && aMissionData.m_ChallengeDataList[0] != null
                                                ? aMissionData.m_ChallengeDataList[0].m_Rarity : EChallengeRarity.COMMON;
            
            if (aResult == EBattleResult.Win)
            {
                RandomMissionTimerManager.Instance.CompleteRandomMission(lChallengeRarity, true);
            }
            else if (aResult == EBattleResult.Lose)
            {
                RandomMissionTimerManager.Instance.CompleteRandomMission(lChallengeRarity, false);
            }
        }

		// Result and mission data have to be stored before LogEndBattleEvents, which reads both.
		// Reset runs last so the counters are still intact while the events are built.
		m_BattleResult	= aResult;
        m_MissionData   = aMissionData;
        LogEndBattleEvents();
		Reset();
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void OnKnightSwitched(EKnightType aNewKnightActive)
	{
		// If both slots hold the same knight type, only the first counter ever increases. A knight
		// in neither slot is ignored.
		if(m_FirstKnight == aNewKnightActive)
		{
			m_FirstKnightTimeUsed++;
		}
		else if(m_SecondKnight == aNewKnightActive)
		{
			m_SecondKnightTimeUsed++;
		}
		else
		{
			// should never happend...
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void OnChargeAttackDone()
	{
		m_ChargeAttackUsed++;
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void OnKnightReceivedDammage(int aDammage)
	{
		m_HealtLost += aDammage;
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void OnKnightHealed(int aHealingReceived)
	{
		m_HealthGained += aHealingReceived;
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void LogPlayerKilled(EKnightType aKnight, HitData aHitData)
	{
		string[] lParameters;
		// The hitter is cast with as, so a hitter that is not an EnemyController gives null here
		// and the monster is reported as NONE.
		EnemyController lEnemyAtFault	= aHitData.Hitter   != null
											? aHitData.Hitter	as EnemyController
											: null;
		EEnemy lEnemyType		= lEnemyAtFault != null
									? lEnemyAtFault.EnemyType
									: EEnemy.NONE;

		CreateParameterArrayWithMissionId(4, out lParameters);

		/////////////////////////////
		// Extract data to send in that event
		m_Manager.SetupParameter("Monster ID", lEnemyType.ToString(), 3, ref lParameters);

		// The same index 4 carries either a battlesuit key or a knight key, depending on whether
		// the killed unit is a mech.
		if (MechUtil.IsMech(aKnight))
		{
			m_Manager.SetupParameter("Battlesuit ID", aKnight.ToString(), 4, ref lParameters);
		}
		else
		{
			m_Manager.SetupParameter("Knight ID", aKnight.ToString(), 4, ref lParameters);
		}
		
		/////////////////////////////
		// Send event
		m_Manager.LogEventWithParameters(AnalyticsEvent.PlayerKilled, lParameters);
	}


	[Conditional("ENABLE_ANALYTICS")]
	void InitSelectedPowers(EPower aFirst, EPower aSecond, EPower aThird)
	{
		// Clearing the dictionary first means only the three powers passed in can be counted
		// during this battle.
		m_PowerUsedByPower.Clear();
		AddSelectedPower(aFirst);
		AddSelectedPower(aSecond);
		AddSelectedPower(aThird);
	}

	[Conditional("ENABLE_ANALYTICS")]
	void AddSelectedPower(EPower aPower)
	{
		// NONE slots are skipped and a duplicate power keeps its single entry, so the dictionary
		// ends up with zero to three keys, each starting at 0.
		if(aPower != EPower.NONE)
		{
            if (!m_PowerUsedByPower.ContainsKey(aPower))
            {
                m_PowerUsedByPower.Add(aPower, 0);
            }
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void OnPowerUsed(EPower aPower)
	{
        // Uses of powers that were not equipped at battle start are dropped rather than added as
        // new keys.
        if (m_PowerUsedByPower.ContainsKey(aPower))
        {
            m_PowerUsedByPower[aPower]++;
        }
        else
        {
            // it doesn't matter because this is for a mech and then doesn't have power
        }
	}

	[Conditional("ENABLE_ANALYTICS")]
	void LogEndBattleEvents()
	{
		// The events go out in a fixed order: powers, knight or battlesuit, gems, gauntlet boss,
		// then the random-mission events.
		LogPowerUsedInBattleEvent();
		
        // These four mech battle types report the battlesuit event. Every other type reports the
        // two-knight usage event.
        if (m_BattleType == EBattleType.MECH_EASY || m_BattleType == EBattleType.MECH_FORBIDDEN ||
            m_BattleType == EBattleType.MECH_HARD || m_BattleType == EBattleType.MECH_REGULAR)
        {
            LogMechUsedInBattleEvent();
        }
        else
        {
            LogKnightUsedInBattleEvent();
        }

		LogGemUsedInBattle();

		if(m_BattleType == EBattleType.BOSS_GAUNTLET)
		{
			LogGauntletBossFinished();
		}

        if (m_IsRandomMission)
        {
            // The flag is set before the sequence event is logged. RandomMissionReady later reads
            // it to decide whether the sequence continues or restarts at 1.
            BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayed = true;            
            RandomMissionLogSequence();
            LogRandomMissionCompleted();
        }
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void LogGemUsedInBattle()
	{
		//send event mission finished if gem battle wins
		//"MissionPlayed", "Gems count in combat " , values : 0,1,2
		if(m_BattleResult == EBattleResult.QuitTryPower)
		{
			return;
		}

		string[] lpParameters;
		List<Gem> lEquippedGemData = CraftingManager.Instance.GetEquippedGem();
		// At most two gems are reported. With three equipped gems the count is 2, the array size
		// is 5 and indexes 2 to 5 are filled.
		int lGemEquippedCount = Math.Min(lEquippedGemData.Count, 2); //max of 2

		//Message generate parameter count
		m_Manager.CreateParameterArray(3 + lGemEquippedCount, out lpParameters, true); //"Mission Id", "Gems count in combat" x2
			
		//setup parameters
		m_Manager.SetupParameter
		(
			"Gems count in combat",
			lGemEquippedCount.ToString(),
			2, // the index is 0-based
			ref lpParameters
		);

		// The key at index 3 changes with the outcome. Its value is the gem count either way.
		string lEventName = m_BattleResult == EBattleResult.Win ? "Mission Finished" : "Mission UnFinished";

		m_Manager.SetupParameter
		(
			lEventName,									//call it missions finished for winning and unfinished for lost
			lGemEquippedCount.ToString(),									
			3, // the index is 0-based
			ref lpParameters
		);


		if(lGemEquippedCount > 0)
		{
			m_Manager.SetupParameter
			(
				"Gem 1 Used",
				BelmeZa.MonoSingleton<AnalyticsManager>.Instance.GetGemUsed(lEquippedGemData[0]).ToString(),
				4, // the index is 0-based
				ref lpParameters
			);
		}

		if(lGemEquippedCount > 1)
		{
			m_Manager.SetupParameter
			(
				"Gem 2 Used",
				BelmeZa.MonoSingleton<AnalyticsManager>.Instance.GetGemUsed(lEquippedGemData[1]).ToString(),
				5, // the index is 0-based
				ref lpParameters
			);
		}

		//Send final event
		m_Manager.LogEventWithParameters
		(
			AnalyticsEvent.MissionPlayed,
			lpParameters
		);
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void LogPowerUsedInBattleEvent()
	{
		string[] lParameters;
		// Two entries per power, after the mission id. With three powers the count is 8, the
		// mission id sits at index 2 and the powers fill 3/4, 5/6 and 7/8.
		int parameterCount = 2 + m_PowerUsedByPower.Count * 2; // mission Id + 2 parameters per power equipped.
		int powerId = 1;

		// Create parameter array with mission Id
		CreateParameterArrayWithMissionId(parameterCount, out lParameters);

		foreach(KeyValuePair<EPower,int> pair in m_PowerUsedByPower)
		{
			// powerId starts at 1, so the first power writes indexes 3 and 4.
			int index = 3 + (powerId - 1) * 2;

			m_Manager.SetupParameter("Power ID " + powerId, pair.Key.ToString(), index, ref lParameters);
			m_Manager.SetupParameter(powerId + " Amount Of Times Used", pair.Value.ToString(), index + 1, ref lParameters);

			powerId++;
		}

		m_Manager.LogEventWithParameters(AnalyticsEvent.PowerUsedInBattle, lParameters);
	}


	[Conditional("ENABLE_ANALYTICS")]
	private void LogKnightUsedInBattleEvent()
	{
		string[] lParameters;
		// No mission id here: the two knight ids and their use counts fill indexes 2 to 5.
		int lParameterCount = 5; // count 4 parameters and one for the name
		m_Manager.CreateParameterArray(lParameterCount, out lParameters, true);

		m_Manager.SetupParameter("Knight ID 1", m_FirstKnight.ToString(), 2, ref lParameters);
		m_Manager.SetupParameter("Knight 1 Number Of Time Used", m_FirstKnightTimeUsed.ToString(), 3, ref lParameters);

		m_Manager.SetupParameter("Knight ID 2", m_SecondKnight.ToString(), 4, ref lParameters);
		m_Manager.SetupParameter("Knight 2 Number Of Time Used", m_SecondKnightTimeUsed.ToString(), 5, ref lParameters);

		m_Manager.LogEventWithParameters(AnalyticsEvent.KnightUsedInBattle, lParameters);
	}

	[Conditional("ENABLE_ANALYTICS")]
	private void LogMechUsedInBattleEvent()
	{
		string[] lParameters;

		m_Manager.CreateParameterArray(2, out lParameters, true);

		// Only the first slot is reported, because this event carries a single battlesuit.
		m_Manager.SetupParameter("BattleSuit Used", m_FirstKnight.ToString(), 2, ref lParameters);

		m_Manager.LogEventWithParameters(AnalyticsEvent.BattleSuitUsedInBattle, lParameters);
	}

	/////////////////////////////////
	// COMMON STAT METHODS
	/////////////////////////////////
	void CreateParameterArrayWithMissionId(int aParameterCount, out string[] aParameters)
    {
        m_Manager.CreateParameterArray(aParameterCount, out aParameters, true);
        m_Manager.SetupParameter("Mission Id", m_MissionId.ToString(), 2, ref aParameters);
    }


    [Conditional("ENABLE_ANALYTICS")]
    void LogRandomMissionCompleted()
    {
        // These counters are read after EndBattle has already called CompleteRandomMission for a
        // Win or Lose result.
        int lBronzeMissionAttempts    = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.BronzeMissionFlurry.m_NumberMissionPlayed;
        int lSilverMissionAttempts    = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.SilverMissionFlurry.m_NumberMissionPlayed;
        int lGoldMissionAttempts      = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.GoldMissionFlurry.m_NumberMissionPlayed;
        int lBronzeMissionVictory     = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.BronzeMissionFlurry.m_NumberMissionWon;
        int lSilverMissionVictory     = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.SilverMissionFlurry.m_NumberMissionWon;
        int lGoldMissionVictory       = BelmeZa.MonoSingleton<RandomMissionTimerManager>.Instance.GoldMissionFlurry.m_NumberMissionWon;

        string[] lParameters;
        m_Manager.CreateParameterArray(7, out lParameters, true);
        m_Manager.SetupParameter("AttemptsBronze", lBronzeMissionAttempts.ToString(), 2, ref lParameters);
        m_Manager.SetupParameter("VictoryBronze", lBronzeMissionVictory.ToString(), 3, ref lParameters);
        m_Manager.SetupParameter("AttemptsSilver", lSilverMissionAttempts.ToString(), 4, ref lParameters);
        m_Manager.SetupParameter("VictorySilver", lSilverMissionVictory.ToString(), 5, ref lParameters);
        m_Manager.SetupParameter("AttemptsGold", lGoldMissionAttempts.ToString(), 6, ref lParameters);
        m_Manager.SetupParameter("VictoryGold", lGoldMissionVictory.ToString(), 7, ref lParameters);

        m_Manager.LogEventWithParameters(AnalyticsEvent.RandomMissionCompleted, lParameters);
    }

    //in case of victory and defeat
    void RandomMissionLogSequence()
    {
        string[] lParameters;
        m_Manager.CreateParameterArray(2, out lParameters, true);
        m_Manager.SetupParameter("Random mission sequence", BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayedSequence.ToString(), 2, ref lParameters);

        m_Manager.LogEventWithParameters(AnalyticsEvent.RandomMissionSequence, lParameters);
    }

    /// <summary>
    /// Each time a random mission becomes ready, the sequence grows by 1 if a random mission was
    /// played since the last call and otherwise restarts at 1. The played flag is then cleared.
    /// Example: ready gives 1, play then ready gives 2, ready again without playing gives 1.
    /// </summary>
    public void RandomMissionReady()
    {
        if (BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayed == true)
        {
            BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayedSequence++;
        }
        else
        {
            BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayedSequence = 1;
        }

        BelmeZa.MonoSingleton<AnalyticsManager>.Instance.RandomMissionPlayed = false;
    }

}
