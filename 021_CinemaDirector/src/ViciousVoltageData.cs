/*
 * Holds the settings ViciousVoltagePower reads: damage and the enemy-cast damage ratio, camera
 * shake, spirit and zap timings, the zone radius, effect references with their color lists, the
 * spirit's disappear trigger and sound names.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using BelmeZa;

public class ViciousVoltageData : PowerData 
{
  [Header("")]
  public int m_FlatDamage;
  public float m_AttackPower;
  
  [Header("Boss Damage Ratio")]
  public float m_BossDmgRatio = 0.5f;

  public CamShake m_CameraShake;

  public float m_SpiritFadeoutDuration = 2.0f;
  /// <summary>
  /// Minimum number of bolts per strike; if fewer targets are hit, the remaining bolts strike
  /// random points near the zone edge.
  /// </summary>
  public int m_MinZapTarget = 6;

  public float m_ZapDuration = 1.0f;
  public float m_ZapFadeoutDuration = 0.5f;

  public float m_DelayBeforeZapOutcome = 0.5f;
  public float m_ZapOutcomeDuration = 1.0f;
  public float m_ZapOutcomeFadeoutDuration = 0.5f;

  /// <summary>
  /// Radius around the spawn point used to find targets; decorative bolts land 1 unit inside it.
  /// </summary>
  public float m_ForbiddenZoneRadius = 6.0f;

  public RData m_ForbiddenAuraFX;
  public List<FXColor> m_ForbiddenAuraFXColors = null;
  
  public RData m_ForbiddenZoneFX;
  public List<FXColor> m_ForbiddenZoneFXColors = null;

  public RData m_PortalFX;
  public RData m_SpiritFX;
  public RData m_BossLightningBurstFX;
  public RData m_LightningChainFX;
  public RData m_ElectrocuteBurstFX;
  public List<FXColor> m_ElectocuteBurstFXColors = null;
  public RData m_SmokeFX;

  /// <summary>
  /// Trigger name set on the spirit's animator when the fade-out begins.
  /// </summary>
  public string m_SpiritTriggerDisappear = "Disappear";

  public string m_Appear_SFX = "VoltageAppear_SFX";
  public string m_Loop_SFX = "VoltageLoop_SFX";
  public string m_Lightning_SFX = "VoltageLightning_SFX";

}
