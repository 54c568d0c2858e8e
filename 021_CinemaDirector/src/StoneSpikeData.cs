/*
 * Tuning data for the stone spike power: spike and activation FX with colours, flat damage and
 * attack percent for the hit, knock-back force, hit radius, and fallback spawn distance.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

//=========================================================================================
public class StoneSpikeData : PowerData
{
    public BelmeZa.RData m_StoneSpikes;
    public BelmeZa.RData m_ActivationFX;
    public List<FXColor> m_ActivationFXColor;
    public int m_FlatBaseDmg = 75;
    public float m_DamgePercent = 1f;
    public float m_KnockBackForce = 10.0f;
    public float m_Radius = 3.0f;
    public float m_SpawnDistance = 5.0f;
}
