/*
 * Inspector-edited settings for the squirebot behavior: dupe movement params, camera shake, FX
 * references, dash timing, knockback and squish values, and sound names.
 */
using BelmeZa;
using UnityEngine;

public class SquirebotBehaviorData : BehaviorPhaseData
{
    public SquirebotDupe.Params m_SquirebotParams;
    public CamShake m_CameraShake;
    public RData m_FatSquireFX;
    public RData m_DashImpactFX;
    /// <summary>
    /// Seconds between dash requests; the first dash also waits this long.
    /// </summary>
    public float m_DelayBetweenDash = 1f;
    public float m_KnockbackForce = 25f;
    /// <summary>
    /// Used both for scoring dash targets and for picking who is hit on impact.
    /// </summary>
    public float m_KnockbackRadius = 3f;
    public float m_FatSquireDuration = 5f;
    public float m_FatSquireFadeoutDuration = 1f;
    public float m_DashImpactDuration = 2f;
    public float m_DashImpactFadeoutDuration = 1f;
    /// <summary>
    /// Length in seconds of the squish given to the dash target.
    /// </summary>
    public float m_DashSquishedDuration = .3f;
    public string m_BehaviorAppear_SFX = "SquireBotBehaviorAppear_SFX";
    public string m_BehaviorDash_SFX = "SquireBotBehaviorDash_SFX";
}
