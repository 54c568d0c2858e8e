using UnityEngine;
using BelmeZa;

/// <summary>
/// Plain data holder; Unity serializes its public fields only because of this attribute, so they
/// can be edited inside another asset.
/// </summary>
[System.Serializable]
/// <summary>
/// Power quest data script. It regroup all quest datas
/// </summary>
public class PowerQuestData
{
	/// <summary>
	/// Name localization ID
	/// </summary>
	public LocalizationID m_NameLocID;
	/// <summary>
	/// Powers that must be completed for this quest to be completed
	/// </summary>
	public EPower[] m_PowerRequired;
	/// <summary>
	/// Type of usable reward
	/// </summary>
	public ERewardType m_RewardType;
	/// <summary>
	/// Amount won with capsule and rarity gems
	/// </summary>
	public float m_RewardAmount;
	/// <summary>
	/// Special new power reward
	/// </summary>
	public EPower m_NewPowerReward;
	/// <summary>
	/// Prefab of the associated visual
	/// </summary>
	public RData m_AssociatedVisual;
	public ERewardColor m_RewardColor;
}
