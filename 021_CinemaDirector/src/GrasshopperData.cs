/*
 * Settings read by GrasshopperPower: FX, hit damage, jump count and timing, landing radius, camera
 * shake, knockback and sound names.
 */
using UnityEngine;
using BelmeZa;

public class GrasshopperData : PowerData
{

    public RData m_DustLand_HitFX;
    public RData m_DustLand_NoHitFX;
    public RData m_GrasshopperFX;
    public RData m_CastingFX;
    public RData m_LandingFX;

    public int m_FlatBaseDamage;
    public int m_TotalJump;
    public float m_AP;
    public float m_LandingRadius;
    public float m_JumpDuration;
    /// <summary>
    /// Compared with the time elapsed in each jump; the landing hit fires on the first frame past
    /// this value.
    /// </summary>
    public float m_DustDelay;

    public float m_CameraShakeDuration;
    public float m_CameraShakeIntensity;
    public float m_CameraShakeDamping;

    public float m_KnockBackForce;
    //BANK
    public string m_AppearSFX;
    public string m_JumpSFX;
    public string m_LandingSFX;
    public string m_HitSFX;
}
