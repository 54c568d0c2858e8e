using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Designer asset listing what opens a zone: a team level, unlocked knights, built vehicles and
/// completed missions.
/// </summary>
public class ZoneRequirementData : ScriptableObject
{
    public EZone m_Zone;
    public LocalizationID m_NameLocID;
    public int LevelRequired;
    public List<EKnightType> KnightRequired = new List<EKnightType>();
    public List<EKnightType> VehicleRequired = new List<EKnightType>();
    public List<RData> m_MissionRequiredData = new List<RData>();

    public static bool AreRequirementsFulfilled(ZoneRequirementData aRequirement)
    {
        ProgressionManager progression = MonoSingleton<ProgressionManager>.Instance;
        return progression.TeamLevel >= aRequirement.LevelRequired
            && aRequirement.KnightRequired.TrueForAll(progression.IsKnightTypeUnlocked)
            && aRequirement.VehicleRequired.TrueForAll(progression.IsVehicleBuilt)
            && aRequirement.m_MissionRequiredData.TrueForAll(IsMissionCompleted);
    }

    /// <summary>
    /// True when the requirements are met but the zone is not unlocked yet.
    /// </summary>
    public static bool AreRequirementsJustMet(ZoneRequirementData aRequirement)
    {
        return AreRequirementsFulfilled(aRequirement) && !MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(aRequirement.m_Zone);
    }

    private static bool IsMissionCompleted(RData aMission)
    {
        if (!aMission.IsLoaded)
        {
            aMission.Load();
        }
        MissionData missionData = aMission.target as MissionData;
        return missionData != null && MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(missionData.Id);
    }
}
