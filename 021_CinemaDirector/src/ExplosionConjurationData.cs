/*
 * Tuning for the big bomb: FX references, damage as a flat base plus an attack power share, and a
 * slow given as a speed multiplier. The defaults give 0.5, half speed, for 10 s. It also sets the
 * animation speed, the spawn distance, the camera shake and the shadow.
 */
using UnityEngine;
using BelmeZa;

public class ExplosionConjurationData : ConjurationPhaseData
{
    public RData  m_SlowFX;
    public RData  m_BigBombFX;
    public RData  m_BigExplosionFX;
    public RData  m_ShockWaveFX;
    public RData  m_Shadow;

    public int   m_FlatBaseDmg = 100;

    public float m_AttackPower = 0.75f;
    public float m_SlowPower = 0.5f;
    public float m_SlowDuration = 10f;
    public float m_AnimationSpeed = 0.2f;
    public float m_SpawnDistance = 5f;

    public float m_CamShakeDuration = 0.3f;
    /// <summary>
    /// Passed as the second argument of CamShake, after duration and before damping.
    /// </summary>
    public float m_CamShakeStrenght = 50;
    public float m_CamShakeDamping = 0.97f;
    public Vector3 m_ShadowScale = new Vector3(3,3,3);
    public float m_ShadowDuration = 3;

    public Color m_EffectColor = Color.yellow;

    public ExplosionConjurationData()
        : base()
    {
    }
}
