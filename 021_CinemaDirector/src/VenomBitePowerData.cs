/*
 * Holds the tunable values VenomBitePower reads: effect references, venom ball settings, explosion
 * and poison damage, bomb interval and spawn radius.
 */
using UnityEngine;
using System.Xml.Serialization;
using BelmeZa;

public class VenomBitePowerData : PowerData
{
  #region Members  
  public RData m_FX_Activate;
  public RData m_FX_VenomBall;
  public VenomBallData m_VenomBallData = null;
  public int   m_VenomBallExplosionFlatBaseDamage = 10;
  public float m_VenomBallExplosionAttackPowerPercent = 10;
  public float m_VenomBallHeight = 10;

  public int   m_PoisonDotBaseDamage = 10;
  public float m_PoisonAttackPowerPercent = 5;
  /// <summary>
  /// Seconds between bombs; the bomb loop adds one frame to each interval.
  /// </summary>
  public float m_PoisonBombFrequency = 0.5f;
  public float m_HitZoneRadius = 10f;
  public int m_VenomBallExplosionDamage = 10;
  #endregion
}
