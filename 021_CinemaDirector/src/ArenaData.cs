using UnityEngine;

/// <summary>
/// Designer asset of the weekly arena event: the boss rotation, the spawn settings, and per day
/// (index 0 is day 1) the chest rarity and the difficulty.
/// </summary>
public class ArenaData : ScriptableObject
{
    public ArenaBossEnemySpecs[] m_FeaturedEnemyRotation;
    public FeaturedArenaSpawnCategory[] m_FeaturedArenaSpawnCategory;
    public RandomArenaSpawnCategory[] m_RandomArenaSpawnCategory;
    public float m_EnemyLevelBonusModifier;
    public ERarity[] m_ChestRarityByDay;
    public EMissionDifficulty[] m_DifficultyByDay;
}
