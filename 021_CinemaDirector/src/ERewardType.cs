using System;

/// <summary>
/// Enum for reward types
/// </summary>
public enum ERewardType
{
	/// <summary>
	/// Values run from 0 in the order shown, so inserting a name renumbers the entries after it.
	/// </summary>
	REWARD_MEMORY_BITS,
	REWARD_DAMAGE,
	REWARD_HEALTH,
	REWARD_SPEED,
	REWARD_NEW_POWER,
	REWARD_LUCK,
	REWARD_NEW_MISSION,
	REWARD_POWER_DAMAGE,
	REWARD_DEFENSE,
	REWARD_BLUEPRINT,
	REWARD_STUD
}
