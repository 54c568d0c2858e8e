using UnityEngine;

/// <summary>
/// Deals damage over a certain period at a certain frequency based on a percentage of the controller's current hp.
/// </summary>
public class AgingAntiLifeDamageOverTimeEffect : DamageOverTimeEffect
{
    public AgingAntiLifeDamageOverTimeEffect()
        : base()
    {
    }

    /// <summary>
    /// Gets or sets the percent of the controller's current hp to deal each tick.
    /// Check DamageIsPercent for if this should factor into the damage dealt.
    /// </summary>
    public override float DamagePercent
    {
        set
        {
            // The damage is based on current HP rather than max, so ticks shrink as health falls.
            // For example, 0.1 of 250 HP gives 25 damage.
            if (m_DamageIsPercent)
            {
                // The rounding happens once, when the value is set, so later HP changes do not
                // update the hit.
                int lFinalDamage = Mathf.RoundToInt(m_Controller.HP * value);
                m_HitData.ResetHitData(lFinalDamage);
            }
        }
    }
}
