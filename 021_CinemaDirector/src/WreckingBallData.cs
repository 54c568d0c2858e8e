/*
 * Inspector settings for the wrecking-ball power read by WreckingBallPower: effects, damage,
 * cooldown, knockback, effect timings, sound names and burst colors.
 */
using BelmeZa;
using System.Collections.Generic;

public class WreckingBallData : PowerData
{
    public RData m_ActivateFx;
    public RData m_ImpactFx;
    public RData m_BurstFx;

    public List<FXColor> m_AppearColors;
    public List<FXColor> m_DisappearColors;

    public int m_FlatDamage = 50;
    public float m_DamagePercent = 2f;
    public float m_AttackCooldown = 2.0f;
    public float m_KnockBackForce = 50.0f;

    /// <summary>
    /// These two values go to WreckingBall.SetData; with the defaults a full swing lasts 2.0
    /// seconds.
    /// </summary>
    public float m_WaitActivateFx = .15f;
    public float m_ActivateFxRotateDuration = 1.85f;
    public float m_ImpactFxDuration = 1.3f;
    public float m_BurstFxDuration = 1.0f;

    public string m_AppearSfx = "WreckingBallAppear";
    public string m_SwingSfx = "WreckingBallSwing";
    public string m_HitSfx = "WreckingBallHit";
}
