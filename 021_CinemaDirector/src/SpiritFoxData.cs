/*
 * Inspector-set tuning for the spirit fox: damage and hit strength, attack, cooldown and orbit
 * values, its effects, and the colours for its poof.
 */
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class SpiritFoxData : PowerData
{
    #region Inspector variables
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public EHitStrength m_HitStrength;
    
    [Header("Kitsune Behavior")]
    public float m_FoxRunAttackSpeed;
    public float m_FoxAttackCoolDown;
    public float m_FoxOrbitSpeed;
    public float m_FoxOrbitDistance;
    /// <summary>
    /// Compared with a squared distance in SpiritFoxKitsune.
    /// </summary>
    public float m_DistanceToStartOrbiting;
    
    [Header("\n\n")]
    public RData m_FoxFX = null;
    public RData m_HitFX = null;
    public RData m_LaunchFX = null;
    public RData m_AuraFX = null;
    public RData m_PoofFX = null;

    public List<FXColor> m_FXColours = new List<FXColor>();

    #endregion
}
