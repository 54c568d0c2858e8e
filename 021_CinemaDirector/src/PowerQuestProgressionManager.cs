/*
 * Tracks the saved status of each power quest in step with the quest list and turns completed
 * quests into stat bonuses. Init or ApplyFromSaveGameData sizes the progress array to the quest
 * count, and the query methods index both arrays by the same position. Loading saved statuses
 * re-adds the reward of each completed quest. Saving copies statuses out, and merging keeps the
 * higher status per quest when combining local and cloud saves.
 */
using UnityEngine;


using BelmeZa;

[System.Serializable]
public class PowerQuestProgressionManager : ISavedGameDataApplicator
{
	public PowerQuestProgression[] m_PowerQuestProgressions;

	public PowerQuest m_PowerQuests;

	/// <summary>
	/// Each bonus starts at 1.0 and grows by adding reward amounts: two damage rewards of 0.1 give
	/// 1.2.
	/// </summary>
	public float m_PowerQuestAttackBonus = 1.0f;
	public float m_PowerQuestDefenseBonus = 1.0f;
	public float m_PowerQuestHPBonus = 1.0f;
	public float m_PowerQuestCriticalChanceBonus = 1.0f;
	public float m_PowerQuestSpeedBonus = 1.0f;
	public float m_PowerQuestPowerDamageBonus = 1.0f;

	public void Init()
	{
		m_PowerQuestProgressions = new PowerQuestProgression[m_PowerQuests.m_Quests.Length];
	}

