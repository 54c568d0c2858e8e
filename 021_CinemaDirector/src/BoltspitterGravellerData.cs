/*
 * Adds the effect references and hit colours used by the electric spitter on top of the fire
 * spitter's data.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
 
public class BoltspitterGravellerData : FireSpitterGloblinData
{
    #region Fields
    public RData m_ElectricAuraFX;
    public RData m_ExplodingFX;
    public RData m_SpitFX;
    public RData m_SpitImpactFX;
    public List<FXColor> m_HitFXColors;
    #endregion
}
