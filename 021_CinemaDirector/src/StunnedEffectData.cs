/// <summary>
/// Stun data that lets the caller choose the crowd control icon StunnedEffect shows.
/// </summary>
public class StunnedEffectData : StatusEffectData
{
    public EFX m_Icon;

    public StunnedEffectData()
        : base()
    {
    }
}
