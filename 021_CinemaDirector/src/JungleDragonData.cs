/*
 * Tunable settings for the jungle dragon power: FX assets, poison and immobilize values, and rules
 * for dropping trail colliders.
 */
using UnityEngine;
using BelmeZa;

public class JungleDragonData : PowerData
{
    /// <summary>
    /// Sfx and fx
    /// </summary>
    public RData m_ColliderFX;
    public RData m_VineFX;
    public RData m_TrailFX;
    public RData m_DragonFX;
    public RData m_CastEndFX;

    #region Bonus Upgraded
    public RData m_TrailFX_Single;
    #endregion

    public int m_PoisonDotBaseDamage = 10;
    public float m_PoisonAttackPowerPercent = 15f;
    public float m_PoisonHitFrequency = 1f;
    public float m_ImmobilizeDuration = 3f;

    public float m_PoisonTrailDisappearDelay = 2f;
    public float m_MinDistBetweenTrailCollider = 0.1f;
    /// <summary>
    /// Has no default, so it is 0 unless set in data.
    /// </summary>
    public float m_ColliderDropFrequency;

    public bool m_UseOnlyDistanceForColliderDrop;

#region Bonus Ungraded

    /// <summary>
    /// Caps each trail segment's lifetime in JungleDragonTrailEffect; 0 or less disables the cap.
    /// </summary>
    public float m_MaxTrailSegmentLifetime = 5f;

#endregion
}
