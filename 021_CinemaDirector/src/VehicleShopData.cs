/*
 * Vehicle blueprint shop asset whose item data Shop draws from and validates.
 */
using UnityEngine;
using BelmeZa;

public class VehicleShopData : ShopData
{
    public VehicleShopItemData[] m_VehicleShopItemData;
    public RData m_CostData;
}
