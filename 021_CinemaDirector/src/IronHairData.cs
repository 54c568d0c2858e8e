/// <summary>
/// Holds the Iron Hair settings: effect references, damage reduction, and counter-attack percent
/// and flat damage.
/// </summary>
public class IronHairData : PowerData
{
    public BelmeZa.RData m_ActivateFX;
    public BelmeZa.RData m_IronHairFX;
    public float m_DefenceMultiplier = .25f;
    public float m_AttackPowerPercentToReturn = 1.25f;
    public int m_FlatBaseDamage = 50;
}
