using UnityEngine;
using BelmeZa;


/// <summary>
/// Serialized tuning for CommandingShoutPower: effects, stun length, heal per triggering hit,
/// counterattack cooldown, sound names and the fade length of the loop sound.
/// </summary>
public class CommandingShoutData : PowerData
{
    [Header( "VFX" )]
    public RData m_AuraFx;
    public RData m_AttackFx;
    public RData m_HitFx;
    public RData m_StunFx;

    [Header( "Attack" )]
    public float m_StunDuration         = 3.0f;
    /// <summary>
    /// Passed to DirectHeal on each hit that triggers a shout.
    /// </summary>
    public float m_HealingRatio = 0.06f;
    /// <summary>
    /// Seconds after a shout during which further hits neither heal nor shout.
    /// </summary>
    public float m_Cooldown             = 2.0f;

    [Header( "SFX" )]
    public string m_AppearSfx           = "CommandingShoutAppear";
    public string m_LoopSfx             = "CommandingShoutLoop";
    public float m_LoopSfxFadeOut       = 0.5f;
    public string m_ShootSfx            = "CommandingShoutShoot";


    public float m_AttackFxDuration     = 1.5f;
    public float m_HitFxDuration        = 0.66f;
}
