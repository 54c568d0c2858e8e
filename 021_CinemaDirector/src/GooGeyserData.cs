/*
 * Inspector settings for the goo geyser power, read by GooGeyserPower: effects, hitzone timing,
 * damage, levitation, camera shake, slow and sound names.
 */
using UnityEngine;
using System.Collections.Generic;

using BelmeZa;

public class GooGeyserData : PowerData
{
    public RData        m_ActivateFx;
    public RData        m_ImpactFx;

    public RData        m_CasterAuraFx;
    public List<FXColor> m_CasterAuraColor;

    public RData        m_TrailFx;
    
    public RData        m_SlowFx;

    /// <summary>
    /// Seconds between the crack and the geyser enabling its collider; the hitzone then stays live
    /// for m_HitzoneDuration.
    /// </summary>
    public float        m_HitzoneSpawnDuration              = 2.0f;
    public float        m_HitzoneDuration                   = 2.25f;
    public int          m_FlatDamage                        = 75;
    public float        m_RatioDamage                       = 9.0f;
    public float        m_AscensionDuration                 = 0.25f;
    /// <summary>
    /// Upper bound on levitation; enemies caught later in the hitzone window levitate for less
    /// time.
    /// </summary>
    public float        m_LevitateDuration                  = 2.5f;
	public float        m_LevitationY                       = 6f;
    public float        m_ActivateFxDuration                = 5.4f;
    public float        m_HitzoneSpawningDistance           = 4.0f;

    public float        m_CameraShakeDuration               = 2.0f;
    public float        m_CameraShakeIntensity              = 60.0f;
    public float        m_CameraShakeDamping                = 0.75f;

    /// <summary>
    /// A negative value passed through PowerUtil.GetNegatifEffect to build the speed multiplier
    /// applied when an enemy lands.
    /// </summary>
    public float        m_SlowDown                          = -0.30f;
    public  float       m_SlowDownDuration                  = 6;

    public string 		m_CrackSfxLinkage					= "GooGeyser_Crack";
	public string 		m_GeyserSfxLinkage					= "GooGeyser_Geyser";
}
