/// <summary>
/// Holds the slow length, end sound and petrify settings for MetalMorphosisEffect.
/// </summary>
public class MetalMorphosisEffectData : StatusEffectData
{
    public float m_SlowDuration;
    public string m_TickingEndSFXName;
    public PetrifiedEffectData m_PetrifiedData;
}
