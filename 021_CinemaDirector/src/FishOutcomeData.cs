/*
 * Holds the tuning data for FishOutcome: sound keys, FX for normal and last fish, heal orb and
 * heal effect, kill interval and heal amount, loop-sound timing, puddle fadeout, and per-fish
 * movement values copied onto each FishFollower.
 */
using System;
using BelmeZa;
public class FishOutcomeData : OutcomePhaseData
{
    public string m_OutcomeLoop_SFX = "FishOutcomeLoop_SFX";
    public string m_OutcomeFootsteps_SFX = "FishOutcomeFootsteps_SFX";
    public string m_OutcomeRepair_SFX = "FishOutcomeRepair_SFX";

    public RData m_TrailFX;
    public RData m_FishFX;
    public RData m_LastFishFX;
    public RData m_HealOrbFX;
    public RData m_HealingFX;

    /// <summary>
    /// These are the seconds between kills, so with 5 the three fish die at roughly 5, 10 and 15
    /// seconds.
    /// </summary>
    public float m_HealingFrequency = 5f;
    /// <summary>
    /// This value goes straight into the HealEffectData constructor for each orb's heal.
    /// </summary>
    public float m_HealthRecovered = 0.1f;
    
    /// <summary>
    /// These are the seconds before the loop sound starts fading, counted from ActivateEffects.
    /// </summary>
    public float m_TrailDuration = 20.0f;
    public float m_TrailFadeoutDuration = 1.0f;
    
    public float m_LittleFishPuddleFadeoutDuration = 3.0f;
    
    /// <summary>
    /// These values are copied onto each spawned FishFollower, overriding the values on its prefab.
    /// </summary>
    [Serializable]
    public class LittleFishParams
    {
        public float m_BaseSpeed = 10f;
        public float m_MinDistance = 1.5f;
        public float m_MaxDistance = 3f;
        public float m_DissolveDuration = 1f;
    }
    public LittleFishParams m_LittleFishParams;

    public FishOutcomeData() { }
}
