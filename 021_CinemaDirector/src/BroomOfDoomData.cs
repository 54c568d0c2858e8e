using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Tuning of the Broom Of Doom power.
/// </summary>
public class BroomOfDoomData : AbstractWeaponData
{
    public float m_ActivationFXDuration;
    public float m_ActivationFXFadeTime;
    public RData m_ActivationFX;
    public List<FXColor> m_ActivationColor;
    public string m_SfxHitLinkage;
    public float m_AttackRange;
}
