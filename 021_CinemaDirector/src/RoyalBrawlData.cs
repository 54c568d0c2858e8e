using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

// Class containing Royal Brawl data
public class RoyalBrawlData : PowerData
{
    // HP regen FX, fetched from Resources
    public RData m_ActivateFX = null;

    // Generic Casting FX for the borrowed power
    public RData m_GenericRiseUpCastingFX = null;

    // Generic Casting Color for the borrowed power
    public List<FXColor> m_GenericRiseUpCastingColor = null;

    // Hit FX, fetched from Resources
    public RData m_HitFX = null;

    // % of missing HP to get healed per tick
    public float m_RegenRatio = 0.02f;

    // Frequency of HP regen in seconds
    public float m_RegenFrequency = 1f;

    // Max HP earned per activation in %
    public float m_MaxHPPercent = 0.4f; // 40%

    /// <summary>
    /// Seconds before regular healing starts (assumed from the name; not used in the code shown).
    /// </summary>
    public float m_DelayOfRegularHeal = 0.5f;
}
