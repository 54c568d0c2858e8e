/*
 * Backfire orb tuning: effect resources, revenge damage, loop sound linkage and volume, orb count
 * and spawn rate.
 */
using UnityEngine;
using BelmeZa;

public class BackFireData : PowerData
{
    public RData m_FX_Activate;
    public RData m_FX_Hit;
    public RData m_FX_Orb;

    public int m_AttackFlatBaseDamage = 10;
    public float m_AttackPowerPercentReturned = 1.5f;

    public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
    public float m_MagicLoopSfxVolume = 0.25f;

    public int m_NbOrbs = 5;
    public float m_SpawnRate = 0.5f;
}
