/*
 * Data-only asset: the boomerang's radius, speed, range and ellipse width, flat-plus-percent
 * damage, a spawn offset, FX references, and a caster reference stored alongside the tuning.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Boomerang power.
/// </summary>
public class BoomerangData : PowerData
{
    public float m_SpawnOffset;
    public RData m_ReturnFX;
    public CharacterController m_Caster;
    public RData m_ActivateFX;
    public RData m_BoomerangFX;
    public float m_BoomerangRadius;
    public float m_BoomerangSpeed;
    public float m_BoomerangRange;
    public float m_ElipseWidth;
    public int m_FlatDamage;
    public float m_AttackPowerPercent;
    public RData m_ImpactFX;
}
