/*
 * Base settings passed to StatusEffect.Init; subclasses add fields for their own effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class StatusEffectData
{
    public const string EMPTY_POOL_NAME = " ";

    /// <summary>
    /// -1 means no countdown, because StatusEffect.Update skips the timer for that duration.
    /// </summary>
    public float m_Duration = -1;
    public Type m_StatusClass;
    public CharacterController m_Caster;
    /// <summary>
    /// Color.clear means StatusEffect.Init adds no ColorModifier.
    /// </summary>
    public Color m_Color = Color.clear;
    public string m_PoolName = EMPTY_POOL_NAME;
    public EPowerColor m_PowerColor;
    public List<EElement> m_PowerElement;
    public RData m_StatusEffectFX;
    public Transform m_FxParent;
    public float m_FadeTime;
    public List<FXColor> m_FXColorList;
    public bool m_IsForbiddenGPI;
}
