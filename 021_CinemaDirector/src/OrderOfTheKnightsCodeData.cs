/*
 * Serialized settings for the knights power: the main effect, each knight's portal and trail
 * effects, the weapon glow color, hologram timing and speeds, and the multipliers and flat damage
 * behind the caster's buffs.
 */
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class OrderOfTheKnightsCodeData : PowerData
{
    public RData m_OrderOfTheKnight;

    public RData m_ArronPortal_FX;
    public RData m_ArronTrail_FX;

    public RData m_AxlPortal_FX;
    public RData m_AxlTrail_FX;

    public RData m_ClayPortal_FX;
    public RData m_ClayTrail_FX;

    public RData m_LancePortal_FX;
    public RData m_LanceTrail_FX;

    public RData m_MacyPortal_FX;
    public RData m_MacyTrail_FX;

	public RData m_Beam_Casting_FX;
	public Color m_WeaponFXColor = Color.blue;


    /// <summary>
    /// Seconds between releasing one knight and releasing the next.
    /// </summary>
    public float m_hologrameTimer;
    public float m_MoveToSpeed;
    public float m_RiseSpeed;
    public float m_RiseDuration;

    public float m_SpeedMultiplier;
    public float m_DamageMultiplier;
    public float m_DefenceMultiplier;

	public int m_FlatBaseDmg = 50;
}
