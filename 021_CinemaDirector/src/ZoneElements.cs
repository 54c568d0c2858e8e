using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Root of a loaded world map zone: its mission spawners, gates and vehicle. The mission cubes are
/// found through the spawners and identified by their mission order.
/// </summary>
public class ZoneElements : MonoBehaviour
{
    public WorldZone m_WorldZone;
    public List<CombatSpawnManager> m_CombatSpawnManagers = new List<CombatSpawnManager>();
    public List<ZoneRequirementSpawn> m_ZoneRequirementSpawns = new List<ZoneRequirementSpawn>();
    public List<GateZone> m_Gates = new List<GateZone>();
    public ZoneVehicle m_ZoneVehicle;

    public ZoneVehicle ZoneVehicle
    {
        get { return m_ZoneVehicle; }
    }

    /// <summary>
    /// Opens the gates whose requirements are met, then places the mission cubes.
    /// </summary>
    public void Init()
    {
        UnlockVehicleZone();
        RefreshVehicleNodes();
    }

    /// <summary>
    /// Hides the zone at once; its triggers stop before the end-of-frame destroy.
    /// </summary>
    public void UnloadZone()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks every gate again, after a requirement such as a vehicle was met.
    /// </summary>
    public void UnlockVehicleZone()
    {
        m_ZoneRequirementSpawns.ForEach(r => r.InitRequirement());
    }

    /// <summary>
    /// Places the mission cubes again from the current progression.
    /// </summary>
    public void RefreshVehicleNodes()
    {
        m_CombatSpawnManagers.ForEach(s => s.SpawnCombat());
    }

    public void RefreshBossGauntlet()
    {
        RefreshVehicleNodes();
    }

    public void UnlockAllMission()
    {
        foreach (CombatCube cube in AllMissions())
        {
            cube.gameObject.SetActive(true);
            cube.SetActiveCombatCube();
        }
    }

    /// <summary>
    /// Points the tutorial arrow at the mission's cube; returns the cube's object, or null.
    /// </summary>
    public GameObject ShowArrowOnMission(int aMissionOrder)
    {
        CombatCube cube = GetMission(aMissionOrder);
        if (cube == null)
        {
            return null;
        }
        MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrow(cube.transform, Camera.main);
        return cube.gameObject;
    }

    public CombatCube GetMission(int aMissionId)
    {
        return AllMissions().Find(c => c.FightData != null && c.FightData.Id == aMissionId);
    }

    public List<CombatCube> GetMissionsByZone(EZoneIndex aZone)
    {
        return AllMissions().FindAll(c => c.FightData != null && c.FightData.m_ZoneIndex == aZone);
    }

    /// <summary>
    /// The gate nearest to aFortrexPos among those leading to the mission, or null.
    /// </summary>
    public Transform FindGateByMissionId(Vector3 aFortrexPos, int aMissionId)
    {
        Transform nearest = null;
        foreach (GateZone gate in m_Gates)
        {
            if (gate.IsLeadingToMissionId(aMissionId) && (nearest == null || (gate.transform.position - aFortrexPos).sqrMagnitude < (nearest.position - aFortrexPos).sqrMagnitude))
            {
                nearest = gate.transform;
            }
        }
        return nearest;
    }

    private List<CombatCube> AllMissions()
    {
        List<CombatCube> missions = new List<CombatCube>();
        foreach (CombatSpawnManager spawner in m_CombatSpawnManagers)
        {
            missions.AddRange(spawner.MissionSpawnList.FindAll(c => c != null));
        }
        return missions;
    }
}
