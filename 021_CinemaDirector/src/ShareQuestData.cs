/*
 * Share quest entry: progress is the shared counter at slot m_PowerColor minus one in
 * QuestManager, and the objective and memory-bit reward come from m_ShareRewardByCount at
 * m_ShareRewardIndex.
 */
using System;
using BelmeZa;

[Serializable]
public class ShareQuestData : QuestData
{
	public EPowerColor	m_PowerColor;
	public EShareRewardIndex m_ShareRewardIndex;

	public ShareQuestData() { }

	public override void GiveReward()
	{
		if(GetMemoryBitRewardValue() > 0)
		{
			MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, GetMemoryBitRewardValue(), EEconomyEventLocation.Quest);
			// Zeroes this color's counter only when a positive reward is paid, so any share quest
			// reading that slot starts again from zero.
			MonoSingleton<QuestManager>.Instance.m_SharedQuestProgression[(int)m_PowerColor - 1] = 0;
		}
	}

	public override int GetCurrentProgression()
	{
		return MonoSingleton<QuestManager>.Instance.m_SharedQuestProgression[(int)m_PowerColor - 1];
	}

	public override int GetObjectiveCount()
	{
		return MonoSingleton<QuestManager>.Instance.m_ShareRewardByCount[(int)m_ShareRewardIndex].m_NbPowersToCollect;
	}

	public override int GetMemoryBitRewardValue()
	{
		return MonoSingleton<QuestManager>.Instance.m_ShareRewardByCount[(int)m_ShareRewardIndex].m_MemoryBitsReward;
	}

}
