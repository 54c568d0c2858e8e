/*
 * Inspector settings for the falling-wall behavior: effects, wall layout and timing, hit radius
 * and colour, wall count, and sound names.
 */
using UnityEngine;
using BelmeZa;

public class ProtectionBehaviorData : BehaviorPhaseData
{
    [Header("Vfx")]
    public RData m_WallFx;
    public RData m_WallDestructionFx;
    public RData m_ExplosionFx;
    public RData m_ImpactFx;

    public float m_WallPositionOffset = 3.5f;
    public float m_WallDropCooldown = 0.33f;
    public float m_WaitForWallDestruction = 2;
    public float m_AttackRadius = 3.5f;

    public Color m_AttackColor = Color.yellow;

    /// <summary>
    /// Kept between 1 and 36 in the inspector, because ProtectionBehavior divides 360 by it.
    /// </summary>
    [Range(1, 36)]
    public int m_WallCount = 4;

    [Header("Sfx")]
    public string m_AppearSfx = "ProtectionBehaviorAppear";
    public string m_FallSfx = "ProtectionBehaviorFall";
    public string m_LandSfx = "ProtectionBehaviorLand";
}
