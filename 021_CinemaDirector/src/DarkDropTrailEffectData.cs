using BelmeZa;

/// <summary>
/// Settings of the DarkDrop trail: enemies entering it are confused and take damage over time.
/// </summary>
public class DarkDropTrailEffectData : TrailEffectData
{
    public float m_TrailDurationAdded;
    public RData m_FX_TrailFadeIn;
    public float m_EffectDuration;
    public float m_HitFrequency;
    public HitData m_HitData;
    public EPower m_PowerID;
}
