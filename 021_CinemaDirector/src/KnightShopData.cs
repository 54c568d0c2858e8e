/*
 * Knight blueprint shop asset; Shop draws slot items from m_KnightShopItemDatas, and each entry
 * names a knight and an equipment slot.
 */
using System;
using BelmeZa;

public class KnightShopData : ShopData
{
    public KnightShopItemData[] m_KnightShopItemDatas;
    public KnightShopItemTitleByType[] m_KnightShopItemTitleByType;
    public RData m_CostData;
}

[Serializable]
public class KnightShopItemTitleByType
{
    public EBlueprintEquipmentSlotType m_EquipmentType;
    public string m_TitleID;
}
