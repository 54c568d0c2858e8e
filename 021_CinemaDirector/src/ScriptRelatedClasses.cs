/*
 * Shared serializable data types: scannable data with shield border ids and a release date,
 * preload entries that pair an asset or enemy with a quantity, and a loot container. Zone and
 * reward data nest knight-level multipliers inside enemy-level ranges. Power colors hold QR code,
 * text and scan effect colors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class ScannableData : ScriptableObject
{
    public String ShieldBorderID;
    [SerializeField]
    public long m_ReleaseDate;
    public String[] AdditionnalShieldBorderID;
}

/// <summary>
/// Pairs an asset reference with how many copies to preload.
/// </summary>
[Serializable]
public class PreloadingData
{
    public RData Object;
    public int Quantity;

    public PreloadingData(RData aData, int aQuantity)
    {
        Object = aData;
        Quantity = aQuantity;
    }
}

/// <summary>
/// Like PreloadingData, but tied to a power.
/// </summary>
[Serializable]
public class OptionalPowerPreloadingData
{
    public RData Object;
    public EPower Power;
    public int Quantity;

    public OptionalPowerPreloadingData(RData aData, EPower aPower, int aQuantity)
    {
        Object = aData;
        Power = aPower;
        Quantity = aQuantity;
    }
}
[Serializable]
public class EnemyPreloadingData
{
    public EEnemy Enemy;
    public int Quantity;
}

public class LootContainer : ScriptableObject{
    public LootTableEntry[] Table;
}

public class ZoneInfoAndRewardAdjustmentsData : ScriptableObject
{
    [Header("Enemy Level Per Zone")]
    public ZoneInfo[] m_ZoneInfo;

    [Header("Reward Adjustments")]
    public RewardAdjustment[] m_RewardAdjustments;
}

/// <summary>
/// Covers enemies within a min and max level; its conditions choose a multiplier by the knight's
/// level range.
/// </summary>
[Serializable]
public class RewardAdjustment
{
    public int m_EnemyMinimumLevel;
    public int m_EnemyMaximumLevel;
    public RewardAdjustmentCondition[] m_RewardAdjustmentCondition;
}

[Serializable]
public class RewardAdjustmentCondition
{
    /// <summary>
    /// A knight level range paired with the reward multiplier that applies within it.
    /// </summary>
    public int m_KnightMinimumLevel;
    public int m_KnightMaximumLevel;
    public float m_Multiplier;
}

[Serializable]
public class PowerColorData : ScriptableObject
{
    public Color m_QRCodeBGColor;
    public Color m_QRCodeFGColor;
    public Color m_TextColor;
    public Color m_TextGradientColorTop;
    public Color m_TextGradientColorBottom;
    public Material m_TextOutlineMaterial;
    public List<FXColor> m_ScanColor;
}
