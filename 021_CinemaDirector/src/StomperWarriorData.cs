/*
 * Stomper warrior data adding charged and normal hit effects and tint colors.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class StomperWarriorData : LavaSoldierData {
    public RData m_SpecialAttackFX;
    public RData m_AttackImpactFX;

    public List<FXColor> m_HitFXColors;
}
