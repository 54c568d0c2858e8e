using UnityEngine;

/// <summary>
/// Fighter tuning that overrides the flee range and flee duration used by the base controller.
/// </summary>
public class SpiderFighterData : SpiderFlamewalkerData
{
    // Flee distance from target
    public float                    m_FleeRange         = 10;

    // Max Duration of flee before the enemy calm down
    public float                    m_FleeMaxDuration   = 5.0f;
}
