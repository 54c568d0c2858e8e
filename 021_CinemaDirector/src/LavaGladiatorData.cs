/*
 * Tuning for the lava gladiator: war cry effects, reach, buff strength and timing, and how fast it
 * may turn while attacking.
 */
using UnityEngine;
using BelmeZa;

public class LavaGladiatorData : EnemyData
{
    public RData m_WarCryFireAura;    
    public RData m_WarCryImpact;
    public RData m_WarCrySpinningAura;
    /// <summary>
    /// Radius of the sphere used to gather enemies.
    /// </summary>
    public float m_WarCryRange = 10f;

    [Tooltip("Warning, if the duration is changed, make sure the FX_Gladiator_WarCry_SpinningAura duration is updated or it will cause a visual bug.")]
    public float m_WarCryDuration = 10f;
    /// <summary>
    /// Passed as the multiplier of the war cry's damage-dealt effect.
    /// </summary>
    public float m_WarCryDamageMultiplier = 0.25f;

    /// <summary>
    /// Seconds between war cries, and the wait before the first one.
    /// </summary>
    public float m_WarCryCooldown = 20f;

    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float m_AttackMaxAngularSpeed = 20.0f;
}
