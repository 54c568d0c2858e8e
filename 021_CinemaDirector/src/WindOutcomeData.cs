/*
 * Outcome settings: the armor FX, the armor sound event names and the caster's move speed
 * multiplier.
 */
using UnityEngine;

public class
	WindOutcomeData : OutcomePhaseData
{
	public BelmeZa.RData		m_ArmorFX;

	public string			m_WindArmor_Appear_SFX = "Outcome_WindArmor_Appear_SFX";
	public string			m_WindArmor_Loop_SFX = "Outcome_WindArmor_Loop_SFX";
	
	public float			m_MoveSpeedMultiplier = 2;
}
