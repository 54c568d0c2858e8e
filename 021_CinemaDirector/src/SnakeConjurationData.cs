/*
 * Tuning values for SnakeConjuration: sleep duration, placement distance in front of the caster,
 * and the area effect's fade, radius and knockback force.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SnakeConjurationData : ConjurationPhaseData
{
	public float m_EffectDuration = 10f;
    public float m_CasterDistance = 2f;
	[Header("Sfx Linkage")]
	public string m_AppearSfx = "SnakeConjurationAppear";
	[Header("Effect")]
	public RData m_EffectFx;
	public List<FXColor> m_EffectFxColorArray;
    [Header("AOE Fx")]
    public RData m_AOEFx;
    public float m_AOEFxFade = 1f;
    public float m_AOEFxRange = 2f;
    public float m_AOEFxKnockBackForce = 2f;
}
