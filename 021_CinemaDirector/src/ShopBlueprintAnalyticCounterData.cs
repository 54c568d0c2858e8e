/*
 * Serializable counters of knight, vehicle and mech blueprints bought, all starting at zero.
 */
using System;

[Serializable]
public class ShopBlueprintAnalyticCounterData
{
    public int m_KnightBlueprintBought;
    public int m_VehicleBlueprintBought;
    public int m_MechBlueprintBought;
}
