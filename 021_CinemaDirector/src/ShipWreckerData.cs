/*
 * Settings for the anchor power. ShipWreckerPower and ShipWreckerAnchor read from them, and the
 * caster is written in at cast time.
 */
using UnityEngine;
using BelmeZa;

public class ShipWreckerData : PowerData
{
    [HideInInspector]
    public CharacterController m_Caster;
    public RData m_AnchorFX;
    public RData m_ImpactFX;
    public RData m_CrackFX;
    public int m_FlatBaseDmg = 100;
    public float m_AttackPowerPercent = 7.5f;
    public float m_AnchorSpeed = 20f;
    /// <summary>
    /// Read by both the anchor, to enable its collider, and the power, to spawn the impact FX, so
    /// the two line up in time.
    /// </summary>
    public float m_ImpactDelay = 2f;
    public float m_AnchorTravelDistance = 20f;
    public float m_KnockBackStrength = 20f;
    public float m_DelayBeforeEnemyDies = 1f;
    /// <summary>
    /// Horizontal screen ratios for the anchor's spawn point: 0 is the left edge and 1 the right,
    /// so -0.25 and 1.25 lie a quarter of the screen width outside each edge.
    /// </summary>
    public float m_LeftStartingPoint = -0.25f;
    public float m_RightStartingPoint = 1.25f;
    public float m_OutAnimationDelay = 5f;
}
