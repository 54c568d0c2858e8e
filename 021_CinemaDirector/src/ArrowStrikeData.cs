/*
 * Tuning for the arrow rain: damage, tick rates, a 2 s default wait before the arrows fall, a
 * poison chance passed through PowerUtil.GetEffect with the power colour, and the fallback range
 * used when no enemy is found.
 */
using BelmeZa;
using UnityEngine;

public class ArrowStrikeData : PowerData
{
    public RData m_ArrowStrikeActivator;

    public RData m_ArrowRain;
    public int m_HitFlatBaseDamage = 75;

    public float m_HitAttackPowerPercent = 1f;
    public float m_HitFrequency = 1f;
    public float m_TimeBeforeArrowsFall = 2f;

    public float m_ChanceToApplyPoison = 0.2f;

    public int m_PoisonDotBaseDamage = 25;
    public float m_PoisonAttackPowerPercent = 0.5f;

    public float m_PoisonFrequency = 1f;
    public float m_PoisonDuration = 5;

    public float m_PowerRange = 4f;
}
