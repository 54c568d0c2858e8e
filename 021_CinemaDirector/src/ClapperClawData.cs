using BelmeZa;

/// <summary>
/// Tuning of the Clapper Claw power.
/// </summary>
public class ClapperClawData : PowerData
{
    public RData m_FX_ClapperClaw_Activate;
    public int m_FlatBaseDamagePerHit;
    public float m_AttackPowerPercent_PerHit;
    public float m_WaitingTimeBeforeSlash;
    public int m_AmountOfHit;
    public RData m_FX_ClapperClaw_Hit;
    public RData m_FX_ClapperClaw_Slash;
}
