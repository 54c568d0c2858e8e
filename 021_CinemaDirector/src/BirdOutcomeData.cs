/*
 * Inspector-edited settings for the bird outcome: projectile and activation FX, sound names,
 * seconds between volleys and bird speed.
 */
using UnityEngine;

public class BirdOutcomeData : OutcomePhaseData
{
    #region Fields
    public BelmeZa.RData m_Projectile;
    public BelmeZa.RData m_ActivateFx;
    public string m_FireBirdsSFX;
    public string m_ClawHitSFX;
    public float m_Frequence = 3;
    public float m_BirdSpeed = 5;
    #endregion
}
