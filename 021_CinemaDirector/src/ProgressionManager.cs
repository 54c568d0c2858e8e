/*
 * Keeps the player's campaign progression as a scene singleton: XP and team level, unlocked
 * knights and mechs, a two-slot party, completed missions, and the daily bonus, stud and cutscene
 * flags. It owns one instance of each progression sub-manager, and static properties reach them
 * through the singleton instance. InitProgression must run before the party or unlock methods are
 * used: it resets XP and level, sets up the sub-managers, sizes and empties the party, unlocks the
 * starting roster and finally loads the design data. Loading, saving and cloud merging each handle
 * this class's own fields and then pass the same SaveGameData on to most sub-managers and the
 * ChallengeManager. The file also defines quest data classes whose progress is computed from
 * unlocked powers and which can be ordered by completion ratio and then by memory-bit reward.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ObreVik;
using BelmeZa;

public class ProgressionManager : MonoSingleton<ProgressionManager>, ISavedGameDataApplicator
{
	public int MaxLevel = 100;

	//Managers
	public PowerProgressionManager PowerProgression = new PowerProgressionManager();
	public KnightProgressionManager KnightProgression = new KnightProgressionManager();
	public KnightEquipmentProgressionManager EquipmentProgression = new KnightEquipmentProgressionManager();
	public GarageProgressionManager GarageProgression = new GarageProgressionManager();
	public ZoneProgressionManager ZoneProgression = new ZoneProgressionManager();
	public PowerQuestProgressionManager PowerQuestProgression = new PowerQuestProgressionManager();
    public BossProgressionManager BossProgressionManager = new BossProgressionManager();

	//Point in the world map where the player has placed the Fortrex, in Local Space of the worldmap
	public Vector3 m_FortrexPos;

	//Designdata
	public RData m_DesignDataRdata;
	/// <summary>
	/// Stays null until the LoadDesignData coroutine started by InitProgression has finished, so
	/// m_DesignData returns null before then.
	/// </summary>
	DesignData m_DesignDataLoaded;

	public EZone m_FortrexZone = EZone.Knightonia;

	public DesignData m_DesignData { get { return m_DesignDataLoaded; } }
    public EKnightType m_SelectedKnightType = EKnightType.None;

    [Header("ARENA SPECIFIC DATA")]
    public RData m_ArenaRData = null;
    /// <summary>
    /// Declared here but never assigned in this class; the arena manager receives its data straight
    /// from m_ArenaRData.target during InitProgression.
    /// </summary>
    ArenaData m_ArenaData;
    public ArenaManager ArenaProgression = new ArenaManager();

    public RData m_SquireBotSoundBank;
    public RData m_ArenaSoundbank;
    public RData[] m_ArenaDataFXToPreload;

    public PlaythroughFactor m_PlaythroughFactor;
	/// <summary>
	/// Both factors read m_PlaythroughFactor on every access, so a change to that asset shows up
	/// immediately, with no cached copy to update.
	/// </summary>
	public float HPReductionFactor{ get{ return m_PlaythroughFactor.m_HPReduction; } }
	public float DamageReductionFactor{ get{ return m_PlaythroughFactor.m_DamageReduction; } }

    public System.DateTime m_DeviceDateTime;

    //Stud Spawn
    public int m_StudSpawnDay = -1;                                 //The day the Stud will spawn
    public int m_StudType = -1;                                      //Type of Stud : -1 is not decided yet, 0 is normal for the day, 1 is golden Quest later on
    public int m_StudSpawned = 0;                                   //1 if the stud has been spawned

    public bool m_SonarDailyTutoShown = false;                      //1 if the sonar daily tuto has been shown

    public List<WatchedCutscene> m_CutsceneWatched = new List<WatchedCutscene>();   //Cutscene already watched
    public bool m_NeedsToSeeWhatsNewPopup = false;                                  //set ot false after whatsNewPopup has been seen

    public int m_LastDayPlayed = -1;                                //from 0 to 6 with 0 = Monday

    //Daily bonus chest
    public int m_DailyBonusChoosedChest = -1;
    /// <summary>
    /// This instance is replaced on load and written to the save by reference, so after a load the
    /// field and the save data hold the same timer object.
    /// </summary>
    public PersistentTimer m_DailyBonusTimer = new PersistentTimer("DailyBonusTimer");
    public bool m_DailyBonusTutorialDone = false;

    #region Member Variables

    private bool m_TVPowerRewardReceived;

    /// <summary>
    /// Knights and mechs share this one list in unlock order; GetUnlockedKnightList and
    /// GetUnlockedMechList split it with MechUtil.IsMech on each call.
    /// </summary>
    private List<EKnightType> mUnlockedPlayer = new List<EKnightType>();

    private List<EKnightType> m_UnlockedKnightAlterable = new List<EKnightType>();

    /// <summary>
    /// The initial capacity of 2 is what ClearParty uses as the number of party slots, so changing
    /// it changes the party size.
    /// </summary>
    private List<EKnightType> mParty = new List<EKnightType>(2);
    
    /// <summary>
    /// Can hold the same mission order more than once, because CompleteMission appends without
    /// checking; IsMissionCompletedMoreThanOnce counts those repeats.
    /// </summary>
    private List<int> mMissionCompleted = new List<int>();
    private int m_HighestCompletedMissionOrder = -1;
    private List<int> m_MonstroxMissionZapped = new List<int>();
    
    int mFightWinCount = 0;
    EScanType m_LastScanType = EScanType.ScanOnlyPower;

    int mTeamLevel = 1;
    int mEarnedXP = 0;

    #endregion

    #region Properties

    /// <summary>
    /// Each static accessor dereferences MonoSingleton&lt;ProgressionManager&gt;.Instance, so it
    /// works only once that singleton exists.
    /// </summary>
    public static PowerProgressionManager PowerProgressionManager
	{ 
		get{   return MonoSingleton<ProgressionManager>.Instance.PowerProgression; }
	}
	
	public static KnightProgressionManager KnightProgressionManager
	{
		get{   return MonoSingleton<ProgressionManager>.Instance.KnightProgression; }
	}
	
	public static KnightEquipmentProgressionManager EquipmentProgressionManager
	{
		get{   return MonoSingleton<ProgressionManager>.Instance.EquipmentProgression; }
	}
	
	public static GarageProgressionManager GarageProgressionManager
	{
		get{   return MonoSingleton<ProgressionManager>.Instance.GarageProgression; }
	}

    public static ArenaManager ArenaProgressionManager
    {
        get { return MonoSingleton<ProgressionManager>.Instance.ArenaProgression; }
    }

    public int OpenChestCount
    {
        get;
        set;
    }

    public EScanType LastScanType
    {
        get { return m_LastScanType; }
        // MechMissionIntro is ignored, so the previous scan type stays recorded; the load path
        // also goes through this setter and drops that value from a save in the same way.
        set
        {
            if (value != EScanType.MechMissionIntro)
            {
                m_LastScanType = value;
            }
        }
    }

    public int EarnedXP
    {
        get { return mEarnedXP; }
    }

    public int TeamLevel
    {
        get { return mTeamLevel; }
    }

    public ReadOnlyCollection<int> CompletedMissionList
    {
        // The wrapper is a live read-only view over the internal list, not a snapshot, so it
        // reflects missions completed after it was obtained.
        get { return mMissionCompleted.AsReadOnly(); }
    }
    public int HighestCompletedMissionOrder
    {
        get { return m_HighestCompletedMissionOrder; }
        set { m_HighestCompletedMissionOrder = value; }
    }

    /// <summary>
    /// The story missions are the mission orders 0 to MissionManager.LAST_MISSION_IN_2017_ID.
    /// </summary>
    public int TotalStoryMissions
    {
        get { return MissionManager.LAST_MISSION_IN_2017_ID + 1; }
    }

    /// <summary>
    /// Story missions completed at least once; repeats count once.
    /// </summary>
    public int TotalStoryMissionsCompleted
    {
        get
        {
            int count = 0;
            // Checks each story order from 0 up to TotalStoryMissions - 1 once, so duplicate
            // entries are not counted twice and orders outside that range are ignored. For
            // example, with completed orders [0, 1, 1, 5] and TotalStoryMissions = 4, the count is
            // 2.
            for (int i = 0; i < TotalStoryMissions; i++)
            {
                if (mMissionCompleted.Contains(i))
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// The weekly boss is the gauntlet's; it counts as revealed once its new week is no longer flagged.
    /// </summary>
    public bool m_WeeklyBossNodeRevealed { get { return !BossProgressionManager.NewWeekGauntlet; } }
    public bool TVPowerRewardReceived
    {
        get { return m_TVPowerRewardReceived; }
        set { m_TVPowerRewardReceived = value; }
    }

    public event System.Action<int> OnTeamlevelUp;

    #endregion

    #region Init Methods

    protected override void Init() {}
	
	/// <summary>
	/// Waits for the RData load, takes its target as DesignData (the "as" cast gives null for any
	/// other type) and then disposes the RData, so the RData cannot be read again after this runs.
	/// </summary>
	IEnumerator LoadDesignData()
	{
		//load datas
		yield return m_DesignDataRdata.Load();
		m_DesignDataLoaded = m_DesignDataRdata.target as DesignData;
        m_DesignDataRdata.Dispose();
	}

	//Called once at the beginning of the game only. It does not get reset after the player dies.
	public IEnumerator InitProgression()
	{
		mEarnedXP = 0;
		mTeamLevel = 1;

		// Runs first because the knight unlocks further down trigger level-based knight updates,
		// and AddEarnedXp reads the level from CharacterLevelManager.
		MonoSingleton<CharacterLevelManager>.Instance.InitProgressionTables();

		EquipmentProgression.Init(MonoSingleton<InventoryManager>.Instance);
		KnightProgression.Init(this);
		ZoneProgression.Init();
        PowerQuestProgression.Init();
        BossProgressionManager.Init();
        // m_ArenaRData must already have its target loaded; otherwise the cast passes null to the
        // arena manager.
        ArenaProgression.Init(m_ArenaRData.target as ArenaData);
        
		//Emptyd the party of all players.
		ClearParty();

		//Unlock default players
		UnlockInitialKnights();

		// Runs last and is awaited, so callers that yield on InitProgression see m_DesignData set
		// once it returns.
		yield return StartCoroutine(LoadDesignData());
	}

	#endregion

	#region Unlock Methods

	void UnlockInitialKnights()
	{
		UnlockCharacter(EKnightType.Clay);
		UnlockCharacter(EKnightType.ClayMech);
		UnlockCharacter(EKnightType.Macy);
		UnlockCharacter(EKnightType.Aaron);
		UnlockCharacter(EKnightType.Lance);
		UnlockCharacter(EKnightType.Axl);
	}

	public void UnlockAllCharacters()
	{
		UnlockCharacter(EKnightType.Clay);
		UnlockCharacter(EKnightType.Lance);
		UnlockCharacter(EKnightType.Macy);
		UnlockCharacter(EKnightType.Aaron);
		UnlockCharacter(EKnightType.Axl);
		UnlockCharacter(EKnightType.ClayMech);
		UnlockCharacter(EKnightType.LanceMech);
		UnlockCharacter(EKnightType.MacyMech);
		UnlockCharacter(EKnightType.AaronMech);
		UnlockCharacter(EKnightType.AxlMech);
	}

	/// <summary>
	/// An unlock happens once per type, and each new type is also set up in the knight, equipment
	/// and vehicle managers; repeated calls, such as loading a save that lists a starting knight
	/// again, do nothing.
	/// </summary>
	public void UnlockCharacter(EKnightType aKnightType)
	{
		if(mUnlockedPlayer.IndexOf(aKnightType) == -1)
		{
			mUnlockedPlayer.Add(aKnightType);
            KnightProgression.UpdateKnightProgressionDataFromTeamLevelAsync(aKnightType);
            EquipmentProgression.InitKnightProgression(aKnightType, false);
            GarageProgression.InitVehiculeProgression(aKnightType);
		}
	}

	public void CompleteMission( int aMissionOrder ) 
	{
		//if the fight is an arena, do not complete the mission because it can cause some issues.
        if (MonoSingleton<CombatManager>.Instance.MissionData != null
            && MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA)
		{
			return;
		}

		// Appended even when the order is already present, so repeat completions stay in the list;
		// the highest order only ever rises here.
		mMissionCompleted.Add( aMissionOrder );
		
		if(aMissionOrder > m_HighestCompletedMissionOrder)
		{
			m_HighestCompletedMissionOrder = aMissionOrder;
		}
	}

	public void OnWinFight()
	{
		mFightWinCount++;
	}
	
	public int GetFightWinCount()
	{
		return mFightWinCount;
	}

	public ReadOnlyCollection<EKnightType> GetParty()
	{
		return mParty.AsReadOnly();
	}

	//empty the party of all players.
	public void ClearParty()
	{
		//Fill up the list to max size.
		while(mParty.Count < mParty.Capacity)
		{
			mParty.Add( EKnightType.None );
		}

		//empty it.
		for ( int i = 0; i < mParty.Count; i++ )
		{
			mParty[i] = EKnightType.None;
		}
	}
	
	/// <summary>
	/// Removes the knight first so that it never holds two slots, then puts it in the first None
	/// slot; with no free slot the call does nothing. For example, [Clay, None] plus Macy gives
	/// [Clay, Macy]; adding Clay again first gives [None, Macy] and then [Clay, Macy]; adding Lance
	/// to [Clay, Macy] leaves it unchanged.
	/// </summary>
	public void AddPlayerToParty( EKnightType aPlayer )
	{
		int freeSlot = 0;

		RemovePlayerFromParty(aPlayer);

		//find a free slot.
		foreach ( EKnightType p in mParty )
		{
			if ( p == EKnightType.None )
			{
				break;
			}

			freeSlot++;
		}

		if ( freeSlot < mParty.Count )
		{
			mParty[freeSlot] = aPlayer;
		}
	}

	public void RemovePlayerFromParty( EKnightType aPlayer )
	{
		if ( mParty.Contains( aPlayer ) )
		{
			int partyslot = mParty.IndexOf( aPlayer );

			//empty the slot.
			mParty[partyslot] = EKnightType.None;
		}
	}

	/// <summary>
	/// The knight's old slot is emptied before the range check, and whatever sits in the target
	/// slot is overwritten without being moved. For example, [Clay, Macy] with Macy put in slot 0
	/// gives [Macy, None]. Callers must pass a non-negative index, because only the upper bound is
	/// checked.
	/// </summary>
	public void AddPlayerToPartySlotIndex( EKnightType aPlayer, int aSlotIndex )
	{
		if (mParty.Contains(aPlayer))
		{
			// if the knight is already in the party, we remove it
			int partyslot = mParty.IndexOf(aPlayer);
			
			//empty the slot.
			mParty[partyslot] = EKnightType.None;
		}
		
		if(aSlotIndex < mParty.Count)
		{
			mParty[aSlotIndex] = aPlayer;
		}
	}

	/// <summary>
	/// Counts only the slots that are not None, so an empty party gives 0 even though the list
	/// always holds two entries.
	/// </summary>
	public int GetPartyCount()
	{
		int count = 0;
		for( int i = 0; i < mParty.Count; i++)
		{
			if(mParty[i] != EKnightType.None)
			{
				count++;
			}
		}

		return count;
	}

	public EKnightType GetLastFirstUsedKnight()
	{
		// Slot 0 only is used, with Clay as the default when it is empty. Values numerically at or
		// above EKnightType.AxlMech are replaced with Clay, so this relies on the enum's declared
		// order.
		EKnightType knightType = mParty.Count > 0 && mParty[0] != EKnightType.None ? mParty[0] : EKnightType.Clay;

		//failsafe, a mech cant be in the party! 
		if((int)knightType >= (int)EKnightType.AxlMech)
		{
			knightType = EKnightType.Clay;
		}

		return knightType;
	}

	public EKnightType GetLastFirstUsedMech()
	{
		// This mirrors GetLastFirstUsedKnight: any value numerically below ClayMech, including the
		// fallback that slot 0 would otherwise give, is replaced with ClayMech.
		EKnightType knightType = mParty.Count > 0 && mParty[0] != EKnightType.None ? mParty[0] : EKnightType.ClayMech;

		//failsafe, a knight cant be in the party anymore! 
		if((int)knightType < (int)EKnightType.ClayMech)
		{
			knightType = EKnightType.ClayMech;
		}

		return knightType;
	}

	public ReadOnlyCollection<EKnightType> GetUnlockedKnightList()
	{
		// Builds a new list on each call, so the returned wrapper is a snapshot that later unlocks
		// do not change.
		List<EKnightType> knights = new List<EKnightType>();

		for ( int i = 0; i < mUnlockedPlayer.Count; i++ )
		{
			if ( !MechUtil.IsMech(mUnlockedPlayer[i]) )
			{
				knights.Add(mUnlockedPlayer[i]);
			}
		}
		
		return knights.AsReadOnly();
	}
	
	public ReadOnlyCollection<EKnightType> GetUnlockedMechList()
	{
        List<EKnightType> mechs = new List<EKnightType>();

		for ( int i = 0; i < mUnlockedPlayer.Count; i++ )
		{
			if ( MechUtil.IsMech(mUnlockedPlayer[i]) )
			{
				mechs.Add(mUnlockedPlayer[i]);
			}
		}
		
		return mechs.AsReadOnly();
	}

	public ReadOnlyCollection<EKnightType> GetUnlockedPlayerList()
	{
		return mUnlockedPlayer.AsReadOnly();
	}
	
	public List<EKnightType> GetUnlockedKnightListAlterable()
	{
		// Returns the internal list itself, not a copy, so callers that change it change this
		// manager's state.
		return m_UnlockedKnightAlterable;
	}
	
	public bool IsKnightTypeUnlocked(EKnightType aKnightType)
	{
		return mUnlockedPlayer.Contains( aKnightType );
	}
	
	public bool IsMissionCompleted(int aMissionID)
	{
		return !( mMissionCompleted.IndexOf( aMissionID ) == -1 );
	}

	public bool IsMissionCompletedMoreThanOnce(int aMissionID)
	{
		// Returns as soon as a second match is found; a single completion or none returns false.
		int count = 0;
		for ( int i = 0; i < mMissionCompleted.Count; i++ )
		{
			if(mMissionCompleted[i] == aMissionID) count++;
			if(count>1) return true;
		}
		return  false;
	}
	
	public int GetCompletedForbiddenMissionsCount(WorldMapManager aWorldMapManager)
	{
        return 0;
	}

	#endregion

	#region builds and upgrades

	#region Vehicules

	public bool IsVehicleBuilt(EKnightType aKnightType)
	{
		return GarageProgression.GetVehiculeProgressionByKnight(aKnightType).IsVehiculeFullyBuilded();
	}

	public bool IsEquipmentBuilt(EKnightType aKnightType, EBlueprintEquipmentSlotType aBlueprintEquipmentSlotType)
	{
		return EquipmentProgressionManager.IsEquipmentAtMaxLevel(aKnightType, aBlueprintEquipmentSlotType);
	}

	#endregion
	#endregion
	#region Team Level Progression

	//Team level -- this will be updated when the player reaches a major team XP progression
	public bool AddEarnedXp(int aXPAmountEarned, bool aSkipLevelUpAnim = false)
	{
		bool isTeamLevelUp = false;
		int currentTeamLevel = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel;

		mEarnedXP += aXPAmountEarned;

        mTeamLevel = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel;
		isTeamLevelUp = mTeamLevel > currentTeamLevel;

		if (isTeamLevelUp && OnTeamlevelUp != null && aSkipLevelUpAnim == false)
		   OnTeamlevelUp(currentTeamLevel);

        return isTeamLevelUp;
	}

	#endregion

	#region Reset and SaveData

	/// <summary>
	/// Clears the sub-managers first and re-unlocks the starting knights last, so the setup that
	/// UnlockCharacter triggers in the knight, equipment and garage managers comes after their
	/// clears. The party, the Monstrox zapped list and the daily bonus fields are left as they are.
	/// </summary>
	public void ClearCurrentProgression() //This does not reset the player, it resets the progression from the current moment.
    {
        mEarnedXP = 0;
        mTeamLevel = 1;

        PowerUtil.ResetMasteredPowers();

        mUnlockedPlayer.Clear();

        KnightProgression.ClearCurrentProgression();
        PowerProgression.ClearProgression();
        EquipmentProgression.ClearCurrentProgression();
        GarageProgression.ClearCurrentProgression();

        mMissionCompleted.Clear();
        ZoneProgression.ClearCurrentProgression();

        BossProgressionManager.ClearCurrentProgression();
        MonoSingleton<QuestManager>.Instance.ClearProgression();
        UnlockInitialKnights();
    }

    /// <summary>
    /// A narrower reset than ClearCurrentProgression: powers, garage, bosses and quests are left
    /// untouched, and only the XP, level, unlocks, knight and equipment progression, missions and
    /// zones are reset before the starting knights are unlocked again.
    /// </summary>
    public void DebugNexClearProgressionForTeleport()
    {
        mEarnedXP = 0;
        mTeamLevel = 1;

        mUnlockedPlayer.Clear();

        KnightProgression.ClearCurrentProgression();        
        EquipmentProgression.ClearCurrentProgression();        
        
        mMissionCompleted.Clear();
        ZoneProgression.ClearCurrentProgression();

        UnlockInitialKnights();
    }

    /// <summary>
    /// Called after a save has been applied so the equipment and zone managers can rebuild their
    /// derived state from the loaded data.
    /// </summary>
    public void SetupAfterLoadedSaveGame()
    {
        EquipmentProgression.SetupProgressionAfterLoadedSaveData();
        ZoneProgression.SetupProgressionAfterLoadedSaveData();
    }

	#endregion

	#region Montrox

	public bool HasMonstroxZappedMission(int aMissionOrder)
	{
		return m_MonstroxMissionZapped.Contains( aMissionOrder );
	}
	
	public void MonstroxZapMission(int aMissionOrder)
	{
		// Keeps the list free of duplicates, unlike the completed-mission list.
		if ( !m_MonstroxMissionZapped.Contains( aMissionOrder ) )
		{
			m_MonstroxMissionZapped.Add( aMissionOrder );
		}
	}

	#endregion

    #region Serialization

    /// <summary>
    /// This class's own fields are restored before the sub-managers, and the ChallengeManager is
    /// applied last.
    /// </summary>
    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        ApplyFromProgressionSaveData(aSaveData.m_ProgressionData);

        m_NeedsToSeeWhatsNewPopup = aSaveData.m_NeedsToSeeWhatsNewPopup;
        
        m_FortrexPos = aSaveData.m_WorldMapFortrexPosition;
        m_FortrexZone = aSaveData.m_WorldMapFortrexZone;
        
        PowerProgression.ApplyFromSaveGameData(aSaveData);
        EquipmentProgression.ApplyFromSaveGameData(aSaveData);
        GarageProgression.ApplyFromSaveGameData(aSaveData);
        ZoneProgression.ApplyFromSaveGameData(aSaveData);
        PowerQuestProgression.ApplyFromSaveGameData(aSaveData);
        BossProgressionManager.ApplyFromSaveGameData(aSaveData);
        ArenaProgression.ApplyFromSaveGameData(aSaveData);

        MonoSingleton<ChallengeManager>.Instance.ApplyFromSaveGameData(aSaveData);
    }

    void ApplyFromProgressionSaveData(ProgressionSaveData aProgressionSaveData)
    {
        if (aProgressionSaveData.m_MonstroxMissionZapped != null)
        {
            // Copied into a new list so later zaps do not write into the save object; a null list
            // in the save leaves the current list as it is.
            m_MonstroxMissionZapped = new List<int>(aProgressionSaveData.m_MonstroxMissionZapped);
        }
        m_DeviceDateTime = aProgressionSaveData.m_DeviceDateTime;
        LastScanType = (EScanType)aProgressionSaveData.m_LastScanType;
        TVPowerRewardReceived = aProgressionSaveData.m_TVPowerRewardReceived;

        // Adds the saved XP to whatever this manager already holds without raising OnTeamlevelUp,
        // so it reproduces the saved total only when XP was zeroed first, as InitProgression does.
        AddEarnedXp(aProgressionSaveData.m_EarnedXP, true);

        // Each entry goes through AddPlayerToParty, so duplicates collapse into one slot and
        // entries beyond the two slots are dropped.
        for (int i = 0; i < aProgressionSaveData.m_PlayerParty.Count; i++)
        {
            AddPlayerToParty(aProgressionSaveData.m_PlayerParty[i]);
        }

        // Set before the replay of completed missions, so CompleteMission can only raise it if the
        // list holds a higher order.
        HighestCompletedMissionOrder = aProgressionSaveData.m_HighestCompletedMissionOrder;

        for (int i = 0; i < aProgressionSaveData.m_CompletedMissionIdList.Count; i++)
        {
            CompleteMission(aProgressionSaveData.m_CompletedMissionIdList[i]);
        }

        for (int i = 0; i < aProgressionSaveData.m_UnlockCharacter.Count; i++)
        {
            UnlockCharacter(aProgressionSaveData.m_UnlockCharacter[i]);
        }

        m_StudSpawnDay = aProgressionSaveData.m_StudSpawnDay;
        m_StudSpawned = aProgressionSaveData.m_StudSpawned;
        m_StudType = aProgressionSaveData.m_StudType;
        m_SonarDailyTutoShown = aProgressionSaveData.m_SonarDailyTutoShown;

        if (aProgressionSaveData.m_CutsceneWatched != null)
        {
            // Taken by reference, so the manager and the save object then share one cutscene list.
            m_CutsceneWatched = aProgressionSaveData.m_CutsceneWatched;
        }

        m_LastDayPlayed = aProgressionSaveData.m_LastDayPlayed;
        m_DailyBonusChoosedChest = aProgressionSaveData.m_DailyBonusChoosedChest;
        m_DailyBonusTimer = aProgressionSaveData.m_DailyBonusTimer;
        m_DailyBonusTutorialDone = aProgressionSaveData.m_DailyBonusTutorialDone;
        
        MonoSingleton<LootManager>.Instance.m_CurrentChestRarityIndex = aProgressionSaveData.m_CurrentChestFromRarityCycle;
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        // The progression block is filled in place inside aSaveData rather than replaced.
        ProgressionSaveData progressionSaveData = aSaveData.m_ProgressionData;

        aSaveData.m_NeedsToSeeWhatsNewPopup = m_NeedsToSeeWhatsNewPopup;
        progressionSaveData.m_EarnedXP = EarnedXP;
        // Always written as true, whatever was loaded.
        progressionSaveData.m_IsChargeAttackUnlocked = true;
        // Each list is copied into a new List so that later gameplay changes do not alter the
        // saved data; the cutscene list further down is stored by reference instead.
        progressionSaveData.m_PlayerParty = new List<EKnightType>(GetParty());
        progressionSaveData.m_HighestCompletedMissionOrder = HighestCompletedMissionOrder;
        progressionSaveData.m_CompletedMissionIdList = new List<int>(CompletedMissionList);
        progressionSaveData.m_UnlockCharacter = new List<EKnightType>(GetUnlockedPlayerList());
        progressionSaveData.m_LastScanType = (int)m_LastScanType;
        progressionSaveData.m_TVPowerRewardReceived = TVPowerRewardReceived;
        progressionSaveData.m_DeviceDateTime = m_DeviceDateTime;
        progressionSaveData.m_StudSpawnDay = m_StudSpawnDay;
        progressionSaveData.m_StudSpawned = m_StudSpawned;
        progressionSaveData.m_StudType = m_StudType;
        progressionSaveData.m_SonarDailyTutoShown = m_SonarDailyTutoShown;
        progressionSaveData.m_MonstroxMissionZapped = new List<int>(m_MonstroxMissionZapped);

        aSaveData.m_WorldMapFortrexPosition = m_FortrexPos;
        aSaveData.m_WorldMapFortrexZone = m_FortrexZone;

        PowerProgression.ApplyToSaveGameData(aSaveData);
        EquipmentProgression.ApplyToSaveGameData(aSaveData);
        GarageProgression.ApplyToSaveGameData(aSaveData);
        ZoneProgression.ApplyToSaveGameData(aSaveData);
        PowerQuestProgression.ApplyToSaveGameData(aSaveData);
        BossProgressionManager.ApplyToSaveGameData(aSaveData);
        ArenaProgression.ApplyToSaveGameData(aSaveData);

        MonoSingleton<ChallengeManager>.Instance.ApplyToSaveGameData(aSaveData);

        progressionSaveData.m_CutsceneWatched = this.m_CutsceneWatched;
        progressionSaveData.m_LastDayPlayed = this.m_LastDayPlayed;
        progressionSaveData.m_DailyBonusChoosedChest = m_DailyBonusChoosedChest;
        progressionSaveData.m_DailyBonusTimer = m_DailyBonusTimer;
        progressionSaveData.m_DailyBonusTutorialDone = m_DailyBonusTutorialDone;
        progressionSaveData.m_CurrentChestFromRarityCycle = MonoSingleton<LootManager>.Instance.m_CurrentChestRarityIndex;
    }

    /// <summary>
    /// Merges field by field. XP and the highest mission order take the larger value, flags take
    /// the OR of both sides, and the device date takes the later one. The scan type, stud, cutscene
    /// and daily-bonus fields come from the local save, and the party and Fortrex position come
    /// from whichever save IsNewest picks. The merged lists are expected to exist already, because
    /// the helpers append to them.
    /// </summary>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        ProgressionSaveData mergedProgression = aMergedSaveData.m_ProgressionData;

        ProgressionSaveData localProgression = aLocalSaveData.m_ProgressionData;
        ProgressionSaveData cloudProgression = aCloudSaveData.m_ProgressionData;

        mergedProgression.m_EarnedXP = Mathf.Max(localProgression.m_EarnedXP, cloudProgression.m_EarnedXP);
        mergedProgression.m_IsChargeAttackUnlocked = localProgression.m_IsChargeAttackUnlocked || cloudProgression.m_IsChargeAttackUnlocked;        
        // DateTime.CompareTo >= 0 keeps the local date when the two dates are equal.
        mergedProgression.m_DeviceDateTime = (localProgression.m_DeviceDateTime.CompareTo(cloudProgression.m_DeviceDateTime) >= 0 ? localProgression.m_DeviceDateTime : cloudProgression.m_DeviceDateTime);
        mergedProgression.m_LastScanType = localProgression.m_LastScanType;
        mergedProgression.m_TVPowerRewardReceived = localProgression.m_TVPowerRewardReceived || cloudProgression.m_TVPowerRewardReceived;
        mergedProgression.m_StudSpawnDay = localProgression.m_StudSpawnDay;
        mergedProgression.m_StudSpawned = localProgression.m_StudSpawned;
        mergedProgression.m_StudType = localProgression.m_StudType;

        MergeUnlockedKnightData(localProgression, cloudProgression, mergedProgression);
        // The party is taken whole from one side, and the flag given here is true when the local
        // save reports itself newer than the cloud save.
        MergePartyData(localProgression, cloudProgression, mergedProgression, aLocalSaveData.IsNewest(aCloudSaveData));
        MergeMissionData(localProgression, cloudProgression, mergedProgression);
        MergeFortrexPosition(aLocalSaveData, aCloudSaveData, aMergedSaveData);

        PowerProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        EquipmentProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        GarageProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        ZoneProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        PowerQuestProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        BossProgressionManager.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        ArenaProgression.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);

        MonoSingleton<ChallengeManager>.Instance.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
        
        mergedProgression.m_CutsceneWatched = localProgression.m_CutsceneWatched;
        mergedProgression.m_LastDayPlayed = localProgression.m_LastDayPlayed;
        mergedProgression.m_DailyBonusChoosedChest = localProgression.m_DailyBonusChoosedChest;
        mergedProgression.m_DailyBonusTimer = localProgression.m_DailyBonusTimer;
        mergedProgression.m_DailyBonusTutorialDone = localProgression.m_DailyBonusTutorialDone;
    }

    void MergePartyData(ProgressionSaveData aLocalProgression, ProgressionSaveData aCloudProgression, ProgressionSaveData aMergedProgression, bool aIsLocalDataNewest)
    {
        //Since this represents the players current selection, we do not merge datas together.
        if (aIsLocalDataNewest)
        {
            CopyPartyData(aMergedProgression, aLocalProgression);
        }
        else
        {
            CopyPartyData(aMergedProgression, aCloudProgression);
        }
    }

    void CopyPartyData(ProgressionSaveData aCopyTo, ProgressionSaveData aCopyFrom)
    {
        int count = aCopyFrom.m_PlayerParty.Count;

        // The existing merged list is discarded and replaced with a new one, so the merged party
        // holds exactly the source entries in order, with no leftovers.
        List<EKnightType> party = aCopyTo.m_PlayerParty;
        party = new List<EKnightType>();
        aCopyTo.m_PlayerParty = party;

        for (int i = 0; i < count; i++)
        {
            party.Add(aCopyFrom.m_PlayerParty[i]);
        }
    }

    /// <summary>
    /// Local entries are appended as they are, then each cloud entry is added only if it is not
    /// already in the merged list. For example, local [Clay, Macy] and cloud [Macy, Lance] give
    /// [Clay, Macy, Lance]; entries already in the merged list stay ahead of both.
    /// </summary>
    void MergeUnlockedKnightData(ProgressionSaveData aLocalProgression, ProgressionSaveData aCloudProgression, ProgressionSaveData aMergedProgression)
    {
        List<EKnightType> localUnlockedKnights = aLocalProgression.m_UnlockCharacter;
        List<EKnightType> cloudUnlockedKnights = aCloudProgression.m_UnlockCharacter;
        List<EKnightType> mergedUnlockedKnights = aMergedProgression.m_UnlockCharacter;

        //Put local data
        int localUnlockedKnightCount = localUnlockedKnights.Count;
        int cloudUnlockedKnightCount = cloudUnlockedKnights.Count;

        for (int i = 0; i < localUnlockedKnightCount; i++)
        {
            mergedUnlockedKnights.Add(localUnlockedKnights[i]);
        }

        //Merge in cloud data
        for (int i = 0; i < cloudUnlockedKnightCount; i++)
        {
            bool knightAlreadyUnlocked = false;
            // Re-read on each outer pass so that cloud entries added earlier are also checked for
            // duplicates.
            int mergedKnightCount = mergedUnlockedKnights.Count;

            for (int j = 0; j < mergedKnightCount; j++)
            {
                if (cloudUnlockedKnights[i] == mergedUnlockedKnights[j])
                {
                    knightAlreadyUnlocked = true;
                    break;
                }
            }

            if(!knightAlreadyUnlocked)
            {
                mergedUnlockedKnights.Add(cloudUnlockedKnights[i]);
            }
        }
    }

    void MergeMissionData(ProgressionSaveData localProgression, ProgressionSaveData cloudProgression, ProgressionSaveData mergedProgression)
    {
        mergedProgression.m_HighestCompletedMissionOrder = Mathf.Max(localProgression.m_HighestCompletedMissionOrder, cloudProgression.m_HighestCompletedMissionOrder);

        MergeCompletedMissionList(localProgression.m_CompletedMissionIdList, cloudProgression.m_CompletedMissionIdList, mergedProgression.m_CompletedMissionIdList);
    }

    /// <summary>
    /// Builds a union without duplicates, local entries first. For example, local [0, 1, 1] and
    /// cloud [1, 2] give [0, 1, 2]; repeat completions are therefore not carried into the merged
    /// list, which IsMissionCompletedMoreThanOnce then sees after a merged load.
    /// </summary>
    void MergeCompletedMissionList(List<int> aLocalCompletedMissionList, List<int> aCloudCompletedMissionListProgression, List<int> aMergedCompletedMissionList)
    {
        int localMissionCount = aLocalCompletedMissionList.Count;
        int cloudMissionCount = aCloudCompletedMissionListProgression.Count;

        for (int i = 0; i < localMissionCount; i++)
        {
            if (!aMergedCompletedMissionList.Contains(aLocalCompletedMissionList[i]))
            {
                aMergedCompletedMissionList.Add(aLocalCompletedMissionList[i]);
            }
        }

        for (int i = 0; i < cloudMissionCount; i++)
        {
            if (!aMergedCompletedMissionList.Contains(aCloudCompletedMissionListProgression[i]))
            {
                aMergedCompletedMissionList.Add(aCloudCompletedMissionListProgression[i]);
            }
        }
    }

    void MergeFortrexPosition(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // Local is chosen when aLocalSaveData.IsNewest(aCloudSaveData) is true, otherwise cloud,
        // the same choice MergePartyData makes; only the position is merged here.
        SaveGameData theOldest = (aLocalSaveData.IsNewest(aCloudSaveData) ? aLocalSaveData : aCloudSaveData);
        
        aMergedSaveData.m_WorldMapFortrexPosition = theOldest.m_WorldMapFortrexPosition;
    }

    /// <summary>
    /// The first entry for the cutscene decides the result; a cutscene with no entry counts as
    /// first time.
    /// </summary>
    public bool IsFirstTimeWatching(ECutscene aCutscene)
    {
        for (int i = 0; i < m_CutsceneWatched.Count; i++)
        {
            if (m_CutsceneWatched[i].cutscene == aCutscene)
            {
                return !m_CutsceneWatched[i].watched;
            }
        }

        return true;
    }
    
    public void SetCutsceneWatched(ECutscene aCutscene)
    {
        bool foundCutscene = false;

        // Marks every entry for the cutscene, not only the first, and appends a new entry only
        // when none exists.
        for (int i = 0; i < m_CutsceneWatched.Count; i++)
        {
            if(m_CutsceneWatched[i].cutscene == aCutscene)
            {
                m_CutsceneWatched[i].watched = true;
                foundCutscene = true;
            }
        }

        if (!foundCutscene)
        {
            m_CutsceneWatched.Add(new WatchedCutscene(aCutscene));
        }
    }

    #endregion
}

[System.Serializable]
public class GenericQuestReward
{
    public int m_NbPowersToCollect;
    public int m_MemoryBitsReward;
}


[System.Serializable]
public class QuestData
{
    [HideInInspector]
    public bool m_IsOwned = false; //Has the QuestData been assigned to a learning card // player ?
    [HideInInspector]
    public bool m_IsDisplayed = false;
    [HideInInspector]
    public bool m_HasShownToast = false;

    public int m_QuestID;

    /// <summary>
    /// Written only by subclasses, since this class never reads or sets it.
    /// </summary>
    protected int m_Progression;

    public virtual void GiveReward()
    {
        
    }

    public virtual void GiveReward(EPower aPower)
    {

    }

    public virtual void InitializeQuestManagerData()
    {

    }

    public virtual int GetMemoryBitRewardValue()
    {
        return -1;
    }

    public virtual EPower GetPowerRewardValue()
    {
        return EPower.NONE;
    }

    public virtual int GetCurrentProgression()
    {
        return 0;
    }

    public virtual int GetObjectiveCount()
    {
        return 0;
    }

    public void Reset()
    {
        m_HasShownToast = false;
        m_IsDisplayed = false;
        m_IsOwned = false;
    }

    /// <summary>
    /// Sort the quest by first how close they are to be complete and second by the quest with the most memoruy bit.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int CompareTo(object obj)
    {
        if (null == obj)
        {
            return 1;
        }
        
        QuestData otherQuestsData = obj as QuestData;

        if (null != otherQuestsData)
        {
            float ratio = ((GetCurrentProgression()) / (float)(GetObjectiveCount()));
            float otherRatio = ((otherQuestsData.GetCurrentProgression()) / (float)(otherQuestsData.GetObjectiveCount()));

            int ratioComparison = otherRatio.CompareTo(ratio);

            if(ratioComparison == 0)
            {
                return (GetMemoryBitRewardValue()).CompareTo(otherQuestsData.GetMemoryBitRewardValue());
            }
            else
            {
                return ratioComparison;
            }

        }
        else
        {
            throw new ArgumentException("Object is not a QuestData");
        }
    }
}

[System.Serializable]
public class LongTermQuestData : QuestData
{
    public int m_PowerCount;

    public EPowerSelector m_PowerReward;

    /// <summary>
    /// Unlocks the power, sets PowerSelectorManager's static flags, hides the quest menu if it is
    /// open and switches to the power collection level.
    /// </summary>
    public override void GiveReward(EPower aPower)
    {
        ProgressionManager.PowerProgressionManager.UnlockPower(aPower);
        PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(aPower).PowerID;
        PowerSelectorManager.PowerUnlockedFromScanning = true;
        PowerSelectorManager.PowerUnlockedFromQuest = true;

        QuestMenu questMenu = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.QuestMenu).m_Screen) as QuestMenu;

        if (questMenu != null)
        {
            questMenu.HideWithoutPopup();
        }

        ScreenInfo questScreenInfo = new ScreenInfo(EScreen.WorldMapHUD);//default Screen
        EScene questLevel = EScene.WorldMap;//default level
        // The world map scene must be pushed before ChangeLevel, so that leaving the power
        // collection screen returns there.
        MonoSingleton<UnityScreenManagerGame>.Instance.AddSceneToStack(questLevel, questScreenInfo); //We first add the quest scene and screen info, to be ready for return

        ScreenInfo screenInfo = new ScreenInfo(EScreen.PowerCollectionScreen);
        EScene level = EScene.PowerCollection;

        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(level, true, screenInfo, true, false, true);
    }

    /// <summary>
    /// Shows the quest as complete once the powers still locked number no more than m_PowerCount.
    /// For example, with 50 released powers, 45 of them unlocked and m_PowerCount 10, 45 + 10 &gt;=
    /// 50, so the progress is 10 of 10. Otherwise it returns the current unlocked count.
    /// </summary>
    public override int GetCurrentProgression()
    {
        if (ValidateIfEnoughPowerForCompletion())
        {
            return m_PowerCount;
        }
        else
        {
            return PowerUtil.GetAllUnlockedReleasedPower().Count;
        }
    }

    public override int GetObjectiveCount()
    {
        return m_PowerCount;
    }

    public bool ValidateIfEnoughPowerForCompletion()
    {
        int powerTotalCount = PowerUtil.GetAllReleasedPower().Count;
        int powerUnlockedCount = PowerUtil.GetAllUnlockedReleasedPower().Count;

        // Adds the unlocked count to m_PowerCount and compares the sum to the number of released
        // powers; an equal sum counts as enough.
        int holypowerpotentialVeryMuchPower = powerUnlockedCount + m_PowerCount;

        return holypowerpotentialVeryMuchPower >= powerTotalCount;
    }

    public override EPower GetPowerRewardValue()
    {
        return m_PowerReward.m_EnumValue;
    }

}

[System.Serializable]
public class CollectPowerQuestData : QuestData
{
    public EPowerSelector[] m_PowerRequired;

    public EPowerQuestRewardIndex m_PowerQuestRewardIndex;

    public override void GiveReward()
    {        
        // Adds memory bits to the wallet only when the table value is positive, so a zero or the
        // base class's -1 gives nothing.
        if(GetMemoryBitRewardValue() > 0)
        {
            MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, GetMemoryBitRewardValue(), EEconomyEventLocation.Quest);            
        }        
        return;
    }

    //how many power from this quest are unlocked
    public override int GetCurrentProgression()
    {
        int count = 0;

        // Counts each required entry that is unlocked; the same power listed twice counts twice,
        // and GetObjectiveCount counts it twice as well.
        for (int i = 0; i < m_PowerRequired.Length; i++)
        {
            if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_PowerRequired[i].m_EnumValue))
            {
                count++;
            }
        }

        return count;
    }

    public override int GetObjectiveCount()
    {
        return m_PowerRequired.Length;
    }

    public override int GetMemoryBitRewardValue()
    {
        // The enum value is cast to an index into QuestManager's reward table, so it must fall
        // inside that array.
        return MonoSingleton<QuestManager>.Instance.m_PowerQuestRewardByCount[(int)(m_PowerQuestRewardIndex)].m_MemoryBitsReward;
    }
}
