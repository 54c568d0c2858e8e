/*
 * Tuning for the rust aura. The slow percentage is negative, and the damage-received modifier is
 * scaled by power colour in RelentlessRustPower.
 */
using System.Collections.Generic;
using BelmeZa;

public class RelentlessRustData : PowerData
{
	public RData m_SlowFX;
	public RData m_RustMat;
	public RData m_AuraFX;
	public RData m_ActivateFX;
	public RData m_ZoneFX;
	/// <summary>
	/// One glow per knight, indexed by knight type through RelentlessRustPower.GetWeaponGlow.
	/// </summary>
	public RData[] m_WeaponGlow = new RData[5];
	public float m_SlowPercentage = -0.4f;
	public float m_DmgReceivedModifier = 0.75f;
	public float m_ZoneRange = 4.46f;
	public List<FXColor> m_AuraColors = new List<FXColor>();
	public List<FXColor> m_WeaponColors = new List<FXColor>();
}
