/*
 * Serializable wisdom key settings: heal amount and HP threshold for chest rewards, chest count,
 * reward share and sizes, edge distance, food lifetime, and the key and chest effects.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class WisdomKeyData : PowerData
{
    [Header("Bonus Settings")]
    public float m_HealAmount;
    public float m_HealItemThreshold;
    [Header("Other Settings")]
    public int m_NumberOfChests;
    public float m_SingleChestRewardPercent;
    public float m_MemoryBitSize;
    public float m_LegSizePercent;
    public float m_DistanceFromEdge;
    public float m_FoodDuration;
    [Header("FX \n")]
    public RData m_KeyFX;
    public RData m_ChestFX;
}
