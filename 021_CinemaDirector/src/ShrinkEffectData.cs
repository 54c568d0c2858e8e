/*
 * Settings for ShrinkEffect: m_ScaleMultiplier is the target scale whose length ends the shrink,
 * m_ScaleSpeed the change per step, and m_Target the character to shrink.
 */
using UnityEngine;

public class ShrinkEffectData : StatusEffectData
{
    public float m_FXFadeTime = 1;
    public float m_SpeedMultiplier;
    public float m_DefenseMultiplier;
    public float m_Delay;
    public bool  m_IsKnight = true;
    public bool m_WantInstantGrow;
    public Vector3 m_ScaleMultiplier;
    public Vector3 m_ScaleSpeed;
    public BelmeZa.RData m_GrowFx;

    /// <summary>
    /// Not shown in the inspector; when null, no grow sound plays.
    /// </summary>
    [HideInInspector]
    public string m_SoundToPlay;

    public CharacterController m_Target;
}
