using BelmeZa;

/// <summary>
/// Tuning of the Brainfreeze power.
/// </summary>
public class BrainfreezeData : PowerData
{
    public float m_IncreaseAttackPercent;
    public float m_StormDuration;
    public string m_EnemyLoopSFX;
    public RData m_DotFX;
    public string m_SnowstormSFX;
    public RData m_SummonFX;
    public RData m_SnowstormFX;
}
