using BelmeZa;

/// <summary>
/// Tuning of the Broccoli Tornado power.
/// </summary>
public class BroccoliTornadoData : AbstractTornadoData
{
    public RData m_BurstFX;
    public float m_BroccoliFrequency;
    public RData m_ImpactFX;
    public string m_HitSfxLinkage;
    public float m_HealPerBroccoli;
    public RData m_BroccoliFX;
    public float m_BroccoliLifeTime;
    public string m_TornadoSfxLinkage;
}
