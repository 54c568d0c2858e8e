/*
 * Inspector settings for the bot power: effect references, damage, bot movement, knockback and
 * timing, and sound names with their loop fade.
 */
using BelmeZa;
using UnityEngine;

///--------------------------------------------------------------------------------------
/// Data for the Bearded Ballerina power
///--------------------------------------------------------------------------------------
public class BeardedBallerinaData : PowerData
{
    [Header("VFX")]
    public RData m_AuraFx = null;
    public RData m_EndingFx = null;
    public RData m_HitFx = null;
    public RData m_SpinFx = null;
    public RData m_BotFx = null;

    public int m_FlatDamage = 50;
    public float m_AttackPower = 2f;

    [Header("Bot Data")]
    public float m_SpinFxDelay = 2.5f;
    /// <summary>
    /// Radius around the bot in which enemies receive the damage-over-time effect.
    /// </summary>
    public float m_AttackRadius = 6f;
    /// <summary>
    /// Passed to the bot as its stop distance from its target.
    /// </summary>
    public float m_AttackDistance = 2f;
    public float m_PositionSpeed = 10f;
    public float m_RotationSpeed = 48f;
    public float m_KnockBackForce = 200f;
    public float m_KnockBackRadius = 10f;
    /// <summary>
    /// Seconds before the power's end at which the bot stops targeting and plays its out animation.
    /// </summary>
    public float m_OutDurationOffset = 0.5f;

    [Header("SFX")]
    public string m_AppearSfx = "BeardedBallerinaAppear";
    public string m_LoopSfx = "BeardedBallerinaLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_HitSfx = "BeardedBallerinaHit";

    public float m_AuraFxDuration = 1.5f;
    public float m_AuraFxFade = 1f;
    public float m_EndingFxDuration = 2f;
}
