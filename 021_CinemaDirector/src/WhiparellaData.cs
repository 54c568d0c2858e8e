/*
 * Holds Whiparella's tuning values: per-phase HP thresholds, FX resources with their durations,
 * attack cooldowns in seconds, the orb count, and nested data for the Orb, Wall and Fear Storm
 * attacks. Whiparella reads all of it through its m_Data field.
 */
using BelmeZa;
public class WhiparellaData : EnemyData
{
    /// <summary>
    /// Indexed by the current phase and compared against HP divided by MaxHP, so entries are
    /// fractions. A phase change happens once HP drops below the entry for the current phase.
    /// </summary>
    public float[]                              m_MinimumPhaseHpPercentage      ;

    public float                                m_AttackGlowFXDuration = 8f     ;
    public RData                                m_AttackGlow                    ;
    
    public float                                m_DeathFXDuration = 10f         ;
    public RData                                m_DeathFX                       ;

    public float                                m_ToxicPerfumeHitFrequency = 0.5f   ;
    public float                                m_ToxicPerfumeDuration = 8f         ;
    public float                                m_ToxicPerfumeStartDelay = 1f         ;
    public RData                                m_ToxicPerfume                   ;

    /// <summary>
    /// Seconds. Whiparella lowers it by Time.deltaTime only while the matching phase checks it.
    /// </summary>
    public float                                m_TailSlashCooldownTime = 3f    ;
    public float                                m_TailSlashImpactFXDuration = 5f    ;
    public float                                m_TailSlashSoundDelay = 1.0f        ;
    public RData                                m_TailSlash                     ;
    public RData                                m_TailSlashImpact               ;

    public float                                m_OrbOfFearCooldownTime = 15f   ;
    /// <summary>
    /// Sets the size of the orb array for each volley. A count of 0 gives an empty volley.
    /// </summary>
    public int                                  m_OrbsOfFearCount = 3           ;
    public RData                                m_OrbOfFear                    ;
    public OrbOfFearData                        m_OrbOfFearData                 ;

    public float                                m_WallOfFearCooldownTime = 15f  ;
    public RData                                m_WallOfFear                    ;
    public WallOfFearData                       m_WallOfFearData                 ;
    
    /// <summary>
    /// Also holds the storm and fatigue cooldowns, the delays and the wave count used by the storm
    /// sequence.
    /// </summary>
    public FearStormData                        m_FearStormData                 ;
    public RData                                m_FearStorm                     ;

}
