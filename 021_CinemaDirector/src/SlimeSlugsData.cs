using BelmeZa;
using UnityEngine;

/// <summary>
/// **NOT USED FOR NOW**Skunk_SlimeSlugs is not on cooldown. The skunk can use this power from the beggining of the combat.
/// Skunk_slimeslugs immediately appears through little holes. It makes a certain sound as it appears. It distracts enemies for X seconds (instead of attacking them), 
/// they come close to the skunk and make a certain sound to be annoyed. It can be rare that if the skunk is attacked near they attack back, 
/// To find the spot where the slug emerges from we should use the logic we use to find spots for raindrops from knight storm.
/// In the end of the 10 second the slime slug collapses on itself (0.25s), the enemies are then knockbacked and takes damage from the collapse.
/// </summary>
public class SlimeSlugsData : PowerData
{
    public RData m_AppearFX = null;
    public RData m_LoopFX = null;
    public RData m_ExplosionFX = null;
    public int m_DoTFlatDMG = 25;
    public float m_AttackPower = 1f;
    public float m_TauntDuration = 5;
    public float m_ExplosionRange = 8f;
    public float m_PoisonDuration = 8f;
    public float m_SlowAmount = 0.25f;
    public float m_TickFrequency = 1f;
    public float m_SpawnDistance = 5f;
}
