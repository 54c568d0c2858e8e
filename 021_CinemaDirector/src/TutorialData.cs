/*
 * Serializable tutorial data: requirement lists that gate a tutorial, screen settings for a
 * tutorial step, and saved onboarding progress. TutorialRequirement checks equipment requirements
 * against ProgressionManager's per-knight slot progression and mission requirements against
 * completed missions, then combines the two results. An empty or null list counts as absent, not
 * as met. So a requirement with neither list is never met.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using UnityEngine;

[Serializable]
public class TutorialRequirement
{
    public EquipmentRequirement[] m_EquipmentRequirementList;
    public MissionRequirement[] m_MissionRequirementList;

    public bool ContainsEquipmentRequirement()
    {
        return m_EquipmentRequirementList != null && m_EquipmentRequirementList.Length > 0;
    }

    public bool ContainsMissionRequirement()
    {
        return m_MissionRequirementList != null && m_MissionRequirementList.Length > 0;
    }

    /// <summary>
    /// Both checks run first, and the branches only pick which result counts. Example: no equipment
    /// list and two missions, both completed, gives true. With both lists empty, no branch matches
    /// and the result stays false.
    /// </summary>
    public bool AreAllRequirementsMet()
    {
        bool result = false;
        bool areAllEquipmentRequirementMet = AreEquipmentRequirementsMet();
        bool areAllMissionRequirementMet = AreMissionRequirementsMet();

        if (ContainsEquipmentRequirement() && ContainsMissionRequirement())
        {
            result = areAllEquipmentRequirementMet && areAllMissionRequirementMet;
        }
        else if (ContainsEquipmentRequirement())
        {
            result = areAllEquipmentRequirementMet;
        }
        else if (ContainsMissionRequirement())
        {
            result = areAllMissionRequirementMet;
        }

        return result;
    }

    /// <summary>
    /// Starts from whether any requirement exists, so a null or empty list yields false, and the
    /// first failing entry ends the loop.
    /// </summary>
    public bool AreEquipmentRequirementsMet()
    {
        int cpt = 0;
        EquipmentRequirement equipmentRequirement;
        bool result = ContainsEquipmentRequirement();

        cpt = (m_EquipmentRequirementList != null) ? m_EquipmentRequirementList.Length : 0;
        for (int cptEquipmentRequirement = 0; cptEquipmentRequirement < cpt; cptEquipmentRequirement++)
        {
            equipmentRequirement = m_EquipmentRequirementList[cptEquipmentRequirement];
            KnightEquipmentProgressionData knightEquipmentSlotData = ProgressionManager.EquipmentProgressionManager.GetEquipmentSlotProgressionForKnight(equipmentRequirement.m_SlotType, equipmentRequirement.m_Knight);
            // The slot's Level is compared with both m_Level and m_Tier, and falling short of
            // either fails the requirement. Example: Level 3 with m_Level 2 and m_Tier 4 fails.
            if (knightEquipmentSlotData.Level < equipmentRequirement.m_Level || knightEquipmentSlotData.Level < equipmentRequirement.m_Tier)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public bool AreMissionRequirementsMet()
    {
        MissionRequirement missionRequirement;
        // Same pattern as the equipment check: false when there is nothing to check, otherwise
        // false at the first uncompleted mission.
        bool result = ContainsMissionRequirement();

        int cpt = (m_MissionRequirementList != null) ? m_MissionRequirementList.Length : 0;
        for (int cptMissionRequirement = 0; cptMissionRequirement < cpt; cptMissionRequirement++)
        {
            missionRequirement = m_MissionRequirementList[cptMissionRequirement];
            if (!missionRequirement.IsMissionCompleted())
            {
                result = false;
                break;
            }
        }

        return result;
    }
}

[Serializable]
public class EquipmentRequirement
{
    public int m_Level;
    public int m_Tier;
    public EKnightType m_Knight = EKnightType.None;
    public EBlueprintEquipmentSlotType m_SlotType = EBlueprintEquipmentSlotType.Count;
}

[Serializable]
public class MissionRequirement
{
    public RData m_Mission;

    /// <summary>
    /// Loads the referenced asset on demand, then asks the progression singleton whether that
    /// mission's Id is completed. A missing target gives false, and a target that isn't MissionData
    /// is disposed before returning false.
    /// </summary>
    public bool IsMissionCompleted()
    {
        if (!m_Mission.IsLoaded)
        {
            m_Mission.Load();
        }

        if (m_Mission.target != null)
        {
            MissionData missionData = m_Mission.target as MissionData;
            if (missionData != null)
            {
                return MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(missionData.Id);
            }

            m_Mission.Dispose();
        }

        return false;
    }
}

[Serializable]
public class TutorialStepScreenData
{
    public EScreen Screen = EScreen.TutorialArrow;

    // Arrow
    public TutorialArrowScreen.ArrowOrientation ButtonMarkerOrientation;
    public float ButtonMarkerPixelOffset;
    public bool EnableWorldClickBlocker;
}

[Serializable]
public class TutorialData
{
    /// <summary>
    /// Saved onboarding progress: the current step index plus single steps already done.
    /// </summary>
    public int m_CurrentOnboardingStep;
    public List<ESingleOnboardingStep> m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>();
}
