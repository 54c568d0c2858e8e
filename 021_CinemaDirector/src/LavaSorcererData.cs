/*
 * Per-asset settings for the lava sorcerer: FX references for its bolt and dome, plus default
 * cooldowns, projectile speed, dome strength and duration.
 */
using BelmeZa;
using UnityEngine;

public class LavaSorcererData : EnemyData
{
    public RData mDarkEnergyBolt;
    public RData mDarkEnergyBoltImpactEffect;
    public RData mProtectiveDomeCast;
    public RData mProtectiveDome;
    public float mMinAttackCooldown = 2.5f;
    public float mMaxAttackCooldown = 4.0f;
    public float mProtectivedomeCooldown = 10.0f;
    public float mDarkProjectileSpeed = 10.0f;
    public float mProtectiveDomeDamageReduction = -0.25f;
    public float mProtectiveDomeDuration = 60.0f;
}
