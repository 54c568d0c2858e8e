/*
 * Serializable progression state that holds one unlock flag and one touch point flag per zone,
 * indexed by EZone cast to int. It also holds a persistent timer that brings touch points back
 * after a configurable wait. The flag arrays must already be allocated before Init or any zone
 * call. The timer is registered with the TimeManager with OnTimerCompleted as its listener; each
 * completion restarts it and, once m_FirstTimeSerialized is false, reactivates every touch point
 * and saves. The save applicator methods copy the flags to and from twelve per-zone save entries,
 * and merge local and cloud saves.
 */
using UnityEngine;
using BelmeZa;
using System;


[Serializable]
public class ZoneProgressionManager : ISavedGameDataApplicator
{
	#region ExposedVariables
	public bool[] m_UnlockedZone;
	public PersistentTimer m_TouchPointVideoTimer;
	public bool[] m_ActiveTouchPointZone;
	public TimeSpanExposed m_DailyTouchPointVideoWaitTime;
	public bool m_FirstTimeSerialized = true;
	#endregion
	#region PrivateVariables
	#endregion

	#region Common Methods
	public void Init()
	{
		// Replaces any timer held so far with a fresh one. A saved timer is restored later by
		// ApplyFromSaveGameData.
		m_TouchPointVideoTimer = new PersistentTimer("TouchPointTimer");

		// The onboarding zone is always unlocked, so a fresh profile has a starting zone.
		m_UnlockedZone[(int)EZone.Onboarding] = true;
	}
	#endregion

	#region Zone Management
	/// <summary>
	/// Returns true only when the zone was locked before this call. With aSaveProgression false,
	/// the flag is set in memory only and no analytics event is logged.
	/// </summary>
	public bool UnlockZone(EZone aZone, bool aSaveProgression)
	{
		if (!IsZoneUnlocked(aZone))
		{
			m_UnlockedZone[(int)aZone] = true;

			if (aSaveProgression)
			{
				MonoSingleton<SaveManager>.Instance.SaveGameData();

				AnalyticsManager.ProgressionAnalytics.LogZoneUnlockEvent(aZone);
			}
			return true;
		}
		return false;
	}

	public bool IsZoneUnlocked(EZone aZone)
	{
		return m_UnlockedZone[(int)aZone];
	}
	public int ZoneUnlockedAmount()
	{
		int amount = 0;

		for(int i=0; i< m_UnlockedZone.Length ; i++ )
		{
			if (m_UnlockedZone[i])
				amount++;
		}

		return amount;
	}


