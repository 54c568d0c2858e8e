/*
 * Holds one fight phase's settings: max HP, fatigue trigger time and duration, fire storm duration
 * and ball interval, and the lists of attack actions for that phase.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FlamaPhase
{
	public float m_MaxHP;
	
	public float m_FatiguedTriggerTime;
	
	public float m_FatiguedDuration;
	
	public float m_FireStormDuration = 10f;
	
	public float m_FireStormBallInterval = 0.7f;
	
	public List<FlamaFireballAction> m_FireBallActions;
	
	public List<ReinforcementAction> m_ReinforcementAction;
	
	public List<FireTrapsAction> m_FireTrapsAction;
	
	public List<InfernoAction> m_InfernoAction;
	
	public List<InfernoAction> m_LaserBeamAction;
}
