/*
 * Carries the settings passed to IronDragonTrailEffect.Init: shared hit data, fall sound, drop
 * timing, knockback, stun and trail offset.
 */
using UnityEngine;

public class IronDragonTrailEffectData : TrailEffectData
{
    public HitData m_HitData;
    public EPower m_PowerId;

    public string m_FallSfx;

    public float m_DropFrequency;
    public float m_KnockBackForce;
    public float m_KnockBackRadius;
    public float m_StunDuration;
    public float m_PositionOffset;
    public float m_MinDistBetweenDrops;
}
