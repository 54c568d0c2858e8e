/*
 * Blueprint shop asset holding, per knight type, RData references to knight, vehicle and mech
 * blueprints. Shop's equipment and vehicle checks index these arrays by the slot or part enum
 * value, so each array must follow that enum's order.
 */
using System;
using BelmeZa;
using UnityEngine;

public class BlueprintShopData : ShopData
{
    public BlueprintShopDataByKnightType[] m_BluePrintItemDataByKnight;
}

[Serializable]
public class BlueprintShopDataByKnightType
{
    public EKnightType m_KnightType;
    public RData[] m_KnightItemRData;
    public RData[] m_VehicleItemRData;
    public RData[] m_MechItemRData;
}

[Serializable]
public class ShopBlueprintAnalyticCounter
{
    public EKnightType m_KnightType;
    public int m_KnightBlueprintBought;
    public int m_VehicleBlueprintBought;
    public int m_MechBlueprintBought;
}
