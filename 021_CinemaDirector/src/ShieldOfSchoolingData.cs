/*
 * Shield power settings, plus the caster that gets stored at cast time.
 */
using UnityEngine;
using BelmeZa;

public class ShieldOfSchoolingData : PowerData
{
    [HideInInspector]
    public CharacterController m_Caster;
    public RData m_ShieldFX;
    public float m_DefenseModifier = 0.3f;
}
