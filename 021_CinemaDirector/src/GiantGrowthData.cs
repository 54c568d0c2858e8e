/*
 * Tuning values for the growth power: the growth effect, speed and damage multipliers, flat
 * damage, target scale and scale timings, a shield alpha on a 0 to 255 scale, one glow colour per
 * knight type, and the full-glow shader amount.
 */
using UnityEngine;
using BelmeZa;

public class GiantGrowthData : PowerData
{
    public RData m_GrowthFX;

    public float m_MoveSpeedMultiplier = 0.35f;
    public float m_DamageMultiplier = 1.5f;
    public float m_DefenseMultiplier = 1.5f;
    public float m_ScaleUpDuration = 1;
    public float m_ScaleDownDuration = 0.5f;
    public int m_FlatBaseDamage = 25;
    public float m_SheildAlpha = 128;

    public Vector3 m_NewScale = new Vector3(2,2,2);

    public Color m_ClayGlow  = Color.blue;
    public Color m_AaronGlow = Color.green;
    public Color m_AxlGlow   = Color.yellow;
    public Color m_MacyGlow  = Color.red;
    public Color m_LanceGlow = Color.white;
    public float m_fullGlow = 0.25f;
}