	public void ClearCurrentProgression()
	{
		// Clears every unlock flag, the onboarding one included, and leaves the touch point flags
		// as they are.
		Array.Clear(m_UnlockedZone, 0, m_UnlockedZone.Length);
		if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_TouchPointVideoTimer))
		{
			MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);
		}
	}
	#endregion

	#region Touch Point

	public void RespawnTouchPoint()
	{
		// Unregistering first keeps a single listener on the timer, so OnTimerCompleted does not
		// run twice for one completion.
		if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_TouchPointVideoTimer))
		{
			MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);
		}
		for (int i=0; i<m_ActiveTouchPointZone.Length; i++)
		{
			m_ActiveTouchPointZone[i] = true;
		}

		MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);

		MonoSingleton<SaveManager>.Instance.SaveGameData();
	}

	void OnTimerCompleted(PersistentTimer aTimer)
	{
		// Without a world map the completion is ignored and the timer is not restarted.
		if (MonoSingleton<WorldMapManager>.IsInstantiated)
		{
			aTimer.Reset();
			aTimer.Start(DailyTouchPointVideoWaitTime);
			// While m_FirstTimeSerialized is true the timer still restarts, but the touch points
			// are not respawned.
			if (!m_FirstTimeSerialized)
			{
				RespawnTouchPoint();
			}
		}
	}

	TimeSpan DailyTouchPointVideoWaitTime
	{
		// Built from the exposed hours, minutes and seconds. The default 24, 0, 0 gives one day,
		// and 24 hours with 30 minutes gives one day and thirty minutes.
		get { return new TimeSpan(m_DailyTouchPointVideoWaitTime.m_Hours, m_DailyTouchPointVideoWaitTime.m_Minutes, m_DailyTouchPointVideoWaitTime.m_Seconds); }
	}
	#endregion

	#region Log
	#endregion


	#region Private Methods
	/// <summary>
	/// Clears every zone's touch point on the current ProgressionManager instance and then saves.
	/// </summary>
	public void ClearAllTouchPointsAndSave()
	{
		// Writes through the ProgressionManager's instance rather than this one, so calling it on
		// any other ZoneProgressionManager leaves that object's own flags unchanged.
		ZoneProgressionManager progression = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
		for (int i = 0; i < progression.m_ActiveTouchPointZone.Length; i++)
		{
			progression.m_ActiveTouchPointZone[i] = false;
		}
		MonoSingleton<SaveManager>.Instance.SaveGameData();
	}

	/// <summary>
	/// Keeps the touch points as saved and listens again for the wait timer that respawns them.
	/// </summary>
	public void SetTouchPointWithSave()
	{
		SetupProgressionAfterLoadedSaveData();
	}

	public void SetupProgressionAfterLoadedSaveData()
	{
		// Only swaps the listener; the timer keeps whatever running state it was loaded with.
		if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_TouchPointVideoTimer))
		{
			MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);
		}
		MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_TouchPointVideoTimer, OnTimerCompleted);
	}

	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		ZoneProgressionSaveData zoneProgressionSave = aSaveData.m_ProgressionData.m_ZoneProgression;
		SingleZoneProgressionSaveData[] allZoneProgression = zoneProgressionSave.m_AllZoneProgression;

		if (allZoneProgression != null)
		{
			// Indexes follow the save entries, so the saved array must not be longer than either
			// flag array. Touch point flags are overwritten, but unlock flags are only ever set to
			// true, so a zone already unlocked in memory stays unlocked even if the save says it
			// is locked.
			for (int i = 0, len = allZoneProgression.Length; i < len; ++i)
			{
				SingleZoneProgressionSaveData singleZoneProgression = allZoneProgression[i];
				m_ActiveTouchPointZone[i] = singleZoneProgression.m_IsTouchPointReady;

				if (singleZoneProgression.m_IsZoneUnlocked)
				{
					m_UnlockedZone[i] = true;
				}

			}
		}

		// A save without a timer keeps the current one, such as the one created by Init.
		if (zoneProgressionSave.m_TouchPointVideoTimer != null)
		{
			m_TouchPointVideoTimer = zoneProgressionSave.m_TouchPointVideoTimer;
		}

		m_FirstTimeSerialized = zoneProgressionSave.m_FirstTimesSerialized;
	}

	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		// Always writes twelve entries, for zone indexes 0 to 11, so both flag arrays need at
		// least twelve elements.
		SingleZoneProgressionSaveData[] allZoneProgression = new SingleZoneProgressionSaveData[12];

		for (int i=0; i < 12; ++i)
		{
			SingleZoneProgressionSaveData singleZoneProgression = new SingleZoneProgressionSaveData();
			singleZoneProgression.m_IsZoneUnlocked = IsZoneUnlocked((EZone)i);

			singleZoneProgression.m_IsTouchPointReady = m_ActiveTouchPointZone[i];

			allZoneProgression[i] = singleZoneProgression;
		}

		ZoneProgressionSaveData zoneProgressionSave = aSaveData.m_ProgressionData.m_ZoneProgression;
		zoneProgressionSave.m_AllZoneProgression = allZoneProgression;
		zoneProgressionSave.m_TouchPointVideoTimer = m_TouchPointVideoTimer;
		zoneProgressionSave.m_FirstTimesSerialized =  m_FirstTimeSerialized;
	}

	// Called when merging local and cloud data. When this function is called, the local and cloud deserialized data is available while the core game data is not yet modified.
	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		ZoneProgressionSaveData zoneProgressionMergedSave = new ZoneProgressionSaveData();
		ZoneProgressionSaveData zoneProgressionLocalSave = aLocalSaveData.m_ProgressionData.m_ZoneProgression;
		ZoneProgressionSaveData zoneProgressionCloudSave = aCloudSaveData.m_ProgressionData.m_ZoneProgression;

		// The merged array is as long as the longer save, and indexes present in both are combined
		// with OR. For example, with 10 local entries and 12 cloud entries, entries 0 to 9 are
		// ORed and entries 10 and 11 are copied from the cloud.
		zoneProgressionMergedSave.m_AllZoneProgression = new SingleZoneProgressionSaveData[Mathf.Max(zoneProgressionLocalSave.m_AllZoneProgression.Length, zoneProgressionCloudSave.m_AllZoneProgression.Length)];

		for (int i = 0; i < zoneProgressionMergedSave.m_AllZoneProgression.Length; ++i)
		{
			SingleZoneProgressionSaveData singleZoneProgression = new SingleZoneProgressionSaveData();

			if (i < zoneProgressionLocalSave.m_AllZoneProgression.Length && i < zoneProgressionCloudSave.m_AllZoneProgression.Length)
			{
				// Have data from both, merge
				singleZoneProgression.m_IsTouchPointReady = zoneProgressionLocalSave.m_AllZoneProgression[i].m_IsTouchPointReady || zoneProgressionCloudSave.m_AllZoneProgression[i].m_IsTouchPointReady;
				singleZoneProgression.m_IsZoneUnlocked = zoneProgressionLocalSave.m_AllZoneProgression[i].m_IsZoneUnlocked || zoneProgressionCloudSave.m_AllZoneProgression[i].m_IsZoneUnlocked;
			}
			else if (i < zoneProgressionLocalSave.m_AllZoneProgression.Length)
			{
				// Have local save only
				singleZoneProgression.m_IsTouchPointReady = zoneProgressionLocalSave.m_AllZoneProgression[i].m_IsTouchPointReady;
				singleZoneProgression.m_IsZoneUnlocked = zoneProgressionLocalSave.m_AllZoneProgression[i].m_IsZoneUnlocked;
			}
			else if (i < zoneProgressionCloudSave.m_AllZoneProgression.Length)
			{
				// Have cloud save only
				singleZoneProgression.m_IsTouchPointReady = zoneProgressionCloudSave.m_AllZoneProgression[i].m_IsTouchPointReady;
				singleZoneProgression.m_IsZoneUnlocked = zoneProgressionCloudSave.m_AllZoneProgression[i].m_IsZoneUnlocked;
			}

			zoneProgressionMergedSave.m_AllZoneProgression[i] = singleZoneProgression;
		}

		// Keep the shortest timer
		if (zoneProgressionCloudSave.m_TouchPointVideoTimer.RemainingTime < zoneProgressionLocalSave.m_TouchPointVideoTimer.RemainingTime)
		{
			zoneProgressionMergedSave.m_TouchPointVideoTimer = zoneProgressionCloudSave.m_TouchPointVideoTimer;
		}
		else
		{
			zoneProgressionMergedSave.m_TouchPointVideoTimer = zoneProgressionLocalSave.m_TouchPointVideoTimer;
		}

		// False as soon as either save has it false, which lets touch points respawn at the next
		// timer completion.
		zoneProgressionMergedSave.m_FirstTimesSerialized = zoneProgressionLocalSave.m_FirstTimesSerialized && zoneProgressionCloudSave.m_FirstTimesSerialized;
		
		aMergedSaveData.m_ProgressionData.m_ZoneProgression = zoneProgressionMergedSave;
	}


	#endregion
}

/// <summary>
/// Inspector-editable wait used by DailyTouchPointVideoWaitTime; the 24-hour default makes the wait
/// one day.
/// </summary>
[Serializable]
public class TimeSpanExposed
{
	public int m_Minutes;
	public int m_Seconds;
	public int m_Hours = 24;
}
