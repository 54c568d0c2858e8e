using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

#pragma warning disable 0649

/// <summary>
/// Defender data plus the electric aura FX and hit tint colours.
/// </summary>
public class PebblerGuardianData : ScurrierDefenderData
{
	// Electric Aura FX
	public RData m_ElectricAuraFX;
	// Hit FXColor
	public List<FXColor> m_HitFXColors;
}
