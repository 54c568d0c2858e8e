/*
 * Tuning for the bomb rain: FX references, the radius of each explosion, the spawn radius, the
 * spawn interval and the drop height.
 */
using UnityEngine;
using BelmeZa;

public class ExplosionBehaviorData : BehaviorPhaseData
{
    public RData m_SmallBombFX;
    public RData m_SmallExplosionFX;
    
    public int   m_NbOfBombs = 5;

    public float m_ExplosionRange = 3f;
    public float m_RainRadius = 7f;
    public float m_RainDelay = 0.5f;
    public float m_RainHeight = 10f;

    public ExplosionBehaviorData()
        : base()
    {
    }
}
