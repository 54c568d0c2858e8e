/*
 * Status data with default memory-bit drop percents for enemies and bosses, a spawn radius and a
 * chance to spawn bits.
 */
using UnityEngine;

public class MemoryBitsOnAttackData : StatusEffectData {

    public float m_DropQtePercentEnemy = 0.25f;
    public float m_DropQtePercentBoss = 0.1f;
    public float m_SpawnRadius = 5f;
    public float m_ChanceToSpawnBits = 0.25f;
}
