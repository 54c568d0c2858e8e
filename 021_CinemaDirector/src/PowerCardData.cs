/*
 * Power card levels for attack, defense and healing, each paired with a bonus value, plus effect
 * lists including effects added from Merlok powers.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PowerCardData
{
    private const int MAX_LEVEL = 5;
    /// <summary>
    /// MAX_LEVEL limits the inspector slider to 0 to 5; Range does not clamp values set in code.
    /// </summary>
    [Range(0,MAX_LEVEL)] public int m_AttackAttributes;
    [HideInInspector] public int m_AttackAttributeBonus;
    [Range(0, MAX_LEVEL)] public int m_DefenseAttributes;
    [HideInInspector] public int m_DefenseAttributeBonus;
    [Range(0, MAX_LEVEL)] public int m_HealingAttributes;
    [HideInInspector] public int m_HealingAttributeBonus;
    public List<EffectAttribute> m_Effect;
    public List<EffectAttribute> m_AddedEffectsFromMerlokPowers;
}
