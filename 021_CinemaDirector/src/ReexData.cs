/*
 * Tuning for the Reex boss, grouped by attack: Bam Bam, Brother Football and Brother Clothesline
 * each have numeric settings plus effect references. m_AttackPhases holds one ordered list of Reex
 * states per phase.
 */
using BelmeZa;

public class ReexData : ForbiddenBossData
{
    /// <summary>
    /// Serializable so each phase's state list can be edited in the Unity inspector inside the
    /// array.
    /// </summary>
    [System.Serializable]
    public struct AttackPhases
    {
        public Reex.REEX_STATE[] m_AttackOrders;
    }

    public AttackPhases[] m_AttackPhases;

    public float      m_BamBamDistance;
    public float      m_BamBamSpeed;
    public float      m_BamBamStunDuration;
    public float      m_BamBamMultiplier;
    public RData      m_FXBamBamAura;
    public RData      m_FXBamBamGroundImpact;
    public RData      m_FXBamBamWeaponGlow;

    public float      m_BrotherFootballVelocityIn;
    public float      m_BrotherFootballVelocityOut;
    public float      m_BrotherFootballKnockbackStrenght;
    public RData      m_FXFootballAura;
    public RData      m_FXFootballImpact;

    public float      m_BrotherClotheslineDistance;
    public float      m_BrotherClotheslineRotation;
    public float      m_BrotherClotheslineDuration;
    public RData      m_FXClothesline;
    public RData      m_FXClotheslineAura;
    public RData      m_FXClotheslineTrail;
}
