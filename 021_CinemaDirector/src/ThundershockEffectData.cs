/*
 * Status effect data naming a target knight and two damage settings, with defaults.
 */
using UnityEngine;

public class ThundershockEffectData : StatusEffectData
{
    public KnightController m_Target;
    public float m_WeaponDamageModifier = 0.5f;
    public int m_BaseFlatDamage = 25;
}
