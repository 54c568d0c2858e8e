/*
 * Mech blueprint shop asset; its item data reuses the knight item type, whose equipment slot
 * selects the mech blueprint.
 */
using System;
using BelmeZa;

public class MechShopData : ShopData
{
    public KnightShopItemData[] m_MechShopItemData;
    public MechShopItemTitleByType[] m_MechShopItemTitleByType;
    public RData m_CostData;
}

[Serializable]
public class MechShopItemTitleByType
{
    public EMechBlueprintEquipmentSlotType m_MechType;
    public string m_TitleID;
}
