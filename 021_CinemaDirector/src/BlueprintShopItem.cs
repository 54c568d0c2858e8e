/*
 * Shop slot for a blueprint. Each sprite getter looks the blueprint up through ShopManager by the
 * item's knight type and its slot or part, and also stores the result in m_CurrentBlueprint.
 * PurchaseItem adds that stored blueprint to the inventory, so whichever blueprint a sprite getter
 * fetched last is the one bought. The owned text and ratio compare GetBluePrintOwnedCount against
 * the current slot level from equipment progression.
 */
using System;
using BelmeZa;

#pragma warning disable 0649

/// <summary>
/// Blueprint shop item.
/// </summary>
[Serializable]
public class BlueprintShopItem : ShopItem
{
    protected EBlueprintEquipmentSlotType m_EquipmentType;
    protected EBlueprintVehiclePartType m_VehiclePartType;
    /// <summary>
    /// Set by every sprite getter below and read by PurchaseItem; it holds whichever blueprint was
    /// fetched most recently.
    /// </summary>
    protected Blueprint m_CurrentBlueprint;

    protected string GetEquipmentItemSpriteName()
    {
      EquipmentBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetEquipmentBluePrint(m_KnightType, m_EquipmentType);
      m_CurrentBlueprint = _Blueprint;
      return _Blueprint.m_SpriteName;
    }

    protected string GetEquipmentFlashSpriteName()
    {
      EquipmentBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetEquipmentBluePrint(m_KnightType, m_EquipmentType);
      m_CurrentBlueprint = _Blueprint;
      return _Blueprint.m_FlashSpriteName;
    }

    public string GetVehicleItemSpriteName()
    {
      VehicleBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetVehicleBluePrint(m_KnightType, m_VehiclePartType);
      m_CurrentBlueprint = _Blueprint;
      return _Blueprint.m_SpriteName;
    }

    public string GetVehicleFlashSpriteName()
    {
      VehicleBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetVehicleBluePrint(m_KnightType, m_VehiclePartType);
      m_CurrentBlueprint = _Blueprint;
      return _Blueprint.m_FlashSpriteName;
    }

    public string GetMechItemSpriteName()
    {
        // Mech blueprints are looked up with the same equipment slot field the knight getters use.
        EquipmentBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetMechBluePrint(m_KnightType, m_EquipmentType);
        m_CurrentBlueprint = _Blueprint;
        return _Blueprint.m_SpriteName;
    }

    public string GetMechFlashSpriteName()
    {
        EquipmentBlueprint _Blueprint = MonoSingleton<ShopManager>.Instance.GetMechBluePrint(m_KnightType, m_EquipmentType);
        m_CurrentBlueprint = _Blueprint;
        return _Blueprint.m_FlashSpriteName;
    }

    /// <summary>
    /// Shows the owned count over the slot level taken from the out parameter, e.g. 2 owned at
    /// level 5 gives "2/5".
    /// </summary>
    public override string GetOwnedItemsText()
    {
        int _CurrentSlotLevel = 0;
        ItemProgressionEntry _Data = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetNextLevelProgressionInfoForSlot(m_EquipmentType, m_KnightType, out _CurrentSlotLevel);
        return ""+GetBluePrintOwnedCount()+"/"+ _CurrentSlotLevel;
    }

    /// <summary>
    /// The same two values as a fraction: 2 owned at level 5 gives 0.4, and the float cast keeps
    /// the division from truncating to 0.
    /// </summary>
    public override float GetOwnedItemRatio()
    {
        int _CurrentSlotLevel = 0;
        ItemProgressionEntry _Data = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetNextLevelProgressionInfoForSlot(m_EquipmentType, m_KnightType, out _CurrentSlotLevel);
        return GetBluePrintOwnedCount() / (float)_CurrentSlotLevel;
    }

    public override int GetCurrentItemLevel()
    {
        return MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(m_EquipmentType, m_KnightType);
    }

    /// <summary>
    /// The base count is 0, so the text and ratio read zero owned unless a subclass overrides this.
    /// </summary>
    public virtual int GetBluePrintOwnedCount()
    {
        return 0;
    }

    /// <summary>
    /// The blueprint goes into the inventory, tagged with the shop as economy event location,
    /// before the base purchase logic runs.
    /// </summary>
    public override void PurchaseItem()
    {
        MonoSingleton<LootManager>.Instance.AddBlueprintToInventory(m_CurrentBlueprint,EEconomyEventLocation.Shop);
        base.PurchaseItem();
    }
}
