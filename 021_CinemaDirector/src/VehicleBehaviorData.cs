/*
 * Holds the settings for the vehicle behaviour phase: area and explosion fx, attack colour, hit
 * radius, tween rotation, sound names and how long enemies can be hit.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class VehicleBehaviorData : BehaviorPhaseData
{
  #region VFX
  [Header("VFX")]
  public RData m_AOEFx;
  public RData m_ExplosionFx;
  public List<FXColor> m_ExplosionFxColorList;
  public Color m_AttackColor = Color.yellow;
  public float m_Radius = 10f;
  /// <summary>
  /// End rotation for the fx tween. The default 720 degrees about Y is two full turns.
  /// </summary>
  public Vector3 m_ToRotation = new Vector3(0f, 720f, 0f);
  #endregion VFX

  #region SFX
  [Header("SFX")]
  public string m_AppearSfx = "VehicleConjurationAppear";
  public string m_VehiclePrefixSfx = "VehicleConjurationVehicle";
  #endregion SFX

  #region Duration
  /// <summary>
  /// Seconds from the start of the phase during which entering enemies are hit.
  /// </summary>
  public float m_AOEFxDuration = 4.2f;
  #endregion Duration

}
