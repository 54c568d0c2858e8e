/*
 * Settings for MagicConjuration: effect resources for the caster, the screen dust and the sheep
 * form, smoke puff colours and timing, sound names, and m_EffectDuration, which sets both the
 * transformation and the confusion length.
 */
using UnityEngine;

public class MagicConjurationData : ConjurationPhaseData
{
	public BelmeZa.RData m_MagicDustFx;
	public BelmeZa.RData m_MechAuraFx;
	public BelmeZa.RData m_TransformationAuraFx;
	public BelmeZa.RData m_TransformationBurstFx;
	public BelmeZa.RData m_ChargingFx;
	public float m_EffectDuration = 5f;
	public BelmeZa.RData m_SmokePuffFx;
	public FXColor[] m_SmokePuffFxColorArray;
	public float m_SmokePuffFxDuration = 2f;
	public float m_SmokePuffFxFade = 1f;
	public BelmeZa.RData m_SheepFx;
	public string m_AppearSFX = "Appear_SFX";
	public string m_TransformSFX = "Transform_SFX";
}
