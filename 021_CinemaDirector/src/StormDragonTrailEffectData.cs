/*
 * Holds trail settings plus the explosion and electrocute hit data and the explosion period, all
 * filled by StormDragonPower.
 */
using UnityEngine;

public class StormDragonTrailEffectData : TrailEffectData
{
    public HitData m_ExplodeDamage;
    public HitData m_ElectrocuteDamage;

    public float m_ExplosionPeriodDuration;
}
