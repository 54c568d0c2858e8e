/*
 * Tuning values for the lava soldier's normal and charged attack timers.
 */
using UnityEngine;
using BelmeZa;

public class LavaSoldierData : EnemyData
{
    public float MinNormalAttackCooldown;
    public float MaxNormalAttackCooldown;
    public float ChargeTime;
    public float MinChargedAttackCooldown;
    public float MaxChargedAttackCooldown;
}
