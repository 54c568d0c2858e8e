/*
 * Tunable settings for the King's Rose power: healing, petal launch and drop, and FX assets.
 */
using BelmeZa;
using UnityEngine;

public class KingsRoseData : PowerData
{
    #region Boost settings
    [Header("Boost Settings")]
    public float m_DamageReduction;
    public float m_HealPercent;
    #endregion

    #region Behavior settings
    public float m_ShootForce = 15f;
    /// <summary>
    /// Becomes the y component of the launch direction before it is normalized, so it sets the
    /// launch angle rather than a height.
    /// </summary>
    public float m_ShootHeight = 1f;
    
    [Header("Behavior Settings")]
    public float m_MinPetalDropDistance;
    public float m_MaxPetalDropDistance;
    public float m_DelayToPetal;

    #endregion

    #region Animation Settings
    public float m_PetalFrequence;
    #endregion

    #region FX List
    [Header("FX List")]
    public RData m_GroundAuraFX;
    public RData m_RoseIconFX;
    public RData m_RosePetalFX;
    public RData m_PetalFadeFX;
    #endregion
}
