/*
 * Inputs that WildBoarEffect copies in Init; m_LefttProjectiletFX is the one it stores as
 * m_LeftProjectiletFX.
 */
using BelmeZa;
using UnityEngine;
public class WildBoarEffectData : StatusEffectData
{
    public int m_FlatBaseDamage;
    public float m_SpeedMultiplier;
    public float m_AttackDamageMultiplier;
    public float m_CriticalDamageMultiplier;
    public KnightController m_Knight;
    public RData m_LeftHitFX;
    public RData m_RightHitFX;
    public RData m_RightProjectiletFX;
    public RData m_LefttProjectiletFX;
}
