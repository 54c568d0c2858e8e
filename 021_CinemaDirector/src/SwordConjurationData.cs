/*
 * Inspector settings for the sword conjuration: its FX, damage values, spawn distance and damage
 * radius.
 */
using BelmeZa;
using UnityEngine;

public class SwordConjurationData : ConjurationPhaseData
{
    public RData m_SwordFX = null;

    public RData m_HitFX = null;

    public int m_FlatBaseDmg = 100;

    public float m_AttackPower = 8f;

    public float m_SpawnDistance = 3f;

    public float m_AoERadius = 3f;
}
