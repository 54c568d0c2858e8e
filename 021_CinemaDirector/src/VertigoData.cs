/*
 * Holds the settings for the black-hole power: damage and attack power, knock-down force, fall
 * radius and height, hole duration and range, shrink scale and speed, and effect references.
 */
using UnityEngine;
using System.Xml.Serialization;
using BelmeZa;

public class VertigoData : PowerData 
{
  #region Members  
  public int m_FlatDamage = 100;
  public float m_AttackPower = 15;
  public float m_KnockDownForce = 50f;
  public float m_RandomFallRadius = 5;
  public float m_FallingHeight = 10;
  public float m_BlackHoleDuration = 4;
  public float m_BlackHoleRange = 12; 
  public Vector3 m_ShrinkMultiplier = new Vector3(0.1f, 0.1f, 0.1f);
  public Vector3 m_ShrinkSpeed = new Vector3(0.1f, 0.1f, 0.1f);

  public RData m_BlackHoleFX;
  public RData m_DistortionFX;
  public RData m_TrailFX;
  public RData m_ImpactFX;
  public RData m_ShadowFX;
  #endregion
}
