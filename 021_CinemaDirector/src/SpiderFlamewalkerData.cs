/*
 * Flamewalker tuning: fire trail effect, attack cooldown, explosion radius, and the trail's start
 * delay, hit frequency and duration.
 */
using UnityEngine;
using BelmeZa;

public class SpiderFlamewalkerData : EnemyData
{
    public RData        m_FireTrail;

    public float        m_AttackCooldown;
    public float        m_ExplosionRadius;

    public float        m_FireTrailStartDelay;
    public float        m_FireTrailHitFrequency;
    public float        m_FireTrailDuration;
}
