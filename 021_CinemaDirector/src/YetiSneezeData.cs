/*
 * Inspector settings for a sneeze power: six effect references, damage, slow amount and duration,
 * rotation, speed, ranges, shot cooldown and effect colors.
 */
using BelmeZa;
using System.Collections.Generic;

public class YetiSneezeData : PowerData
{
    public RData m_YetiHeadFX;
    public RData m_YetiSneezeFX;
    public RData m_YetiGooBallFX;
    public RData m_CastingFX;
    public RData m_TargetFX;
    public RData m_SplashFX;

    public int m_FlatBaseDmg = 50;
    public float m_AttackPower = 2;
    public float m_SlowAmout = -.3f; //Do not remove the minus, used to reduce speed
    public float m_SlowDuration = 4;
    public float m_RotateSpeed = 5;
    public float m_BulletSpeed = 10;
    public float AOERange = 4;
    public float m_RandomRange = 10;
    public float m_ShotCD = 2;

    /// <summary>
    /// Starts as an empty list, so readers get a list even when no colors are set.
    /// </summary>
    public List<FXColor> m_FXColors = new List<FXColor>();
}
