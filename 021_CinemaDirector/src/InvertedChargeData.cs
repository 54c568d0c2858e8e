/*
 * Inspector settings for the inverted charge power. They cover effect assets, minimum and maximum
 * flat damage and attack percentages, and step values. They also hold sound names and the timing,
 * scale and emission bounds of the explosion, pixel and sphere effects. The class holds data only.
 */
using BelmeZa;
using UnityEngine;

public class InvertedChargeData : PowerData
{
    [Header("VFX")]
    public RData m_AuraFx;
    public RData m_ExplosionFx;
    public RData m_PixelDownFx;
    public RData m_PixelUpFx;
    public RData m_SphereFx;

    [Header("Logic Data")]
    public int   m_MinFlatDamage          = 25;
    public int   m_MaxFlatDamage          = 50;
    public float m_MinAttackPercent       = 10;
    public float m_MaxAttackPercent       = 20;
    public float m_IncrementingValueThick = 1;
    /// <summary>
    /// The Range attributes keep the increment between 0.01 and 1 and the decrement between -1 and
    /// -0.01 in the inspector, so edited values keep opposite signs.
    /// </summary>
    [Range(0.01f, 1f)] public float m_IncrementingValue = 0.1f;
    [Range(-1f, -0.01f)] public float m_DecrementingValue = -0.1f;

    [Header("SFX")]
    public string m_AppearSfx = "InvertedChargeAppear";
    public string m_LoopSfx = "InvertedChargeLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_GrowthSfx = "InvertedChargeGrowth";
    public string m_ShrinkSfx = "InvertedChargeShrink";
    public string m_ExplodeSfx = "InvertedChargeExplode";
    public float m_ExplosionFxDuration     = 2;
    public float m_ExplosionFxMinScale     = 1;
    public float m_ExplosionFxMaxScale     = 2;
    public float m_PixelFxDuration         = 1;
    public Vector3 m_SphereFxPositionOffset= new Vector3(0, 6.3f, 0);
    public float m_SphereFxDurationOffset  = 0.1f;
    public float m_SphereFxMaxScale        = 2;
    public float m_SphereFxMinEmit         = 3;
    public float m_SphereFxMaxEmit         = 25;
}
