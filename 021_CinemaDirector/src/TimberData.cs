/*
 * Settings for a tree-chopping power on top of PowerData, grouped in the Inspector: flat and
 * percentage damage, chop count and interval, impact range, camera shake, effect assets and
 * colours.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using Random = UnityEngine.Random;


public class TimberData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;

    [Header("Tree Behaviour")]
    public CamShake m_CamShake;
	[Tooltip("Number of chops before tree is to fall on closest enemy")]
    public int m_NumOfChops;
    public float m_TreeChopInterval;
    public float m_TreeImpactRange;

    public BelmeZa.RData m_TreeFX;
    public BelmeZa.RData m_LeafBurstFX;
    public BelmeZa.RData m_LeafShakeFX;
	
    public BelmeZa.RData m_CastFX;
    public BelmeZa.RData m_HitFX;
    
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<FXColor> m_FXColours = new List<FXColor>();
}
