/*
 * Two Blueprint subclasses each set their blueprint type in the constructor and build a UI icon
 * texture name from the knight and a slot or part. Equipment blueprints also get their max stack
 * size from the equipment progression manager, using their slot and knight. BlueprintData stores a
 * saved count against a blueprint id.
 */
using UnityEngine;


public class EquipmentBlueprint : Blueprint
{
    public EBlueprintEquipmentSlotType m_SlotType;
    public bool m_IsMechBlueprint;

    public EquipmentBlueprint() : base()
    {
        m_BlueprintType = EBlueprintType.Equipment;
    }

    public override void UpdateMaxStackSize()
    {
        // The stack limit is the total number of blueprints needed to take this slot and knight to
        // max level, so it follows the progression data rather than a fixed constant.
        m_MaxStackSize = ProgressionManager.EquipmentProgressionManager.GetTotalBlueprintNecessaryUntilMaxLevel(m_SlotType, m_Knight);
    }

    public override string GetUITextureName()
    {
        // The name is the prefix, the knight value's text, an underscore, and the asset name for
        // the slot; a mech blueprint in the Helmet slot, for example, ends in "_Arms".
        return "UI_ICO_Blueprint_" + m_Knight.ToString() + "_" + ConvertEquipmentSlotTypeToAssetName(m_SlotType);
    }

    private string ConvertEquipmentSlotTypeToAssetName(EBlueprintEquipmentSlotType aEBlueprintEquipmentSlotType)
    {
        // Mech and non-mech blueprints map the same slot to different asset names, so the swap
        // order here must match the icon assets. Count and any unmatched value return the literal
        // strings "Count" and "Default".
        switch (aEBlueprintEquipmentSlotType)
        {
            case EBlueprintEquipmentSlotType.Helmet:
                return (m_IsMechBlueprint) ? "Arms" : "Helmet";
            case EBlueprintEquipmentSlotType.ShoulderPads:
                return (m_IsMechBlueprint) ? "Weapon" : "Chest";
            case EBlueprintEquipmentSlotType.Armor:
                return (m_IsMechBlueprint) ? "Chest" : "Legs";
            case EBlueprintEquipmentSlotType.Weapon:
                return (m_IsMechBlueprint) ? "Legs" : "Weapon";
            case EBlueprintEquipmentSlotType.Count:
                return "Count";
            default:
                return "Default";
        }
    }
}

public class VehicleBlueprint : Blueprint
{
    public EBlueprintVehiclePartType m_VehiclePartType;

    public VehicleBlueprint() : base()
    {
        m_BlueprintType = EBlueprintType.Vehicle;
    }

    /// <summary>
    /// Left empty, so a vehicle blueprint keeps whatever m_MaxStackSize it already holds.
    /// </summary>
    public override void UpdateMaxStackSize()
    {
    }

    public override string GetUITextureName()
    {
        return "UI_ICO_Blueprint_" + m_Knight.ToString() + "_" + m_VehiclePartType.ToString();
    }
}

/// <summary>
/// Saved tally of one blueprint id (earned or spent).
/// </summary>
[System.Serializable]
public class BlueprintData
{
    public string m_BlueprintId;
    public uint m_StackCount;
}
