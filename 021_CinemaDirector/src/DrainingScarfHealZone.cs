/*
 * Heals the casting knight by a fixed amount each time a particle of the heal effect collides, and
 * adds a brief white tint. Init must run before particles collide, because the handler uses the
 * knight it stores.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class DrainingScarfHealZone : MonoBehaviour
{
    /// <summary>
    /// Seconds the white tint lasts on the knight.
    /// </summary>
    private const float COLOR_DURATION = 0.5f;

    private KnightController m_Caster;

    private int m_HealAmount;

    private EPowerColor m_PowerColor;
    private List<EElement> m_PowerElement;

    public void Init(KnightController aKnight, int aHealAmount, EPowerColor aPowerColor, List<EElement> aPowerElement)
    {
        m_HealAmount = aHealAmount;
        m_Caster = aKnight;
        m_PowerColor = aPowerColor;
        m_PowerElement = aPowerElement;
    }

    /// <summary>
    /// Unity calls this on particle collisions, and every call heals again, so the total heal grows
    /// with the number of collisions.
    /// </summary>
    void OnParticleCollision(GameObject aOther)
    {
        HealEffectData myEffect = new HealEffectData(m_HealAmount);
        myEffect.m_WantFX = false;
        myEffect.m_PowerColor = m_PowerColor;
        myEffect.m_PowerElement = m_PowerElement;
        m_Caster.Heal(myEffect);

        StatusEffect statusEffect = m_Caster.AddStatusEffect<StatusEffect>(m_PowerColor);

        if (statusEffect != null)
        {
            StatusEffectData data = new StatusEffectData();
            data.m_Color = Color.white;
            data.m_Duration = COLOR_DURATION;
            data.m_StatusClass = typeof(StatusEffect);
            data.m_PowerColor = m_PowerColor;
            data.m_PowerElement = m_PowerElement;
            statusEffect.Init(data);
        }
    }

}
