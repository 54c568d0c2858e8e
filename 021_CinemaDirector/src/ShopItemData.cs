/*
 * Entries a Shop draws from. m_ItemIndex identifies an entry when Shop counts distinct items, and
 * blueprint entries add the knight whose unlock is checked, plus the slot or part that selects the
 * blueprint.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItemData
{
    public int m_ItemIndex;
}

[Serializable]
public class StudsShopItemData : ShopItemData
{
    public EChallengeRarity m_ChallengeRarity;
    public EPowerColor m_CommonColor;
}

[Serializable]
public class BlueprintShopItemData : ShopItemData
{
    public EKnightType m_KnightType;
}

[Serializable]
public class KnightShopItemData : BlueprintShopItemData
{
    public EBlueprintEquipmentSlotType m_EquipmentType;
}

[Serializable]
public class VehicleShopItemData : BlueprintShopItemData
{
    public EBlueprintVehiclePartType m_VehiclePart;
}
