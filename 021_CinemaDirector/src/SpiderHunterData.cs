/*
 * Hunter data adding aura and explosion effects plus explosion tint colors.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SpiderHunterData : SpiderFighterData
{
    public RData m_ElectricAuraFX;
    public RData m_ExplodingFX;

    public List<FXColor> m_HitFXColors;
}
