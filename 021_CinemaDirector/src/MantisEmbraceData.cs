/*
 * Inspector settings for Mantis Embrace: the buff's damage multiplier, the delay between the two
 * arm strikes, and the arm, casting and hit FX.
 */
using BelmeZa;
using UnityEngine;

public class MantisEmbraceData : PowerData
{
    [Header( "Collision Modification Settings" )] 
    public float m_CanAttackSphereRadius;
    public float m_DamageBoost;
    public float m_HitCollisionLength;
    public float m_AttackDelay;
    [Header( "\n\n" )]
    
    public RData m_ArmFX;
    public RData m_CastingFX;
    public RData m_HitFX;
}
