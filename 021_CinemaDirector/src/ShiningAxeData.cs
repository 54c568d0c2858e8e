/*
 * Settings for the axe power: FX references, base damage, attack ratio, knockback, spawn interval,
 * axe lifetime and the aura's tint colors.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class ShiningAxeData : PowerData 
{
    public RData m_SwrilFX;
    public RData m_AxeFX;
    public RData m_AuraFX;
    public RData m_HitFX;

    public int m_FlatBaseDmg = 50;
    public float m_AttackPower = 2.5f;
    public float m_KnockBackForce = 10f;
    public float m_SpawnDelay = 1f;
    public float m_AxeLifeTime = 5f;
    public List<FXColor> m_AuraColors = new List<FXColor>();
}