	/// <summary>
	/// Returns true on the first quest whose live check reports COMPLETED while the stored status
	/// is not yet COMPLETED.
	/// </summary>
	public bool HasPowerQuestToOpen()
	{
		for (int iPowerQuestIterator=0;iPowerQuestIterator<m_PowerQuestProgressions.Length;iPowerQuestIterator++)
		{
			PowerQuestStatus aPowerQuestStatus = m_PowerQuestProgressions[iPowerQuestIterator].m_Status;

			PowerQuestStatus aPowerQuestRunningStatus = PowerQuest.ValidateQuest(m_PowerQuests.m_Quests[iPowerQuestIterator]);

			if (aPowerQuestRunningStatus == PowerQuestStatus.COMPLETED && aPowerQuestStatus != PowerQuestStatus.COMPLETED)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts quests that are COMPLETED both in the live check and in the stored status.
	/// </summary>
	public int PowerQuestCompletedAmount()
	{
		int iAmount = 0;

		for (int iPowerQuestIterator=0;iPowerQuestIterator<m_PowerQuestProgressions.Length;iPowerQuestIterator++)
		{
			PowerQuestStatus aPowerQuestStatus = m_PowerQuestProgressions[iPowerQuestIterator].m_Status;

			PowerQuestStatus aPowerQuestRunningStatus = PowerQuest.ValidateQuest(m_PowerQuests.m_Quests[iPowerQuestIterator]);

			if (aPowerQuestRunningStatus == PowerQuestStatus.COMPLETED && aPowerQuestStatus == PowerQuestStatus.COMPLETED)
			{
				iAmount += 1;
			}
		}

		return iAmount;
	}

	/// <summary>
	/// Reward types without a case here leave every bonus unchanged.
	/// </summary>
	public void SetPowerQuestBonus(ERewardType aRewardType, float aRewardAmount)
	{
		switch (aRewardType)
		{
			case ERewardType.REWARD_DAMAGE: 
			{
				m_PowerQuestAttackBonus += aRewardAmount;
			}
			break;
			case ERewardType.REWARD_HEALTH: 
			{
				m_PowerQuestHPBonus += aRewardAmount;
			}
			break;
			case ERewardType.REWARD_SPEED: 
			{
				m_PowerQuestSpeedBonus += aRewardAmount;
			}
			break;
			case ERewardType.REWARD_LUCK: 
			{
				m_PowerQuestCriticalChanceBonus += aRewardAmount;
			}
			break;
			case ERewardType.REWARD_DEFENSE: 
			{
				m_PowerQuestDefenseBonus += aRewardAmount;
			}
			break;
			case ERewardType.REWARD_POWER_DAMAGE: 
			{
				m_PowerQuestPowerDamageBonus += aRewardAmount;
			}
			break;
		}
	}

	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		// The progress array follows the current quest list, not the saved list, so saved entries
		// past the quest count are dropped and missing ones keep the default status.
		int aSize = m_PowerQuests.m_Quests.Length;
		m_PowerQuestProgressions = new PowerQuestProgression[aSize];

		PowerQuestProgressionSaveData aPowerQuestProgressionSaveData = aSaveData.m_ProgressionData.m_PowerQuestProgressionSaveData;
		PowerQuestStatus[] aPowerQuestStatus = aPowerQuestProgressionSaveData.m_PowerQuestStatusList;

		if (aPowerQuestStatus != null)
		{
			for (int iPowerQuestProgressionIterator=0;iPowerQuestProgressionIterator<aPowerQuestStatus.Length;iPowerQuestProgressionIterator++)
			{
				if (iPowerQuestProgressionIterator < aSize)
				{
					PowerQuestStatus aStatus = aPowerQuestStatus[iPowerQuestProgressionIterator];
					m_PowerQuestProgressions[iPowerQuestProgressionIterator].m_Status = aStatus;

					// Load powerquest bonus of completed powerquest
					if (aStatus == PowerQuestStatus.COMPLETED)
					{
						PowerQuestData aPowerQuestData = m_PowerQuests.m_Quests[iPowerQuestProgressionIterator];
						SetPowerQuestBonus(aPowerQuestData.m_RewardType, aPowerQuestData.m_RewardAmount);
					}
				}
			}
		}
	}

	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		PowerQuestProgressionSaveData aPowerQuestProgressionSaveData = aSaveData.m_ProgressionData.m_PowerQuestProgressionSaveData;

		// The array is attached to the save data before it is filled; because it is the same
		// array, the later writes still reach the save data.
		PowerQuestStatus[] aPowerQuestStatus = new PowerQuestStatus[m_PowerQuestProgressions.Length];

		int aSize = m_PowerQuestProgressions.Length;

		aPowerQuestProgressionSaveData.m_PowerQuestStatusList = aPowerQuestStatus;

		for (int iIterator=0;iIterator<aSize;iIterator++)
		{
			aPowerQuestStatus[iIterator] = m_PowerQuestProgressions[iIterator].m_Status;
		}
	}

	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		PowerQuestStatus[] aLocalPowerQuestStatus = aLocalSaveData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList ?? new PowerQuestStatus[0];
		PowerQuestStatus[] aCloudPowerQuestStatus = aCloudSaveData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList ?? new PowerQuestStatus[0];

		// The result is as long as the longer list: with 3 local and 5 cloud entries, indices 3
		// and 4 come from cloud alone.
		PowerQuestStatus[] aFinalPowerQuestStatus = new PowerQuestStatus[Mathf.Max(aLocalPowerQuestStatus.Length, aCloudPowerQuestStatus.Length)];

		for (int iPowerQuest=0;iPowerQuest<aFinalPowerQuestStatus.Length;iPowerQuest++)
		{
			if (iPowerQuest >= aLocalPowerQuestStatus.Length)
			{
				aFinalPowerQuestStatus[iPowerQuest] = aCloudPowerQuestStatus[iPowerQuest];
			}
			else if (iPowerQuest < aCloudPowerQuestStatus.Length)
			{
				// Where both saves have an entry, the one with the larger enum value wins, so this
				// relies on later states having higher values.
				aFinalPowerQuestStatus[iPowerQuest] = (PowerQuestStatus) Mathf.Max((int) aLocalPowerQuestStatus[iPowerQuest], (int) aCloudPowerQuestStatus[iPowerQuest]);
			}
			else
			{
				aFinalPowerQuestStatus[iPowerQuest] = aLocalPowerQuestStatus[iPowerQuest];
			}
		}

		// Apply merged data
		aMergedSaveData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = aFinalPowerQuestStatus;
	}
}
