/*
 * Buckets weekly boss replay counts into ranges, each marked by a power of two except the final
 * value 200.
 */
using UnityEngine;

public enum EWeeklyBossReplay
{
	WeeklyBossReplayedOnce 					= 1 << 0,
	WeeklyBossReplayedTwice 				= 1 << 1,
	WeeklyBossReplayed3To4Times 			= 1 << 2,
	WeeklyBossReplayed5To8Times 			= 1 << 3,
	WeeklyBossReplayed9To16Times 			= 1 << 4,
	WeeklyBossReplayed17To32Times 			= 1 << 5,
	WeeklyBossReplayed33To128Times 			= 1 << 7,
	WeeklyBossReplayedMoreThan129Times 		= 200
}
