/*
 * Holds inspector tuning for the Croc Tears power: flat and ratio damage, paralyze duration,
 * effect references with their ground-strike colors, and spawning and raycast distances.
 */
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Tuning of the Croc Tears power.
/// </summary>
public class CrocTearsData : PowerData
{
    public string m_Attack_SFX_Linkage;
    public int m_FlatDamage;
    public float m_DamageRatio;
    public float m_ParalyzeDuration;
    public RData m_FX_Splash;
    public RData m_FX_Activate;
    public RData m_FX_GenericGroundStrike;
    public List<FXColor> m_Color_GenericGroundStrike;
    public float m_SpawningDistance;
    public float m_RaycastDistance;
}
