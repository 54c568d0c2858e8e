/*
 * Inspector settings for the plant outcome: vine and impact effects, sound names hidden from the
 * inspector, and vine timing and speed.
 */
using UnityEngine;
using BelmeZa;

public class PlantOutcomeData : OutcomePhaseData
{
    public RData mVineFX;
    public RData mImpactFX;
    
    [HideInInspector] public string     m_LoopSFX = "PlantOutcomeLoop_SFX";
    [HideInInspector] public string     m_VineSFX = "PlantOutcomeVines_SFX";
    
    /// <summary>
    /// Seconds between launched vines, and the speed each vine's rigidbody is pushed up to.
    /// </summary>
    public float  m_VineDispatchDelay   = 2f;
    public float  m_VineMoveSpeed       = 4f;
}
