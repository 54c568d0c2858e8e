/*
 * Tuning data for the stone stun power: activation, orb, impact and explosion FX with activation
 * colours, knock-back force, petrify duration and material, and the number, spawn delay, spawn
 * offset and chase speed of the stones.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

//=========================================================================================
public class StoneStunData : PowerData
{
    public RData FX_StoneStun_Activate;
    public List<FXColor> Color_StoneStun_Activate;
    public RData FX_StoneStun_LargeExplode;
    public RData FX_StoneStun_Orb;
    public RData FX_StoneStun_OrbImpact;
    public RData FX_StoneStun_SmallExplode;
    public float m_KnockbackForce = 0.25f;

    public float m_PetrifiedDuration = 15;
    public RData Petrified_Material;
    public float m_SpawnDelay = 0.5f;
    public float m_SpawnOffset = 5;
    public int m_NbOfStones = 3;
    public float m_ChaseSpeed = 10.0f;
}
