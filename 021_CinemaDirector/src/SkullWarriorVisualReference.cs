using UnityEngine;

/// <summary>
/// Scene references for the attack samplers, the weapon glow, FX anchors and the slow zone.
/// </summary>
public class SkullWarriorVisualReference : EnemyVisualReference
{
    // This class contains all the references the Skull Warrior need inside his visuals.

    //sampler...
    public CollisionSampler m_BashAttackSampler;
    public CollisionSampler m_MeleeAttackSampler;
    public CollisionSampler m_FireVortexSampler;

    public GameObject m_WeaponGlow;
    
    public Transform m_HitBashAttackFXParent;
    public EffectZone m_SlowingSphere;
    public Transform m_FireVortexParent;
}
