/// <summary>
/// Carries the shield count that ShieldEffect adds to its controller.
/// </summary>
public class ShieldStatusEffectData : StatusEffectData
{
    public float m_AmountOfHitToShield;
}
