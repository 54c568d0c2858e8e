/// <summary>
/// Settings of a CriticalModifierEffect: critical chance and critical damage added to a knight.
/// </summary>
public class CriticalModifierEffectData : StatusEffectData
{
    public float CriticalChanceBonus;
    public float m_CriticalDamageBonus;
}
