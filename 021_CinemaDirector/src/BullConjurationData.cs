/*
 * Tuning asset for the bull conjuration: damage, activation and impact effects with colours,
 * squish length, roar sound and impact effect lifetime.
 */
using System.Collections.Generic;
using BelmeZa;

public class BullConjurationData : ConjurationPhaseData
{
	public int m_FlatDamage = 500;
	public float m_DamageRatio = 1.0f;
    public RData m_ActivateFx;
    public RData m_ImpactFx;
    public List<FXColor> m_ImpactColor;
    public float m_SquashDuration = 5f;
    public string m_RoarSfx = "BullConjurationRoar";
    public float m_ImpactFxDuration = 3f;
}
