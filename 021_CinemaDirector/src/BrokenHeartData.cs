/*
 * Holds the tuning for the broken-heart power: effect assets, damage and heal values, bounce
 * timing and arc, sound names and camera shake.
 */
using BelmeZa;
public class BrokenHeartData : PowerData
{
    public RData m_ActivateFX;
    public RData m_Generic_Stone_ExplosionFX;
    public RData m_Generic_SmokeRingFX;
    public RData m_LandingFX;
    public RData m_ImpactFX;
    public RData m_HeartFX;
    public RData m_SmokeRingFX;

    public int m_FlatBaseDamage;
    public float m_AP;
    public float m_HealRatio;
    /// <summary>
    /// BrokenHeartPower halves this value and uses the result as the radius for spawning and for
    /// damage.
    /// </summary>
    public float m_AOERange;
    /// <summary>
    /// This is the wait between bounces. Together with m_HeartDuration, it decides when bouncing
    /// stops.
    /// </summary>
    public float m_BounceFrequence;
    public float m_BendingParam;
    public float m_BounceDuration;
    public float m_HeartDuration;
    public float m_MaxForce;
    public float m_MinForce;
    public float m_ActivateFxY;

    public string m_LandingSFX;
    public string m_FallSFX;
    public string m_SplitSFX;
    public string m_HealSFX;
    public string m_BounceSFX;
    public float m_CameraShakeDuration;
    public float m_CameraShakeIntensity;
    public float m_CameraShakeDamping;
}
