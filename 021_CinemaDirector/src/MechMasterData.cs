/*
 * Holds the tunable settings of the mech master power: per-knight bot effects, activation and glow
 * effects, hit damage and bot movement. The power, its activation effect and each bot read these
 * settings.
 */
using UnityEngine;

using BelmeZa;


public class MechMasterData : PowerData
{
    /// <summary>
    /// Filled in at cast time by MechMasterPower, so it is hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;

    public RData m_ClayBot;
    public RData m_AaronBot;
    public RData m_MacyBot;
    public RData m_LanceBot;
    public RData m_AxlBot;

    public RData m_ActivationFX;

    public RData m_BotFX;

    public RData m_UnloadBot;

    // Damage Settings
    public float m_BotDamageBonusPercent = 1.0f;
    public int m_BotFlatDamage = 20;

    // Bot Settings
    public float m_BotSpeed = 1.0f;
    public float m_BotAttackFrequency = 1.0f;
    public float m_BptDetectRange = 3.0f;
    public float m_BotPatrolRadius = 5.0f;

}
