/*
 * Tuning values for the crystal balls power: effects, colors, sound names, damage, countdown and
 * blind lengths, and explosion radius.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class CrystalBallsData : PowerData
{
    // FX
    public RData m_ActivateFX;
    public RData m_AttractFX;
    public RData m_ExplodeFX;
    public Color m_BallInitColor;
    public Color m_AutoDestructColor;
    public Color m_ElectricInitColor;
    public Color m_ElectricAutoDestructColor;
    public List<FXColor> m_ExplosionColor;

    // SFXs
    public string Appear_SFX;
    public string Activate_SFX;
    public string AutoDestructMode_SFX;
    public string Explode_SFX;

    // Damage
    public int m_FlatBaseDamage = 50;
    public float m_AP = 4f;

    // Duration
    public float m_TriggerDuration = 2f;

    // Effect
    public float m_BlindDuration = 4f;

    // Arena
    public float m_ExplosionRadius = 2.5f;
}
