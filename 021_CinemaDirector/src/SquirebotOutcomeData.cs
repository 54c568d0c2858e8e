/*
 * Holds the tunable values of the Squirebot outcome, read by SquirebotOutcome: durations, radii,
 * the healer and fighter movement parameters, FX references, healing settings and sound event
 * names.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Squire bot Outcome data
/// </summary>
public class SquirebotOutcomeData : OutcomePhaseData
{

    /// <summary>
    /// GetBestTarget compares this radius, squared, with the target's distance from the caster.
    /// </summary>
    public float m_SquarebotFighterRadius = 12f;

    public float m_SquirebotDuration;

    /// <summary>
    /// Added to m_SquirebotDuration to give each bot FX its full lifetime.
    /// </summary>
    public float m_SquirebotFadeoutDuration;


    public float m_DamageZoneDuration = 1;

    public float m_DamageZoneFadeoutDuration = 0.5f;

    public float m_SpeedEffectDuration = 1.3f;

    public float m_SpeedEffectRatio = -1f;

    /// <summary>
    /// Radius of the hit check centred one unit in front of a fighter that finished a swing.
    /// </summary>
    public float m_SquirebotDamageRadius = 2;

    // Squirebot Healer param
    public SquirebotDupe.Params m_SquirebotHealerParams;
    public SquirebotDupe.Params m_SquirebotSwordParams;

    public RData m_SquirebotHealerFX;


    public RData m_SquirebotSwordFX;
    public RData m_SquirebotSwordImpactFX;
    public List<FXColor> m_SquirebotSwordImpactFXColors;

    // Healing power
    [Range(0, 1)]
    public float m_HealPerTick = 0.05f;
    public RData m_HealingFX;
    public float m_HealingDuration = 10f;
    public float m_HealTick = 1f;

    //Squirebot Damage Zone 
    public RData m_SquirebotDamageZoneFX;

    //Squirebot Dissapearded ( missed target )
    public RData m_SquirebotAttackMissedFX;

    // FMOD
    public string m_SquirebotAppear_SFX = "SquireBotOutcomeAppear_SFX";
    public string m_SquirebotAttack_SFX = "SquireBotOutcomeAttack_SFX";
	public string m_SquirebotFootstep_SFX = "SquireBotOutcomeFootStep_SFX";
}
