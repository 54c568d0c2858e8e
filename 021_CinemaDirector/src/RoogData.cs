/*
 * Holds the tunable values the boss reads: per-phase attack orders, swim spiral settings, block
 * and escape settings, death-from-above timing and radius, and FX references.
 */
using BelmeZa;
using System;

public class RoogData : ForbiddenBossData
{
    /// <summary>
    /// A serializable struct lets each phase's order be edited as a nested array; SetNextState
    /// indexes it by boss phase.
    /// </summary>
    [Serializable]
    public struct AttackPhases
    {
        public Roog.ROOG_STATE[] m_AttackOrders;
    }

    public AttackPhases[] m_AttackPhases;

    //Swim
    public float m_SwimSpeed;
    public float m_SwimWakeDuration;
    public float m_SwimDuration;
    /// <summary>
    /// Number of full turns; a value of 2 becomes 720° in CalculateRotationSpeed.
    /// </summary>
    public float m_SwimRotation;
    public float m_SwimMaxRadius;
    public RData m_FXSwimWake;
    public RData m_FXSwimWakeHitFX;
    public RData m_FXSwimEmerge;

    //Brother clothesline
    public float m_PathKnockbackStrength;

    //Block
    public float m_BlockDuration;
    /// <summary>
    /// Multiplier applied to both the flat and the minimum damage of a reflected hit.
    /// </summary>
    public float m_BlockDamageReflected;
    public RData m_FXBlockAura;

    //Escape
    public float m_FleeSpeed;

    //Death from above
    public float m_DeathFromAboveTimer;
    public float m_DeathFromAboveRadius;
    public RData m_FXTarget;
    public RData m_FXEscapeTrail;
    public RData m_FXDeathFromAboveImpact;

}
