using BelmeZa;

/// <summary>
/// Tuning of the Bear Claws power.
/// </summary>
public class BearClawsData : PowerData
{
    public int m_FlatBaseDamage;
    public float m_AttackPowerPercent;
    public RData m_AuraFx;
    public float m_HitRate;
    public RData m_LeftSwipeFx;
    public RData m_RightSwipeFx;
    public RData m_ImpactFx;
}
