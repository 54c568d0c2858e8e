/*
 * Decoy tuning: explosion effect, idle seconds before exploding, and blast radius.
 */
using UnityEngine;
using BelmeZa;

public class SpiderFireshifterDecoyData : EnemyData
{
    public RData        m_ExplosionFX           = null;

    public float        m_ExplosionTimer        = 3f;
    public float        m_ExplosionRadius       = 2f;
}
