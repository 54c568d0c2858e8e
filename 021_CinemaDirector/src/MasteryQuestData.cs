/*
 * Mastery quest entry whose objective count and memory-bit reward are looked up in
 * QuestManager.m_MasteryRewardByCount at m_MasteryRewardIndex. Progress is the mastered-power
 * count for m_PowerColor, or the full objective once the mastered total across colors reaches the
 * released-power count.
 */
using System;
using BelmeZa;

[Serializable]
public class MasteryQuestData : QuestData
{
	public EPowerColor	m_PowerColor;
	public EMasteryRewardIndex m_MasteryRewardIndex;

	public MasteryQuestData () { }

	public override void GiveReward()
	{
		if(GetMemoryBitRewardValue() > 0)
		{
			MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, GetMemoryBitRewardValue(), EEconomyEventLocation.Quest);
		}
	}

	public override int GetMemoryBitRewardValue()
	{
		return MonoSingleton<QuestManager>.Instance.m_MasteryRewardByCount[(int)m_MasteryRewardIndex].m_MemoryBitsReward;
	}

	public override int GetCurrentProgression()
	{
		if (ValidateIfEnoughPowerMasterdForCompletion ())
			return GetObjectiveCount ();
		return PowerUtil.GetMasteredPowerCountByColor(m_PowerColor, false);
	}

	public override int GetObjectiveCount()
	{
		return MonoSingleton<QuestManager>.Instance.m_MasteryRewardByCount[(int)m_MasteryRewardIndex].m_NbPowersToCollect;
	}

	/// <summary>
	/// Sums GetMasteredPowerCountByColor(color, true) over every EPowerColor value and compares the
	/// sum with the released-power list size; for example, 12 against 12 gives true.
	/// </summary>
	public bool ValidateIfEnoughPowerMasterdForCompletion()
	{
		int cpt = 0;
		Array colors = Enum.GetValues(typeof(EPowerColor));
		foreach (EPowerColor color in colors) 
		{
			cpt += PowerUtil.GetMasteredPowerCountByColor (color, true);
		}

		return cpt >= PowerUtil.GetAllReleasedPower().Count;
	}
}
