/*
 * Ice shield settings: globe effect, damage reduction and reflect fractions, and fade-out time.
 */
using UnityEngine;

public class IceOutcomeData : OutcomePhaseData
{
    public BelmeZa.RData m_IceGlobeShieldFX;

    [Header("Shielding Options")]
    public float m_DamageReductionPercent;
    public float m_DamageReflectedPercent;        

    public float m_FadeOutTime;
}
