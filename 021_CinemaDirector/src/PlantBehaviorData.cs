/*
 * Settings that PlantBehavior reads: the plant effect, the delays between its coroutine steps,
 * squish duration (scaled by power color), spawn distance ahead of the mech, and hidden sound
 * names.
 */
using BelmeZa;

public class PlantBehaviorData : BehaviorPhaseData 
{
	public RData m_PlantFX;

	public float m_FlowerOpenDelay;
    public float m_EndDelay;
	public float m_SquishDuration;
    public float m_PlantSpawnDistFromMech;

    [UnityEngine.HideInInspector]
    public string m_PlantFallSFX = "PlantBehaviorFall_SFX";
    [UnityEngine.HideInInspector]
    public string m_PlantImpactSFX = "PlantBehaviorHit_SFX";
    [UnityEngine.HideInInspector]
    public string m_PlantOpenSFX = "PlantBehaviorOpen_SFX";
}
