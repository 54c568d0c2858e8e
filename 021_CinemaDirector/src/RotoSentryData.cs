/*
 * Holds the settings for the roto sentry power: the FX for each stage, the damage values, and the
 * timing and speed values that the turret and its bullets read.
 */
using UnityEngine;
using BelmeZa;

public class RotoSentryData : PowerData
{
    [HideInInspector]
    public CharacterController m_Caster = null;
    public RData m_TapFX = null;
    public RData m_Explosion = null;
    public RData m_ShotFX = null;
    public RData m_HitFX = null;
    public RData m_BulletFX = null;
    public RData m_SentryFX = null;
    public RData m_SmokeFX = null;
    public int m_FlatBaseDmg = 25;
    public float m_PowerAttackPercent = 1.5f;
    public float m_RotateSpeed = 4f;
    public float m_BulletSpeed = 10f;
    /// <summary>
    /// The seconds Shoot waits after losing its target before searching again.
    /// </summary>
    public float m_DelayBetweenTargeting = 1f;
    /// <summary>
    /// The seconds between bullets, so 0.1 allows about ten shots a second.
    /// </summary>
    public float m_DelayBetweenBullets = 0.1f;
    public float m_DelayBetweenPatrols = 0.5f;
    /// <summary>
    /// RotoSentryPower passes this for both radius arguments of the spawn search.
    /// </summary>
    public float m_SpawnRadius = 5f;
}
