/*
 * Tuning for the flash cannon: hit damage, charge delay, beam growth time, blind length, sound
 * names, the collider's full scale and the weapon effect's offset.
 */
using BelmeZa;
using UnityEngine;

public class FlashCannonData : PowerData
{
    public RData m_WeaponFx;

    public int m_FlatDamage = 75;
    public float m_RatioDamage = 2.5f;
    public float m_ScaleUpDelay = 1.6f;
    public float m_ScaleUpDuration = 0.5f;
    public float m_BlindDuration = 4.0f;

    public string m_ChargeSfxLinkage = "FlashCannon_Charge";
    public string m_BeamSfxLinkage = "FlashCannon_Beam";

    /// <summary>
    /// Only z grows, so by default the beam collider stretches 13 times along its length.
    /// </summary>
    public Vector3 m_MaxColliderScale = new Vector3(1.0f, 1.0f, 13.0f);
    public Vector3 m_WeaponFxLocalPosition = new Vector3(-0.1f, 0.0f, 1.3f);
}
