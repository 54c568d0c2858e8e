/*
 * Tuning for the mace rain: the FX references, damage per impact (a flat base plus an attack-power
 * percent), the number of maces, the hit radius, the stun length and the diameter of the area
 * where maces fall.
 */
using BelmeZa;

public class MaceRainData : PowerData
{
    public RData m_Maceball;
    public RData m_Activate;
    public RData m_impactFX;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 35f;  
    public int m_MaceCount = 5;
    public float m_HitZoneRadius = 2.0f;
    public float m_StunDuration = 3f;
    public float m_RainDiameter = 6f;
}
