/*
 * Inspector-tuned values for the vehicle conjuration: projectile damage, squish duration, search
 * range per child, and how many FX children are used.
 */
using UnityEngine;
using BelmeZa;

public class VehicleConjurationData : ConjurationPhaseData
{
    #region Attributes
    [Header("VFX")]
    public RData m_ProjectileFx;
    #endregion Attributes

    public float m_SquishDuration = 3;
    public int m_ProjectileFlatDamage = 500;
    public float m_ProjectileAttackPercent = 2;
    public float m_ProjectileRange = 2.5f;
    public Color m_ProjectileAttackColor = Color.yellow;

    [Header("Number of child inside the ProjectileFx")]
    public int m_ProjectileCount = 5;

    [Header("SFX")]
    public string m_AppearSfx = "VehicleConjurationAppear";
}
