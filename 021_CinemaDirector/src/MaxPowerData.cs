/*
 * Tuning for the max power: effect assets, one weapon effect per knight type, a weapon colour and
 * a damage ratio.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class MaxPowerData : PowerData {	
	
	#region FIELDS
	public RData m_TipFX;

    public RData m_CastFX;
	public RData m_AuraFX;
	
	public float m_MaxDamageRatio				= 1.5f;
	
	public RData m_ClayWeaponFX;
	public RData m_MacyWeaponFX;
	public RData m_AaronWeaponFX;
	public RData m_LanceWeaponFX;
    public RData m_AxlWeaponFX;
    public Color m_WeaponFXColor = Color.white;
	#endregion
}
