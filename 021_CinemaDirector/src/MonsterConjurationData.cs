/*
 * Settings that MonsterConjuration reads: aura and vortex effects, appear sound, stun duration
 * (scaled by power color), vortex spin and drag parameters, and vortex radius.
 */
using UnityEngine;
using BelmeZa;

public class MonsterConjurationData : ConjurationPhaseData
{
	[Header("Vfx")]
	public RData m_AuraFx;
	public RData m_ChargingFx;
	public RData m_VortexFx;
	public RData m_EffectFx;

    [Header("Sfx")]
    public string m_AppearSfx = "MonsterConjurationAppear";

    [Header("Config")]
    public float m_EffectDuration = 5;
    public TwisterSpinBehavior.Params m_VortexParameters;
    /// <summary>
    /// Enemies within this distance of the vortex spin, and every other targetable enemy is
    /// dragged.
    /// </summary>
    public float m_VortexRadius = 5;
    public DraggedBehavior.Params m_DragParameters;
}
