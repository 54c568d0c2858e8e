/*
 * Spider guard tuning: splash and impact effects, attack cooldown, puddle timing.
 */
using UnityEngine;
using BelmeZa;

public class SpiderGuardData : EnemyData
{
    public RData mAcidSplash;
    public RData mMeleeAttackImpact;
    public float mAttackCooldown;
    public float AcidPuddleHitFrequency;
    public float AcidPuddleDuration;
}
