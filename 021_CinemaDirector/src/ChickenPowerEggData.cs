using BelmeZa;

/// <summary>
/// Settings of one egg dropped by the chicken power.
/// </summary>
public class ChickenPowerEggData
{
    public float m_EggSpeed;
    public float m_ExplosionDuration;
    public RData m_Explosion;
    public float m_ExplosionRadius;
    public bool m_UseGravity;
    public float m_EggHeight;
}
