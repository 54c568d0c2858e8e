/*
 * Tuning for the lava bloblin: fire trail effect and timing, the random pound cooldown range,
 * pound duration and the distance at which it stops to pound.
 */
using UnityEngine;

using BelmeZa.CommonInterface;

using BelmeZa;

public class LavaBloblinData : EnemyData
{
    public RData FireTrail;
    public float FireTrailHitFrequency = 0.5f;

    public float FireTrailDuration = 5.0f;

    public float FireTrailStartDelay = 1.0f;

    /// <summary>
    /// Bounds, in seconds, for the random pound countdown.
    /// </summary>
    public float mMinAttackCooldown = 0.5f;
    public float mMaxAttackCooldown = 1.0f;
    public float PoundDuration = 1.0f;

    public float m_PoundAttackRange = 5f;
}
