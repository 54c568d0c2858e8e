/*
 * Holds the settings GiantGrowthEffect reads in Init. With m_MaxScale left at its zero default,
 * UpdateScale grows without a clamp.
 */
using UnityEngine;
using BelmeZa;

public class GiantGrowthEffectData : StatusEffectData {

    public RData m_GiantStepFX;

    public int m_BaseFlatDamage;
    public float m_SpeedMultiplier;
    public float m_MoveSpeedMultiplier;
    public float m_DamageMultiplier;

    public float m_ScaleUpDuration;
    public float m_ScaleDownDuration;
    public string m_GrowthSFXName;
    public bool m_WantCustomSFX;
    public Vector3 m_NewScale;
    public Vector3 m_MaxScale = Vector3.zero;

    public CharacterController m_Target;
		
}
