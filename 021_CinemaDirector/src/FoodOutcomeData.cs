/*
 * Inspector settings for FoodOutcome: produce count, timing and spawn distances, the buff and heal
 * amounts, effect references, and the meshes a produce can display.
 */
using UnityEngine;
using BelmeZa;

public class FoodOutcomeData : OutcomePhaseData 
{
	public int m_NumOfVegesSpawned = 4;
	public float m_VegeSpawnDelay = 0.5f;
	public float m_OutcomeStart = 2.0f;
	public float m_MinVegeSpawnDistance = 2.0f;
	public float m_MaxVegeSpawnDistance = 10.0f;
	public float m_CrackDuration = 5.0f;
	/// <summary>
	/// Lifetime of each produce effect. Its last second is the despawn fade.
	/// </summary>
	public float m_VegeDuration = 10.0f;
	/// <summary>
	/// Amount added to the caster's dealt-damage multiplier for the phase and removed when it ends.
	/// </summary>
	public float m_APIncrease = 0.15f;
	public float m_HPRegen = 0.02f;
	public float m_HPRegenTickDelay = 1.0f;
	public float m_OnPickUpHPBoost = 0.04f;
	public float m_OnPickUpAPBoost;
	public float m_OnPickUpBoostDuration;
	public float m_ProduceLifeTime;
    public RData m_VegeFX;
	public RData m_CrackFX;
	public RData m_HealFX;
	public RData m_MechGlowFX;
	/// <summary>
	/// Indexed 0 to 3 by RandomizeDisplayedVege.
	/// </summary>
	public Mesh[] m_VegeSelection;
}
