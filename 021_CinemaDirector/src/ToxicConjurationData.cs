/*
 * Holds the settings for the toxic conjuration phase: the appear sound, the confuse duration and
 * its two fx.
 */
using UnityEngine;
using BelmeZa;

public class ToxicConjurationData : ConjurationPhaseData
{
  public string m_AppearSfx = "ToxicConjurationAppear";
  public float m_ConfuseDuration = 10f;

  public RData m_ImpactPointFx;

  public RData m_IntoxicationFx;
}
