/*
 * Settings for the clone power: FX references, clone positions, per-hero clone and arrow assets,
 * clone damage and sound.
 */
using UnityEngine;
using BelmeZa;

public class FormationOfFortitudeData : PowerData
{
    #region Members

    [HideInInspector]
    public CharacterController m_Caster = null;


    public RData m_ActivationFX = null;
    public RData m_SpawnFX = null;
    
    public RData m_CloneGlowFX = null;
    public RData m_UnspawnCloneFX;

    public Vector3[] m_ClonePosition;
	
	public RData m_ClayClones;
	public RData m_MacyClones;
	public RData m_AaronClones;
	public RData m_AaronArrow;
	public RData m_LanceClones;
	public RData m_AxlClones;
	
    /// <summary>
    /// Flat damage of each clone hit; m_AttackPowerPercent is passed as the hit's
    /// AttackPowerPercent.
    /// </summary>
    public int m_FlatBAseDamage = 50;
    public float m_AttackPowerPercent = 0.25f;

    public float m_SoundFadeTime = 1f;

    public string m_ActivationSound = string.Empty;

    #endregion
}
