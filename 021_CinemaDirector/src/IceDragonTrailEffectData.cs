/*
 * Carries per-cast trail settings from IceDragonPower to IceDragonTrailEffect; the defaults here
 * apply only to unassigned fields, and IceDragonPower assigns every field declared here.
 */
using BelmeZa;

public class IceDragonTrailEffectData : TrailEffectData
{
    public HitData m_SpikeShatterDamage;
    public HitData m_SpikeRiseDamage;

    public float m_SpeedModifier;
    public float m_AttackModifier;
    public float m_TrailFXFadeTime;
    public float m_DropFrequency;

    public float m_MinDistBetweenDrops = 1.8f;
    public bool m_OnlyUseDistanceForColliderDrop = true;
    public float m_MaxTrailSegmentLifetime = 5f; //max segment lifetime

    public float m_TimeBeforeEndOfFXToSpawnSpike = 1;

   
    public RData m_TrailSingleFX;
}
