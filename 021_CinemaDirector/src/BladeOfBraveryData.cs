using BelmeZa;

/// <summary>
/// Tuning of the Blade Of Bravery power.
/// </summary>
public class BladeOfBraveryData : PowerData
{
    public RData m_AaronGlowFX;
    public RData m_AxlGlowFX;
    public RData m_ClayGlowFX;
    public RData m_ImpactFX;
    public float HealPercentage;
    public RData m_HealFX;
}
