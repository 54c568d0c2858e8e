/*
 * Stormwalker data adding electric aura, explosion effect and explosion tint colors.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SpiderStormwalkerData : SpiderFlamewalkerData
{
    public RData m_ElectricAuraFX;
    public RData m_ExplodingFX;

    public List<FXColor> m_HitFXColors;
}
