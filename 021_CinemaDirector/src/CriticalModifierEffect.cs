/// <summary>
/// Adds critical chance and critical damage to the knight holding it for the effect's duration.
/// </summary>
public class CriticalModifierEffect : StatusEffect
{
    private KnightController m_Knight;
    private float m_ChanceBonus;
    private float m_DamageBonus;

    /// <summary>
    /// Applies the bonuses only when the controller is a knight, and stores them so EffectDone
    /// removes exactly what was added.
    /// </summary>
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        CriticalModifierEffectData lData = aData as CriticalModifierEffectData;
        m_Knight = m_Controller as KnightController;
        if (m_Knight != null)
        {
            // aData must be a CriticalModifierEffectData here, since lData is used without a null
            // check.
            m_ChanceBonus = lData.CriticalChanceBonus;
            m_DamageBonus = lData.m_CriticalDamageBonus;
            m_Knight.AddCritChance(m_ChanceBonus);
            m_Knight.AddCritDamage(m_DamageBonus);
        }
    }

    protected override void EffectDone()
    {
        if (m_Knight != null)
        {
            m_Knight.AddCritChance(-m_ChanceBonus);
            m_Knight.AddCritDamage(-m_DamageBonus);
            // Clearing the knight makes a second EffectDone remove nothing.
            m_Knight = null;
        }
        base.EffectDone();
    }
}
