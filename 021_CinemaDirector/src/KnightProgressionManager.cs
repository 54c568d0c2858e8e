/*
 * Maps each knight type and its mech variant to a full progression resource. It loads the resource
 * when needed, takes the rows for the current and next team level, and stores them in per-type
 * KnightProgressionInfo slots that later scale a CharacterStats. Init must run first: it
 * subscribes to the team level-up event, recreates the slots and fills the resource lookup;
 * Dispose removes the subscription. Updates run as coroutines hosted by the ProgressionManager. A
 * team level-up reloads every type in sequence, raising a per-type event after each load and one
 * final event at the end. Merlok power bonuses are summed separately on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class KnightProgressionManager
{
	public RData                ClayProgression;
	public RData                AxlProgression;
	public RData                AaronProgression;
	public RData                LanceProgression;
	public RData                MacyProgression;
	/// <summary>
	/// There are eleven slots indexed by (int)EKnightType. ClearCurrentProgression fills every slot
	/// except the None index, which stays null.
	/// </summary>
	public KnightProgressionInfo[] m_CurrentKnightProgressionByKnightType = new KnightProgressionInfo[11];

	public RData                ClayMechProgression;
	public RData                AxlMechProgression;
	public RData                AaronMechProgression;
	public RData                LanceMechProgression;
	public RData                MacyMechProgression;

	private ProgressionManager	mProgressionManager;
	/// <summary>
	/// This array uses the same indexing as the slot array. Init sets entries for the ten listed
	/// types only.
	/// </summary>
	private RData[]				mCompleteKnightProgressionByKnightType = new RData[11];

	// Events

	public event Action<EKnightType>	OnKnightProgressionUpdateCompleted;
	public event Action					OnAllKnightProgressionUpdateCompleted;


	// Method

	public void Init(ProgressionManager progressionManager)
	{
		// This reference is needed later to host coroutines and to unsubscribe in Dispose.
		mProgressionManager = progressionManager;
		progressionManager.OnTeamlevelUp += OnTeamLevelUp;
		// Every non-None slot is reset to a fresh, uninitialized info before any load can fill it.
		ClearCurrentProgression();
		mCompleteKnightProgressionByKnightType[(int)EKnightType.Clay] = ClayProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.Axl] = AxlProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.Aaron] = AaronProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.Lance] = LanceProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.Macy] = MacyProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.ClayMech] = ClayMechProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.AxlMech] = AxlMechProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.AaronMech] = AaronMechProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.LanceMech] = LanceMechProgression;
		mCompleteKnightProgressionByKnightType[(int)EKnightType.MacyMech] = MacyMechProgression;
	}

	/// <summary>
	/// Relies on Init having stored mProgressionManager and subscribed this handler.
	/// </summary>
	public void Dispose()
	{
		mProgressionManager.OnTeamlevelUp -= OnTeamLevelUp;
	}

	public void ClearCurrentProgression()
	{
		for(int i = 0; i < m_CurrentKnightProgressionByKnightType.Length; ++i)
		{
			if (i == (int)EKnightType.None)
				continue;

			KnightProgressionInfo progression = new KnightProgressionInfo();
			m_CurrentKnightProgressionByKnightType[i] = progression;
			// The stored type is read back from the slot when all knights are refreshed.
			m_CurrentKnightProgressionByKnightType[i].m_KnightType = (EKnightType)i;
		}
	}

	/// <summary>
	/// The work runs as a coroutine, so the slot is not updated when this call returns. Listen to
	/// OnKnightProgressionUpdateCompleted to know when it is.
	/// </summary>
	public void UpdateKnightProgressionDataFromTeamLevelAsync(EKnightType aKnightType)
	{
		mProgressionManager.StartCoroutine(LoadAndUpdateKnightProgressionData(aKnightType));
	}

	public void UpdateAllKnightProgressionDataFromTeamLevelAsync()
	{
		mProgressionManager.StartCoroutine(UpdateKnightAllKnightProgressionData());
	}

	/// <summary>
	/// Only the current-level row is read, and each stat is multiplied by the matching PowerQuest
	/// bonus. For example, HP 99 with a bonus of 1.1 gives 108.9, which the int cast truncates to
	/// 108.
	/// </summary>
	public void UpdateKnightStatsFromKnightProgressionData(CharacterStats aKnightStats, EKnightType aKnightType)
	{
		KnightProgressionInfo knightProgressionData = m_CurrentKnightProgressionByKnightType[(int)aKnightType];
		KnightLevelProgression knightProgression = knightProgressionData.CurrentLevelProgression;

		aKnightStats.Level = knightProgression.Level;
		aKnightStats.MaxHP = (int)(knightProgression.HP * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestHPBonus);
		aKnightStats.AttackPower = (int)(knightProgression.Attack * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestAttackBonus);
		aKnightStats.Defense = (int)(knightProgression.Defense * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestDefenseBonus);
		// CriticalChance and Speed stay floats, so they are not truncated like the integer stats.
		aKnightStats.CriticalChance = knightProgression.CriticalChance * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestCriticalChanceBonus;
		aKnightStats.Speed = knightProgression.Speed * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestSpeedBonus;
	}

    /// <summary>
    /// For the None index this returns null, since ClearCurrentProgression never creates that slot.
    /// </summary>
    public KnightProgressionInfo GetKnightProgression(EKnightType aKnightType)
    {
		return m_CurrentKnightProgressionByKnightType[(int)aKnightType];
    }

	/// <summary>
	/// Seven Merlok weapons are checked. A weapon counts only if it is unlocked, and then only its
	/// linked powers that are themselves unlocked add to the totals. All seven totals are built,
	/// but only the requested one is returned. For example, two unlocked linked powers with
	/// Attack_Bonus 0.1 and 0.05 return 0.15 for Attack. A linked power listed under two unlocked
	/// weapons is added twice.
	/// </summary>
	public float FindMerlokPowerStatModifier(ECharacterStatsType aStatType)
	{
		PowerProgressionManager powerManager = ProgressionManager.PowerProgressionManager;

		float modATTK = 0;
		float modDEFT = 0;
		float modHP = 0;
		float modMOVE = 0;
		float modCRIT = 0;
		float modMEM = 0;
		float modXP = 0;

		// The seven blocks below follow this same pattern and add into the same running totals.
		if (powerManager.IsPowerUnlocked(EPower.THE_CROSSBOW_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_CROSSBOW_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_SWORD_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_SWORD_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     +=  merlokPowerArr[i].Attack_Bonus;
					modDEFT     +=  merlokPowerArr[i].Defense_Bonus;
					modHP       +=  merlokPowerArr[i].HP_Bonus;
					modMOVE     +=  merlokPowerArr[i].Movement_Bonus;
					modCRIT     +=  merlokPowerArr[i].Crit_Bonus;
					modMEM      +=  merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       +=  merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_AXE_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_AXE_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_HAMMER_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_HAMMER_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_MACE_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_MACE_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_LANCE_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_LANCE_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}
		if (powerManager.IsPowerUnlocked(EPower.THE_STAFF_OF_MERLOK))
		{
			LinkedMerlokPowers[] merlokPowerArr = PowerUtil.GetPowerData(EPower.THE_STAFF_OF_MERLOK).m_LinkedPowers;
			for (int i = 0; i < merlokPowerArr.Length; i++)
			{
				if (powerManager.IsPowerUnlocked(merlokPowerArr[i].LinkedPower))
				{
					modATTK     += merlokPowerArr[i].Attack_Bonus;
					modDEFT     += merlokPowerArr[i].Defense_Bonus;
					modHP       += merlokPowerArr[i].HP_Bonus;
					modMOVE     += merlokPowerArr[i].Movement_Bonus;
					modCRIT     += merlokPowerArr[i].Crit_Bonus;
					modMEM      += merlokPowerArr[i].MemoryBitsEarned_Bonus;
					modXP       += merlokPowerArr[i].XP_Bonus;
				}
			}
		}

		// Any stat type not covered by the switch returns 0.
		float statModifier = 0;
		switch (aStatType)
		{
			case ECharacterStatsType.Attack:
				statModifier = modATTK;
				break;
			case ECharacterStatsType.Defense:
				statModifier = modDEFT;
				break;
			case ECharacterStatsType.HitPoint:
				statModifier = modHP;
				break;
			case ECharacterStatsType.Speed:
				statModifier = modMOVE;
				break;
			case ECharacterStatsType.CriticalChance:
				statModifier = modCRIT;
				break;
			case ECharacterStatsType.MemoryBitDropModifier:
				statModifier = modMEM;
				break;
			case ECharacterStatsType.XPModifier:
				statModifier = modXP;
				break;
		}
		return statModifier;
	}

	/// <summary>
	/// The new level value itself is not used; every knight type is refreshed instead.
	/// </summary>
	private void OnTeamLevelUp(int aNewLevel)
	{
		UpdateAllKnightProgressionDataFromTeamLevelAsync();
	}

	/// <summary>
	/// The resource is loaded only if needed, and the coroutine waits on Load before reading the
	/// table. Dispose is called right after the rows are copied out, so later reads depend only on
	/// the copies held in the slot.
	/// </summary>
	IEnumerator LoadAndUpdateKnightProgressionData(EKnightType aKnightType)
	{
		int knightIndex = (int)aKnightType;
		RData knightCompleteProgression = mCompleteKnightProgressionByKnightType[knightIndex];
		if (!knightCompleteProgression.IsLoaded)
		{
			yield return knightCompleteProgression.Load();   
		}

		// If the loaded target is not a KnightProgressionTable, the as cast passes null.
		UpdateKnightProgressionData(knightIndex, knightCompleteProgression.target as KnightProgressionTable);
		knightCompleteProgression.Dispose();

		// This event fires even when UpdateKnightProgressionData returned early without touching
		// the slot.
		if (OnKnightProgressionUpdateCompleted != null)
		{ 
			OnKnightProgressionUpdateCompleted(aKnightType);
		}
	}

	/// <summary>
	/// The row index is the team-wide CharacterLevelIndex, not a per-knight level. At index 4, rows
	/// 4 and 5 are taken. At the maximum level, the next row is the same object as the current one,
	/// so no row past the end is requested. Nothing happens if CharacterLevelManager is not
	/// instantiated.
	/// </summary>
	private void UpdateKnightProgressionData(int aKnightIndex, KnightProgressionTable aProgressionTable)
	{
		if (!CharacterLevelManager.IsInstantiated)
			return;

		int teamPathLevel = CharacterLevelManager.Instance.CharacterLevelIndex;

		KnightLevelProgression currentKnightLevelData = aProgressionTable[teamPathLevel];
		KnightLevelProgression nextKnightLevelData = currentKnightLevelData;

		if (!CharacterLevelManager.Instance.IsMaxCharacterLevel)
		{

			nextKnightLevelData = aProgressionTable[teamPathLevel + 1];
		}

		// A null slot, such as the None index, is skipped silently.
		KnightProgressionInfo knightProgressionData = m_CurrentKnightProgressionByKnightType[aKnightIndex];
		if (knightProgressionData != null)
		{
			knightProgressionData.InitLevelProgression(currentKnightLevelData,nextKnightLevelData, (EKnightType)aKnightIndex);
		}
		return;
	}

    /// <summary>
    /// Each load is awaited through a nested coroutine, so knight types update one at a time in
    /// array order. The all-done event fires only after the last load finishes. Each knight type is
    /// read from its slot, where ClearCurrentProgression stored it.
    /// </summary>
    private IEnumerator UpdateKnightAllKnightProgressionData()
    {
		for(int i = 0; i < m_CurrentKnightProgressionByKnightType.Length; ++i)
		{
			if (i == (int)EKnightType.None)
				continue;

			yield return mProgressionManager.StartCoroutine(LoadAndUpdateKnightProgressionData(m_CurrentKnightProgressionByKnightType[i].m_KnightType));
		}

		if (OnAllKnightProgressionUpdateCompleted != null) 
		{
			OnAllKnightProgressionUpdateCompleted();
		}
    }
}
