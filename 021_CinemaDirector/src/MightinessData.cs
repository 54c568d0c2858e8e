/*
 * Holds a power's tuning values: an aura FX, a weapon FX colour (yellow by default), a damage
 * boost of flat 10 and 0.9 attack power percent, and a 2 s fade before the power ends.
 */
using UnityEngine;

public class MightinessData : PowerData
{
    public BelmeZa.RData m_FXAura;


    public Color            m_WeaponFXColor = Color.yellow;
    public int              m_ImproveDamageFlatBaseDamage = 10;
    public float            m_ImproveDamageAttackPowerPercent = 0.9f;
    public float            m_FadeTimeBeforePowerEnding = 2f;
}
