/// <summary>
/// Settings of a DamageDealtModifier: a damage multiplier added to the holder and flat damage added
/// to a knight's hits.
/// </summary>
public class DamageDealtModifierEffectData : StatusEffectData
{
    public float DamageMultiplier;
    public int m_FlatDamage;
}
