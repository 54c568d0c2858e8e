/*
 * Shows the map's mission cubes according to saved progress. SpawnCombat runs three passes in a
 * fixed order. First, completed cubes are shown and marked completed. Next, the first uncompleted
 * cube in MissionSpawnList becomes the active one. Last, every entry after that cube is shown as
 * inactive. Outside onboarding, SpawnCombat then hands touch-point placement to the zone
 * progression, and the touch-point helpers pick random entries from TouchPointSpawnList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

#region public class CombatSpawnManager : MonoBehaviour
public class CombatSpawnManager : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Read as an ordered sequence. Null entries and entries without FightData are stepped over
    /// when the current mission is looked for.
    /// </summary>
    public List<CombatCube>     MissionSpawnList;
    public List<TouchPointCube> TouchPointSpawnList;
    public List<CombatCube>     SpecialTrainingMissionList;
    public int                  TouchPointSpawnMaxCount;
	#endregion Variables

	#region Methods	

	#region Public

	#region Spawn

	public void SpawnCombat()
    {
        SpawnCompletedMission();
        SpawnCurrentMissionCombat();
        SpawnNextMissionsCombat();

        if (!BelmeZa.MonoSingleton<OnboardingManager>.Instance.IsOnboardingActive)
        {
            ZoneProgressionManager zoneProgression = BelmeZa.MonoSingleton<ProgressionManager>.Instance.ZoneProgression;

            // The flag is cleared right after a fresh respawn, so every later call restores touch
            // points from the save instead.
            if (zoneProgression.m_FirstTimeSerialized)
            {
                zoneProgression.RespawnTouchPoint();
                zoneProgression.m_FirstTimeSerialized = false;
            }
            else
            {
                zoneProgression.SetTouchPointWithSave();
            }
        }
    }

    /// <summary>
    /// Initialises and activates every special training cube whatever its completion state, but
    /// only outside onboarding.
    /// </summary>
    public void SpawnKnightSpecialMission()
    {
        if (!BelmeZa.MonoSingleton<OnboardingManager>.Instance.IsOnboardingActive)
        {
            for (int index = 0; index < SpecialTrainingMissionList.Count; ++index)
            {
                SpecialTrainingMissionList[index].InitCombatCube();
                SpecialTrainingMissionList[index].SetActiveCombatCube();
            }
        }
    }

    private void SpawnCompletedMission()
    {
        for (int iter = 0; iter < MissionSpawnList.Count; ++iter)
        {
            CombatCube combatCube = MissionSpawnList[iter];
            if (combatCube == null)
                continue;

            // Runs on each non-null cube before the completion check, whether it is completed or
            // not. Cubes in SpecialTrainingMissionList are not initialised by this method.
            combatCube.InitCombatCube();
            if ( combatCube != null
              && combatCube.FightData != null
              && BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(combatCube.FightData.Id)
               )
            {
                SpawnCombatCube(combatCube);
                combatCube.SetCompletedCombatCube();
            }
        }

        for (int iter = 0; iter < SpecialTrainingMissionList.Count; ++iter)
        {
            CombatCube combatCube = SpecialTrainingMissionList[iter];
            if ( combatCube != null
              && combatCube.FightData != null
              && BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(combatCube.FightData.Id)
               )
            {
                SpawnCombatCube(combatCube);
                combatCube.SetCompletedCombatCube();
            }
        }
    }

    private void SpawnCurrentMissionCombat()
    {
        CombatCube currentCombatCube = GetCurrentAvailableMission();

        if (currentCombatCube != null)
        {
            SpawnCombatCube(currentCombatCube);
            currentCombatCube.SetActiveCombatCube();
        }
    }

    private void SpawnNextMissionsCombat()
    {
        // Finds the index of the current mission, the same cube that GetCurrentAvailableMission
        // returns.
        int  iter = 0;
        for (; iter < MissionSpawnList.Count; ++iter)
        {
            if (MissionSpawnList[iter] != null && MissionSpawnList[iter].FightData != null)
            {
                MissionData missionData = MissionSpawnList[iter].FightData;
                if (!BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(missionData.Id))
                {
                    break;
                }
            }
        }

        // Steps past the current mission, which SpawnCurrentMissionCombat has already activated.
        // Example: with [done, open, X, Y] the search stops at 1, this moves to 2, and X and Y are
        // shown inactive. If all are completed, iter goes from Count to Count + 1 and nothing is
        // spawned.
        ++iter;
        for (; iter < MissionSpawnList.Count; ++iter)
        {
            if (MissionSpawnList[iter] != null)
            {
                SpawnCombatCube(MissionSpawnList[iter]);
                CombatCube cube = MissionSpawnList[iter];
                // A cube without FightData is treated as not being in Lavaland.
                bool isLavaland = cube.FightData != null && cube.FightData.m_ZoneIndex == EZoneIndex.LAVALAND;
                cube.SetInactiveCombatCube(isLavaland);
            }
        }
    }

    /// <summary>
    /// Returns the first non-null cube with FightData whose mission is not completed. Returns null
    /// when the list is empty or every such mission is done.
    /// </summary>
    public CombatCube GetCurrentAvailableMission()
    {
        CombatCube combatCube = null;
        for (int iter = 0; iter < MissionSpawnList.Count; ++iter)
        {
            CombatCube cube = MissionSpawnList[iter];
            if (cube != null && cube.FightData != null)
            {
                MissionData missionData = cube.FightData;
                bool isMissionCompleted = BelmeZa.MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(missionData.Id);
                if (!isMissionCompleted)
                {
                    combatCube = cube;
                    break;
                }
            }
        }
        return combatCube;
    }

    /// <summary>
    /// The cube must be non-null and have a parent transform, since both it and its parent are
    /// activated.
    /// </summary>
    public void SpawnCombatCube(CombatCube aCombatCube)
    {
        aCombatCube.gameObject.SetActive(true);
        aCombatCube.transform.parent.gameObject.SetActive(true);
    }

	#endregion Spawn

    #region Touch Point
    /// <summary>
    /// Makes aMaxTouchPointCount random picks; the int Random.Range excludes its upper bound. Picks
    /// can repeat, so 3 picks from 2 points still light at most 2. An empty list or a count of zero
    /// does nothing.
    /// </summary>
    public void SpawnTouchPoint(int aMaxTouchPointCount)
    {
        for(int i=0; i<aMaxTouchPointCount; i++)
        {
            if (TouchPointSpawnList.Count>0)
            {
                TouchPointSpawnList[UnityEngine.Random.Range(0, TouchPointSpawnList.Count)].gameObject.SetActive(true);
            }            
        }
    }

    public void ResetTouchPoint(bool aIsActive)
    {
        for (int i = 0; i < TouchPointSpawnList.Count; i++)
        {
            TouchPointSpawnList[i].gameObject.SetActive(aIsActive);
        }
    }
    #endregion Touch Point
	#endregion Public
	#endregion Methods
}
#endregion
