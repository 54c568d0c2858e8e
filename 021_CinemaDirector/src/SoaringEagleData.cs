/*
 * Tuning for the soaring eagle power: FX references, attack period and damage, target-to-eagle
 * delay, and sound names.
 */
using BelmeZa;

public class SoaringEagleData : PowerData
{
    public RData m_ActivationFX;
    public RData m_EagleFX;
    public RData m_TargetFX;
    public float m_AttackCoolDown = 2;
    public int m_FlatBaseDamage = 50;
    public float m_AttackPowerPercent = 3f;
    public float m_TimeBetweenTargetAndAttack = 0.65f;

    public string m_ActivationSoundName = "SoaringEagle_SFX";
    public string m_HitSoundName = "SoaringEagle_Hit_SFX";
}
