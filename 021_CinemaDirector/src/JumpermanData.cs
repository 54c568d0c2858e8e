/*
 * Holds the inspector settings for the Jumperman power: camera shakes, bomb placement,
 * first-explosion damage, range, knockback and fly-up speed, and ground-impact damage, knockback,
 * delay and range. It also holds the effect references and their colours.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class JumpermanData : PowerData
{
    [Header("Other Stuff")]
    public CamShake m_CamShakeBomb;
    public CamShake m_CamShakeLand;
    public float m_BombDistanceFromKnight;

    [Header("Initial Explosion")]
    public int m_BombFlatDamage;
    public float m_BombAP;
    public float m_BombExplosionDelay;
    public float m_ExplosionRange;
    public float m_FirstKnockbackStr;
    public float m_KnightFlyUpSpeed;

    [Header("Secondary Explosion")]
    public int m_GrndFlatDamage;
    public float m_GrndAP;
    public float m_SecondKnockbackStrength;
    public float m_DropDelay;
    public float m_ImpactRange;

    //FXS
    public RData m_BombFX;
    public RData m_FirstBoomFX;
    public RData m_SecondBoomFX;
    public RData m_ReticleFX;
    public RData m_PixelTrailFX;
    public RData m_SparkFX;
    /// <summary>
    /// Initialized in place, so the colour list exists before any entry is assigned.
    /// </summary>
    public List<FXColor> m_Colours = new List<FXColor>();
}
