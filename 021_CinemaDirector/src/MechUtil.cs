/*
 * Maps between pilot and mech members of EKnightType and classifies knight types and missions as
 * mech-related. The two mapping methods are inverses for the five paired names, and they pass
 * every other value through unchanged.
 */
using UnityEngine;


public class MechUtil
{
    /// <summary>
    /// Example: Axl gives AxlMech, and a value that is already a mech, such as AxlMech, comes back
    /// as itself.
    /// </summary>
    public static EKnightType GetMechTypeByKnightType(EKnightType aKnightType)
    {
        switch (aKnightType)
        {
            case EKnightType.Aaron:
                return EKnightType.AaronMech;
            case EKnightType.Axl:
                return EKnightType.AxlMech;
            case EKnightType.Clay:
                return EKnightType.ClayMech;
            case EKnightType.Lance:
                return EKnightType.LanceMech;
            case EKnightType.Macy:
                return EKnightType.MacyMech;
            default:
                return aKnightType;
        }
    }

    /// <summary>
    /// Example: ClayMech gives Clay, and non-mech input is returned unchanged.
    /// </summary>
    public static EKnightType GetKnightTypeByMechType(EKnightType aKnightType)
    {
        switch (aKnightType)
        {
            case EKnightType.AaronMech:
                return EKnightType.Aaron;
            case EKnightType.AxlMech:
                return EKnightType.Axl;
            case EKnightType.ClayMech:
                return EKnightType.Clay;
            case EKnightType.LanceMech:
                return EKnightType.Lance;
            case EKnightType.MacyMech:
                return EKnightType.Macy;
            default:
                return aKnightType;
        }
    }

    public static bool IsMech(EKnightType aKnightType)
    {
        // Depends on the enum order: every value declared after Macy and before Count counts as a
        // mech (None included). Adding a member in that range changes the result.
        if (aKnightType > EKnightType.Macy
            &&  aKnightType < EKnightType.Count)
        {
            return true; 
        }

        return false;
    }

    /// <summary>
    /// A MissionData that converts to false returns false. Otherwise the result is true for any
    /// battle type declared after COMBO in the enum, and for ARENA.
    /// </summary>
    public static bool IsMechMission(MissionData aMissionData)
    {
        if (aMissionData)
        {
            if (aMissionData.BattleType > EBattleType.COMBO
            ||  aMissionData.BattleType == EBattleType.ARENA)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Narrower than IsMechMission: only ARENA counts.
    /// </summary>
    public static bool IsArenaMechMission(MissionData aMissionData)
    {
        return aMissionData  &&  aMissionData.BattleType == EBattleType.ARENA;
    }
}
