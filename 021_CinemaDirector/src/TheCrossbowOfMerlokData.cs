/*
 * Holds the tunable settings for the crossbow power: effect references, sound names, timings and
 * damage values for the spinning crossbow, its passive speed bonus, and each of its five phases.
 * TheCrossbowOfMerlokPower reads it as the power data's specific data once the power is cast, and
 * the boomerang phase hands the whole object to the boomerang component.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class TheCrossbowOfMerlokData : MerlokPowerData
{
    #region FX
    public RData m_CrossbowFX;
    public RData m_MerlokFX;
    /// <summary>
    /// Seconds after the sequence starts before the crossbow-appear sound plays. This runs on its
    /// own coroutine, so it is not tied to the intro duration.
    /// </summary>
    public float m_CrossbowAppearDelay = 3.1f;
    /// <summary>
    /// Seconds to wait after the Dissolve animation trigger before the cleansing rain phase may
    /// start.
    /// </summary>
    public float m_CrossbowDisappearDelay = 1.5f;
    public RData m_ActivationFX;
    public RData m_ImpactFX;
    public List<FXColor> m_ImpactColor;
    #endregion

    #region Passive Ability

    [Header("Passive Ability Settings")]
    public float m_MovementSpeedIncreasePercent = 0.25f;
    /// <summary>
    /// Seconds for the spin factor to ramp between 0 and 1. Each frame adds or removes deltaTime
    /// divided by this value.
    /// </summary>
    public float m_RotationEaseTime = 0.5f;
    #endregion

    #region SFX
    public string m_ActivationSfx = "CrossbowOfMerlokAppear_SFX";
    public string m_CrossbowAppearSfx = "CrossbowOfMerlokCrossbowAppear_SFX ";
    public string m_CrossbowSpinSfx = "CrossbowOfMerlokSpin_SFX";
    public string m_GammaRaysLoopSfx = "GammaRaysLoop_SFX";
    public string m_GammaRaysAppearSfx = "GammaRaysAppear_SFX";
    public string m_SoaringEagleAppearSfx = "SoaringEagle_SFX";
    public string m_SoaringEagleHitSfx = "SoaringEagle_Hit_SFX";
    public string m_CommandingShoutAppearSfx = "CommandingShoutAppear";
    public string m_CleansingRainLoopSfx = "CleansingRain_Loop_SFX";
    #endregion

    #region Misc
    [Header("Misc")]
    public float m_RotatingPartMaxSpeed;
    /// <summary>
    /// Wait after each phase, and also subtracted from m_PauseBetweenPowers for the later spin
    /// windows. Keep it no larger than that pause.
    /// </summary>
    public float m_RotatingPause;

    public int m_FlatDamage = 20;
    public float m_AttackPowerPercent = 6.25f;
    public int m_CrossbowFlatDamage;
    public float m_CrossbowAP;
    /// <summary>
    /// Seconds between crossbow volleys. Time only counts while the crossbow spins at full speed.
    /// </summary>
    public float m_CrossbowHitFrequency;
    #endregion

    #region Gamma Rays
    [Header("Phase1-Gamma Rays")]
    public float m_GammaRaysDuration;
    public RData m_GammaRaysFX;
    /// <summary>
    /// Vertical offset above the crossbow for the gamma ray effect. The commanding shout effect
    /// also uses it.
    /// </summary>
    public float m_GammaRaysHeight;
    public int m_GammaRaysFlatDamage;
    public float m_GammaHitFrequency;
    public float m_GammaAP;
    #endregion

    #region Soaring Eagle
    [Header("Phase2-Soaring Eagle")]
    public float m_SoaringEagleDuration;
    public RData m_SoaringEagleFX;
    public RData m_SoaringEagleTargetFX;
    public int m_SoaringEagleFlatDamage;
    public float m_SoaringEagleAP;
    #endregion

    #region Commanding Shout
    [Header("Phase3-Commanding Shout")]
    public float m_CommandingShoutDuration;
    public RData m_CommandingShoutFX;
    public RData m_StunFX;
    public float m_CommandingShoutStunDuration;
    public float m_CommandingShoutRotSpeed;
    public float m_CommandingShoutHealPercentage;
    #endregion

    #region BooMerang
    [Header("Phase4-Boomerang")]
    public float m_BoomerangDuration;
    public RData m_BoomerangProjectileFX;
    public float m_BoomerangRadius = 2f;
    public float m_BoomerangRange = 3f;
    public RData m_BoomerangReturnFX;
    public float m_SpawnOffset = 1.5f;
    public float m_BoomerangSpeed = 5f;
    public float m_ElipseWidth = 2f;
    #endregion

    #region CleansingRain
    [Header("Phase5-Cleansing Rain")]
    public float m_CleansingRainDuration;
    public RData m_CleansingRainRainFX;
    public int m_CleansingRainFlatDamage = 20;
    public float m_CleansingRainAP = 5f;
    public RData m_CleansingRainShieldFX;
    public float m_CleansingRainHitFrequency;
    #endregion
   
} // class TheCrossbowOfMerlokData
