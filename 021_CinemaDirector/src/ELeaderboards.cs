/*
 * Identifies leaderboards; WEEKLY_BATTLE, value 0, is the only one.
 */
using UnityEngine;

public enum ELeaderboards
{
	WEEKLY_BATTLE = 0
}
