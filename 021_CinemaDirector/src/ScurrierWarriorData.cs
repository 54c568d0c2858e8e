/*
 * Tunable values for the warrior: three RData references, the whirlwind hit interval, the melee
 * cooldown range, and the whirlwind duration, cooldown and stun.
 */
using BelmeZa;

public class ScurrierWarriorData : EnemyData {
    public RData mWhirlwindTrail; 
    public RData mWhirlwindSpin;
    public RData mMeleeAttackImpact;
    public float WhirlwindHitFrequency = 1.0f;
    public float mMinAttackCooldown = 1f;
    public float mMaxAttackCooldown = 3f;
    public float mWhirlwindDuration = 7;
    public float mWhirlwindCoolDown = 15;
    public float mPostWhirlwindStunTime = 3f;
}
