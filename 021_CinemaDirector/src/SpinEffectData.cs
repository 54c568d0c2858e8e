/// <summary>
/// Picks the spin direction for SpinEffect; false spins counterclockwise seen from above.
/// </summary>
public class SpinEffectData : StatusEffectData
{
    public bool m_Clockwise;
}
