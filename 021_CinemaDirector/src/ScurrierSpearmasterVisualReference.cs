/*
 * Links the held spear object and the piercing strike's collision sampler.
 */
using BelmeZa;
using UnityEngine;

public class ScurrierSpearmasterVisualReference : EnemyVisualReference
{
    public GameObject m_Spear;
    public CollisionSampler m_PiercingStrikeCollider;   
}
