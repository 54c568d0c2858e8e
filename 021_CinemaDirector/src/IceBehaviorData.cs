/*
 * Inspector settings for the ice rain: effect references, shard count and fall speed, spawn range,
 * start height, and the splash radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceBehaviorData : BehaviorPhaseData
{    
    public BelmeZa.RData m_ZoneFX;
    public BelmeZa.RData m_ShardFX;
    public BelmeZa.RData m_RainFX;
    public BelmeZa.RData m_ImpactFX;
    public BelmeZa.RData m_SplatterFX;

    [Header("Ice Shard Zone Options")]
    public int m_Num_Of_Shards;
    public float m_SplashAOERange;
    public float m_BehaviourRange;
    public float m_IceShardStartHeight;
    public float m_IceShardFallSpeed;

    public List<FXColor> mColors = new List<FXColor>();
}
