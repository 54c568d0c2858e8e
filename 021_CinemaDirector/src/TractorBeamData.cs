/*
 * Settings for the tractor beam: flat damage, the range TractorBeamPower gathers enemies within,
 * beam up and down FX, and lift curves.
 */
using UnityEngine;

public class TractorBeamData : PowerData
{
    public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercent = 150.0f;
    public float BeamDownTime = 2.0f;
    public BelmeZa.RData FXTractorBeamUp;
    public BelmeZa.RData FXTractorBeamDown;
    public float m_PowerRange = 30.0f;
    public AnimationCurve m_BeamUpCurve;
    public float m_BeamUpMaxY = 5.0f;
    public AnimationCurve m_BeamDownCurve;
}
