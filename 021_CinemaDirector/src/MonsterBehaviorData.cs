/*
 * Tunable settings that MonsterBehavior reads for its tentacle effects, damage ticks, range, fade
 * timings and sounds.
 */
using UnityEngine;
using BelmeZa;

public class MonsterBehaviorData : BehaviorPhaseData
{
	[Header("Vfx")]
	public RData m_TentacleFx;
	public RData m_TentacleCrackFx;

	public float m_TentacleDOTThick = 1;
	public float m_TentacleRange = 10;

	public float m_TentacleFadeOut = 2.1f;
	/// <summary>
	/// MonsterBehavior extends the crack effect by m_TentacleFadeOut times this ratio past the
	/// phase end; the defaults give 2.1 × 0.75 = 1.575 s.
	/// </summary>
	public float m_TentacleCrackFadeOutRatio = 0.75f;

	public Color m_TentacleAttackColor = Color.yellow;

    [Header("Sfx")]
    public string m_HitSfx = "MonsterBehaviorHit";
    public string m_TentacleIdleSfx = "MonsterBehaviorTentacleIdle";
    public float m_TentacleIdleSfxFadeOut = 0.6f;
}
