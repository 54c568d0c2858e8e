/*
 * Inspector settings for the orbiting pens power: orbit radius and speed, spacing, detection
 * range, attack cooldown, debuff strength and length, sounds and effect references. m_Caster is
 * hidden and set at runtime by MightyPenPower.
 */
using UnityEngine;
using BelmeZa;

public class MightyPenData : PowerData
{
    public float m_RotationRadius = 2f;
    public float m_RotationAroundPlayerSpeed = 5f;
    public float m_ColorResistanceReductionPercent = 2f;
    public float m_DebuffDuration = 10f;
    public float m_SpaceBetweenPens = 2f;
    public float m_EnemyDetectionRange = 3f;
    public float m_AttackCooldown = 1f;
    public float m_SoundFadeTime = 1f;
    public string m_ActivationSound = "Power_MightyPen";
    public string m_AttackSound = "Power_MightyPen";
    public string m_AppearLoopSfxLinkage = "MagicLoop_Sfx";
    public float m_LoopSfxWaitingTime = 1f;

    public RData m_PenFX;
    public RData m_ExplosionFX;
    public RData m_AuraFX;
    public RData m_VulnerabilityEffectFX;
    [HideInInspector]
    public CharacterController m_Caster;
}
