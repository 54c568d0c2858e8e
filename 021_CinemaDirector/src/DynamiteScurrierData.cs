/*
 * Tuning values for the dynamite scurrier: projectile resource, throw cooldowns and bombardment
 * animation speed.
 */
using UnityEngine;
using BelmeZa;

public class DynamiteScurrierData : EnemyData
{
    public RData m_ProjectileRData;
    public float MinCooldown = 2.0f;
    public float MaxCooldown = 3.0f;

    public float m_BombardmentSpeedFactor = 0.8f;
    public float m_ThreeDynamiteCoolDown = 12.0f;

    public DynamiteScurrierData()
    {
    }
}
