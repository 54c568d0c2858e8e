/*
 * ScriptableObject that lists power quests; ValidateQuest works out a quest's status from how many
 * of its required powers are unlocked.
 */
using UnityEngine;
using BelmeZa;

public class PowerQuest : ScriptableObject
{
	public PowerQuestData[] m_Quests;

	public static PowerQuestStatus ValidateQuest(PowerQuestData aData)
	{
		PowerQuestStatus status = PowerQuestStatus.NOT_STARTED;

		int cNbPowerReq = 0;
		for (int i = 0; i < aData.m_PowerRequired.Length; i++)
		{
			if (BelmeZa.MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aData.m_PowerRequired[i]))
			{
				cNbPowerReq++;
			}
			else if (status != PowerQuestStatus.NOT_STARTED)
			{
				status = PowerQuestStatus.IN_PROGRESS;
			}
		}

		// If all are unlocked the status is COMPLETED, including an empty requirement list since 0
		// equals 0. Some but not all, e.g. 2 of 3, gives IN_PROGRESS, and none gives NOT_STARTED.
		if(status == PowerQuestStatus.NOT_STARTED && cNbPowerReq == aData.m_PowerRequired.Length)
		{
			status = PowerQuestStatus.COMPLETED;
		}
		else if (cNbPowerReq > 0 && cNbPowerReq < aData.m_PowerRequired.Length)
		{
			status = PowerQuestStatus.IN_PROGRESS;
		}

		return status;
	}
}
