/*
 * Tuning for FlightOfThePhoenixPower: lava pool and landing damage, jump time and radius, the
 * angle step when searching a landing point, effect lengths, curves, trail colors and sound or
 * animation names.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class FlightOfThePhoenixData : PowerData
{
    /// <summary>
    /// Hidden from the inspector, so it keeps its default unless code sets it.
    /// </summary>
    [HideInInspector]
    public float m_JumpMaxY = 10.0f;

    public int m_HitzoneFlatDamage = 50;
    public float m_HitzoneRatioDamage = 2.0f;
    /// <summary>
    /// Seconds before the lava pool can hit the same enemy again.
    /// </summary>
    public float m_HitzoneCooldown = 1.0f;

    public float m_JumpDuration = 0.75f;
    public float m_JumpRadius = 6.5f;
    /// <summary>
    /// Degrees added per step while searching the circle for a landing point inside the arena.
    /// </summary>
    public float m_AngleIncrementer = 10.0f;
    /// <summary>
    /// Radius around the landing point in which enemies are hit.
    /// </summary>
    public float m_HitzoneAfterJump = 2.2f;
    public float m_HitzoneUpdateInterval = 0.25f;

    public float m_CrackFxDuration = 1.2f;
    public float m_SmokeFxDuration = 1.2f;

    public AnimationCurve m_JumpCurve;
    public AnimationCurve m_PositionCurve;

    public RData m_CrackFx;
    public RData m_SmokeFx;
    public RData m_Burst;

    public List<FXColor> m_JumpTrailColor;

    public string m_JumpingAnimLinkage = "DragonStrike";
    public string m_ActivateSfxLinakge = "Power_FlightOfThePhoenix";
    public string m_LoopingSfxLinkage = "FlightOfThePhoenix_FireLoop_SFX";
    public string m_HitSfxLinkage = "FlightOfThePhoenix_HitEnemy_SFX";
}
