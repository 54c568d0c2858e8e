/*
 * Holds the tuning a henchman-help power reads: effect references, flat damage and attack-power
 * factor, jump cooldown, hit range, drop height and force, attack and landing times, camera-shake
 * settings and sound names.
 */
using BelmeZa;

public class HenchmansHelpData : PowerData
{
    public RData m_HenchmansHelpFX;
    public RData m_TrailFX;
    public RData m_TrailFallFX;
    public RData m_GroundImpactFX;

    public int m_FlatBaseDamage;

    public float m_AP;

    public float m_CoolDownAttack;
    public float m_Range;
    public float m_FallingHeight;
    public float m_Force;
    public float m_AttackDuration;
    public float m_LandingDuration;

    public float m_CameraShakeDuration;
    public float m_CameraShakeIntensity;
    public float m_CameraShakeDamping;

    public string m_AppearSFX;
    public string m_JumpSFX;
    public string m_LandSFX;
}
