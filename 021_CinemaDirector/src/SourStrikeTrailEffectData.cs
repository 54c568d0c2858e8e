/*
 * Per-trail settings passed from the sour strike power: damage, hit rate, drop spacing and timing,
 * smoke FX and fade, and the smoke lifetime cap.
 */
using BelmeZa;

public class SourStrikeTrailEffectData : TrailEffectData
{
    public HitData m_HitDamage;
    public float m_HitFrequency;
    public float m_SmokeFadeTime = 1f;
    public float m_DropFrequency;
    public bool m_OnlyUseDistanceForColliderDrop = false;
    public float m_MinDistBetweenDrops = 0.1f;
    public RData m_TrailSingleFX;
    public float m_MaxSmokeLifetime = 5f;
}
