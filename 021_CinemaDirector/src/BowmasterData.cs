/*
 * Inspector-tuned settings for the Bowmaster power: effect references and colours, bot combat and
 * movement values, sound names, and casting and impact effect durations. BowmasterPower reads them
 * to build the hit data, set up the bot and time its effects.
 */
using UnityEngine;
using BelmeZa;

public class BowmasterData : PowerData
{
    #region Serialize Variables

    [Header("VFX")]
    public RData m_CastingFx;
    public FXColor[] m_CastingFxColorArray;

    public RData m_ImpactFx;
    public FXColor[] m_ImpactFxColorArray;

    public RData m_BotFx;
    public RData m_ProjectileFx;

    [Header("Bot Data")]
    public int m_FlatDamage = 50;
    public float m_AttackPercent = 4;
    public float m_AttackCooldown = 2;
    /// <summary>
    /// Any enemy within this distance makes the bot walk away instead of shooting.
    /// </summary>
    public float m_FleeDistance = 4;
    /// <summary>
    /// Seconds the bot spends in NONE before the power switches it to IDLE.
    /// </summary>
    public float m_Delay = 1;
    public float m_Speed = 10;
    public float m_RotationSpeed = 5;
    /// <summary>
    /// Units per second, passed to each arrow's Init.
    /// </summary>
    public float m_ProjectileSpeed = 80;

    public float m_MinimumMoveTime = 0.5f;
    public float m_MinimumAttackTime = 0.5f;

    public float m_FootstepInterval = 0.23f;

    [Header("SFX")]
    public string m_AppearSfx = "BowMasterAppear";
    public string m_FootstepSfx = "BowMasterFootstep";
    public string m_ShootSfx = "BowMasterShoot";
    public string m_HitSfx = "BowMasterHit";

    /// <summary>
    /// Each of these is added to the fade wait to give the effect's lifetime.
    /// </summary>
    public float m_CastingFxDuration = 2;
    public float m_ImpactFxDuration = 1;
    #endregion
}
