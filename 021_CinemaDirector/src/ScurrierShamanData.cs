/// <summary>
/// Holds per-enemy settings for the shaman: five RData references plus default cooldowns,
/// projectile speed, slow-effect duration and minimum flee time.
/// </summary>
public class ScurrierShamanData : EnemyData {
    public BelmeZa.RData m_Bluefire;
    public BelmeZa.RData m_DarkBolt;
    public BelmeZa.RData m_DarkBoltImpact;
    public BelmeZa.RData m_DarkBoltAura;
    public BelmeZa.RData m_HealingFX;
    public float m_HealingCooldown = 10;
    public float m_DarkBoltCooldown = 2.0f;
    public float m_DarkProjectileSpeed = 10.0f;
    public float m_SlowEffectDuration = 3.0f;
    public float m_MinimumFleeTime = 2.0f;
}
