/*
 * Assets and tuning for the fireflies power, read by FirefliesPower and FireflyObject.
 */
using UnityEngine;
using System.Collections.Generic ;
using BelmeZa;

public class FirefliesData : PowerData {

	public RData m_BeamJump_Casting;
	public RData m_Fireflies_AuraFX;
	public RData m_Fireflies_Firefly_LFX;
	public RData m_Fireflies_Firefly_RFX;
	public RData m_Fireflies_ImpactFX;
	public RData m_GenericCasting_FX;
	public List<FXColor> m_GenericCasting_Color;

	/// <summary>
	/// Degrees added to a fly's sine phase each frame.
	/// </summary>
	public float m_FlyAngleZ = 5;
	public float m_FlyDuration = 1;
	public float m_DelayToSendFly = 1;
	public int m_FlatBaseDamage = 100 ;
	/// <summary>
	/// Attack power percent for each firefly by launch order; FirefliesPower reads up to five
	/// entries.
	/// </summary>
	public float[] m_AttackPercentDamages =  new float[5] { 2, 2.5f, 3, 3.5f, 4 } ;
	
}
