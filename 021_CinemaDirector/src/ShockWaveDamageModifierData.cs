using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// The three lists are parallel by index: an FX, the transform it attaches to, and its color set.
/// </summary>
public class ShockWaveDamageModifierData : StatusEffectData
{
    public float				m_ShockWaveDamageModifier;
	public List<RData>			m_SpecificFxList;
	public List<Transform>		m_SpecificFxTransformList;
	public List<List<FXColor>>	m_SpecificFxColorList;
}
