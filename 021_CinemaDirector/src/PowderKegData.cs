/*
 * Settings of the powder keg power: FX references, flat damage and attack percent, explosion
 * radius, delay before the blast, camera shake values, and the names of the appear, fuse and
 * explode sounds.
 */
using UnityEngine;
using BelmeZa;

public class PowderKegData : PowerData
{
    public RData m_ActivateFX;
    public RData m_ImpactFX;
    public RData m_ExplosionFX;

    public int   m_FlatBaseDamage;
    public float m_AP;
    public float m_ExplosionRange;
    public float m_CooldownBeforeExplosion;
    public float m_CameraShakeDuration;
    public float m_CameraShakeIntensity;
    public float m_CameraShakeDamping;

    public string m_AppearSFX;
    public string m_FuseSFX;
    public string m_ExplodeSFX;
}
