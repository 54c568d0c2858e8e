/*
 * Data-only asset of this power's tuning: flat-plus-attack-power damage, timers for each stage,
 * scale, blink, move and fall speeds, explosion radius, a spawn local position, and FX references
 * held as RData.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Tuning of the Beetle Bomb power.
/// </summary>
public class BeetleBombData : PowerData
{
    public int FlatBaseDamage;
    public float AttackPowerDamagePercent;
    public RData ActivateFX;
    public float ActivateTimer;
    public RData SpawnFX;
    public RData MarkerFX;
    public float BeetleAppearTime;
    public float WaitGoAttackTimer;
    public RData TargetFX;
    public float m_BeetleScale;
    public float m_TargetScaleSpeed;
    public RData ActivateOutFX;
    public RData ExplodeFX;
    public float BlinkStartTimer;
    public float m_BlinkSpeed;
    public float MoveSpeed;
    public float ExplosionRadius;
    public Vector3 SpawnLocalPos;
    public float ExplosionTimer;
    public float m_FallSpeed;
    public RData BeetleBombFX;
}
