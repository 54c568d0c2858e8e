/*
 * Tuning for ThundershockPower: an effect for the Aaron knight and weapon damage modifier values.
 */
using UnityEngine;
using BelmeZa;

public class ThundershockData : PowerData
{
    public RData                m_AaronFX = null;
    public int                  m_WeaponDamageModifierFlatBaseDamage = 10;
    public float                WeaponDamageModifier_AttackPowerPercent = 2f;
}
