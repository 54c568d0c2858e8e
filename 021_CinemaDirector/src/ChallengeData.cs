/*
 * Serializable reward settings, which Unity can show in the inspector. Each zone and zone index
 * holds five drop-rate sets: normal, replay, boss, boss replay and challenge completion.
 */
using System;
using UnityEngine;

[Serializable]
public class ChallengeReward
{
	public EZone m_Zone;

	public EZoneIndex m_ZoneIndex;

	public ChallengeRewardDropRateData m_RewardValue;

	public ChallengeRewardDropRateData m_RewardReplayValue;

	public ChallengeRewardDropRateData m_BossRewardValue;

	public ChallengeRewardDropRateData m_BossRewardReplayValue;

	public ChallengeRewardDropRateData m_RewardChallengeCompletionValue;
}

[Serializable]
public class ChallengeRewardDropRateData
{
	/// <summary>
	/// Each tier rate is limited to the 0 to 1 range by the inspector slider.
	/// </summary>
	[Range(0f, 1f)]
	public float m_BronzeDropRate;

	[Range(0f, 1f)]
	public float m_SilverDropRate;

	[Range(0f, 1f)]
	public float m_GoldDropRate;
}
