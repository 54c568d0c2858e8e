/*
 * Tuning for the sour strike power: aura, puff, trail FX and collider references, damage, hit
 * rate, trail drop spacing and smoke lifetime cap.
 */
using BelmeZa;

public class SourStrikeData : PowerData
{
    public RData m_AuraFX;
    public RData m_PuffFX;
    public RData m_ToxicPerfumeFX;
    public RData m_ToxicPerfumeCollider;
    public int m_BaseDamage = 50;
    public float m_Damage = 1.75f;
    public float m_ToxicPerfumeHitFrequency = 1;
    public float m_MinDistBetweenTrailCollider = 0.1f;
    public float m_ColliderDropFrequency = 0.5f;
    public bool m_UseOnlyDistanceForColliderDrop;
    public float m_MaxToxicPerfumePuffLifetime = 5f;
}
