/*
 * Holds the tuning for the spinning strike power: effect references with their colour arrays,
 * sound names, damage, hit distance and knock-back, spin timing, pin scales per enemy size, and
 * projectile height and speed.
 */
using UnityEngine;
using BelmeZa;

public class NinjaStrikeData : PowerData {
    /*================================================================================================*/
    public RData m_CastingFx;
    public FXColor[] m_CastingFxColorArray;
    
    public RData m_ImpactFx;
    public FXColor[] m_ImpactFxColorArray;

    public RData m_EmptyPinFx;
    public RData m_PinFx;
    public RData m_ProjectileFx;
    public RData m_SpinFx;
    public RData m_TransparentFx;
    public RData m_ExplosionFx;
    public FXColor[] m_ExplosionFxColorArray;

    public RData m_SmokeFx;
    public FXColor[] m_SmokeFxColorArray;

    public string m_AppearSfx = "NinjaStrikeAppear";
    public string m_ActivateSfx = "NinjaStrikeActivate";
    public string m_HitSfx = "NinjaStrikeHit";
    public string m_KilledSfx = "NinjaStrikeKilled";

    /// <summary>
    /// The flat damage goes into HitData, and m_DamageRatio becomes its attack-power percent.
    /// </summary>
    public int m_FlatDamage = 50;
    public float m_DamageRatio = 1.5f;
    
    /// <summary>
    /// This is the horizontal distance at which a projectile counts as hitting a pinned enemy.
    /// </summary>
    public float m_AttackDistance = 1;
    public float m_AttackKnockBack = 10;

    /// <summary>
    /// Degrees added to the caster's yaw per frame at full spin. The acceleration and deceleration
    /// values are the seconds spent ramping up to this rate and back down.
    /// </summary>
    public float m_MaxRotation = 90;
    public float m_RotationAcceleration = 1;
    public float m_RotationDeceleration = 1;
    /// <summary>
    /// Seconds between shots during the full-speed spin.
    /// </summary>
    public float m_AttackCooldown = 0.2f;

    public float m_CastingFxDuration = 2;
    public float m_CastingFxFade = 3;

    public float m_ImpactFxDuration = 2;
    public float m_ImpactFxFade = 3;

    public float m_PinFxSmallScale = 1;
    public float m_PinFxMediumScale = 2;
    public float m_PinFxBigScale = 3;

    /// <summary>
    /// Height that every projectile is held at while it flies.
    /// </summary>
    public float m_ProjectileFxYOffset = 2f;
    public float m_ProjectileFxSpeed = 20f;
    public float m_ProjectileFxDuration = 3;

    public float m_ExplosionFxDuration = 2;
    public float m_SmokeFxDuration = 2.5f;
}
