/*
 * Effect references, material and timings for the fire-shifting spider, read by the spider and its
 * fireball.
 */
using BelmeZa;
using UnityEngine;

public class SpiderFireshifterData : EnemyData
{
    public RData    m_Bluefire                = null;
    public RData    m_Fireball                = null;
    public RData    m_FireballImpact          = null;
    public RData    m_Explosion               = null;
    public RData    m_Teleport                = null;
    public Material m_ExplosionMat            = null;

    /// <summary>
    /// Seconds between blinks; the first blink after setup waits half of this.
    /// </summary>
    public float    m_BlinkCooldown           = 10;
    public float    m_BlinkDuration           = 3;

    /// <summary>
    /// Seconds between volleys, counted from the end of the previous attack.
    /// </summary>
    public float    m_AttackCooldown          = 3;
    public float    m_FireballHeight          = 2f;

    public float    m_MeleeRange              = 4;
}
