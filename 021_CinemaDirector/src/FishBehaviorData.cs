/*
 * Holds the tuning values read by FishBehavior: sound key, attack and fadeout durations, a radius
 * shared by the hit query and the knockback, squish duration, and FX references with hit colors.
 * Numeric fields default to zero and must be set in data for the attack to reach anything.
 */
using System.Collections.Generic;
using BelmeZa;
public class FishBehaviorData : BehaviorPhaseData
{
    public string m_BehaviorAppear_SFX = "FishBehaviorAppear_SFX";

    public float m_SharkAttackDuration = 0.0f;
    public float m_SharkAttackFadeoutDuration = 0.0f;

    public float m_SharkAttackRadius = 0.0f;
    public float m_JumpKnockbackForce = 0.0f;

    public float m_LandSquishedDuration = 0.0f;
    
    public RData m_SharkAttackFX;

    public RData m_SharkAttackHitFX; //FX under the enemies that are in Hit radius
    
    public List<FXColor> m_SharkAttackHitFXColors;

	public FishBehaviorData()
	{}
}
