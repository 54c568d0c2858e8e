/*
 * Holds inspector tuning for the Dazzling Lure power: detect and search intervals, hit and taunt
 * distances and durations, wait times, spawning and raycast distances, flat and ratio damage, and
 * the effects and sound linkages of its hit zone.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Dazzling Lure power.
/// </summary>
public class DazzlingLureData : PowerData
{
    public float m_DetectInterval;
    public float m_HitDistanceNeeded;
    public float m_WaitingBeforeSplash;
    public float m_AttackDisappearWaitingTime;
    public RData m_ActivateFx;
    public float m_SpawningDistance;
    public float m_RaycastDistance;
    public string m_HitzoneAppearSfxLinkage;
    public string m_HitzoneHitSfxLinkage;
    public RData m_SplashFx;
    public float m_SplashFxDuration;
    public int m_FlatDamage;
    public float m_RatioDamage;
    public float m_TauntDistanceNeeded;
    public float m_TauntDuration;
    public float m_TauntDurationOffset;
    public string m_HitzonePulseSfxLinkage;
    public RData m_TauntFx;
    public float m_SearchInterval;
}
