/*
 * Outcome phase data with damage values and a 24-second default duration.
 */
using UnityEngine;

public class OutcomePhaseData : ComboPowerPhaseData
{
    public int m_FlatDamage = 0;
    public float m_AttackPowerPercent = 0;
    public float m_Duration = 24f;
}
