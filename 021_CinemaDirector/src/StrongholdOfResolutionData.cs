/*
 * Tunables for stronghold of resolution: effect references, aura radius, seconds between pulses,
 * damage values, and the overhead icon's height offset.
 */
using UnityEngine;
using BelmeZa;

public class StrongholdOfResolutionData : PowerData
{
    public RData m_IconFX;
    public RData m_FX_Activate;
    public RData m_FX_Impact;

    public float m_AuraRange = 6.5f;
    public float m_AttackCooldown = 3f;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 55f;
    
    public float m_FadeoutStartTime = 5f;
    public float m_IconYOffset = 3f;


}
