/*
 * Tuning values for the fire wraith: effect references for boomerang and fist crush, pound
 * duration, turn speeds in degrees per second, lava-blade explosion radius and delay, and dissolve
 * speed.
 */
using BelmeZa;

public class FireWraithData : EnemyData
{
    public RData m_BoomerangImpact;
    public RData m_BoomerangWeaponTrail;
    public RData m_FistCrushImpact;

    public float m_FistCrushPoundDuration = 2f;
    public float m_IdleAndMoveRotSpeed = 180f;
    public float m_FistCrushRotSpeed = 45f;
    public float m_LavaBladeRotSpeed = 35f;
    public float m_LavaBladeExplosionRadius = 5.5f;
    public float m_LavaBladeExplosionDelay = 2f;
    public float m_DissolveSpeed = 0.3f;
}
