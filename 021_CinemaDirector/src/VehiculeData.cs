/*
 * Serialized data for one vehicle: localized texts, the knight type used to look it up, abilities,
 * upgradeable parts with per-level cost and duration, and a mesh reference.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

[System.Serializable]
public class VehiculeData: ScriptableObject
{
    public LocalizationID m_NameLocID;
    public LocalizationID m_DescriptionLocID;

    public EKnightType KnightType;

    public List<VehiculeAbility> m_VehiculeAbility;

    public List<VehiculePart> m_VehiculePart;
    public RData VehiculeMesh;
}

[System.Serializable]
public class VehiculeAbility
{
    public string Name;
    public string Description;
}

[System.Serializable]
public class VehiculePart
{
    public EBlueprintVehiclePartType PartType;

    public LocalizationID m_NameLocID;
    public List<int> CostByLevel;
    public List<int> UpgradeDurationByLevel;

    public RData BlueprintRef;
    public string m_BlueprintSprite;
    /// <summary>
    /// Both counts read the blueprint behind BlueprintRef; if its target is not a VehicleBlueprint,
    /// the as cast yields null and the getter throws.
    /// </summary>
    public int BlueprintCountRequired
    {
        get { return (BlueprintRef.target as VehicleBlueprint).m_MaxStackSize; }
    }
    public int BlueprintCountOwned
    {
        get { return (BlueprintRef.target as VehicleBlueprint).m_CurrentStackSize; }
    }
    [HideInInspector]
    public int m_IndexInArray;
}
