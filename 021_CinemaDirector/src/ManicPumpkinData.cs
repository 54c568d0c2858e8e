/*
 * Tuning for a pumpkin power: sound names, FX references, fear and healing numbers, FX lifetimes
 * and offsets, and launch settings for projectiles.
 */
using BelmeZa;
using UnityEngine;

public class ManicPumpkinData : PowerData
{
    // SFX
    public string m_AppearSfx = "ManicPumpkinAppear";
    public string m_ActivateSfx = "ManicPumpkinActivate";
    public string m_CrackSfx = "ManicPumpkinCrack";
    public string m_ExplodeSfx = "ManicPumpkinExplode";

    // FX
    public RData m_ImpactFx;
    public RData m_BurstFx;
    public RData m_ExplosionFx;
    public RData m_ActivateFx;
    public RData m_FearRingFx;
    public RData m_ShakeFx;
    public RData m_IdleFx;
    public RData m_ProjectileFx;

    // NUMBERS
    public int m_HealingCount = 5;
    public float m_FearRange = 10f;
    public float m_FearFleeDistance = 11f;
    public float m_FearDuration = 3f;
    public float m_FearInterval = 0.5f;
    public float m_AfterExplosionDuration = 8.0f;
    public float m_CooldownDuration = 3.1f;
    public float m_HealingRatio = 0.03f;

    // DURATIONS
    public float m_ImpactFxDuration = 2.0f;
    public float m_BurstFxDuration = 1.0f;
    public float m_ExplosionFxDuration = 3.0f;
    public float m_ExplosionFxYOffset = 4.0f;
    public float m_ActivateFxIdleDuration = 10.0f;
    public float m_ActivateFxFadeOffset = 1.0f;
    public float m_ActivateFxCrackDuration = 1.5f;
    public float m_FearRingFxDuration = 3.0f;
    public float m_ShakeFxDuration = 3.0f;
    public float m_ProjectileFxDuration = 5.0f;

    // PROJECTILES
    public float m_ProjectileFxTimeActivation = 3;
    /// <summary>
    /// Angles come in minimum and maximum pairs about X and Z, by default each spanning -50 to 50.
    /// </summary>
    public float m_ProjectileFxMinXAngle = -50;
    public float m_ProjectileFxMaxXAngle = 50;
    public float m_ProjectileFxMinZAngle = -50;
    public float m_ProjectileFxMaxZAngle = 50;
    public float m_ProjectileFxYForce = 15;
    public float m_ProjectileFxLootDistance = 5;
}
