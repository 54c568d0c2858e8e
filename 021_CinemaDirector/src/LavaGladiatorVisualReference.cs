/*
 * Scene references for the gladiator's attack hit test and its two weapon trail objects, switched
 * on and off with the attack state.
 */
using UnityEngine;

using BelmeZa.CommonInterface;

public class LavaGladiatorVisualReference : EnemyVisualReference
{
    public CollisionSampler m_AttackCollision = null;
    public GameObject m_WeaponLTrail = null;
    public GameObject m_WeaponRTrail = null;
}
