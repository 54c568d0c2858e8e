/*
 * Inspector-edited asset describing one random battle. It holds candidate scenes, zone, difficulty
 * and recommended level, ranges for combat zone count and enemy spawning, wave-type probabilities,
 * elite and mini-boss settings, loot tables and an intro sequence.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using BelmeZa;

public class RandomBattleData : ScriptableObject
{
    public SceneLevelDesign[] m_Scenes;

    public EZone m_MissionZone;

    public int RecommendedLevel;

    public EBattleType BattleType;

    public EMissionDifficulty m_MissionDifficulty;

    public Range CombatZonesCount;
    public CommonRandomBattleData m_CommonRandomBattleData;


    public Range EnemyWaveSpawn;
    public Range InitialEnemySpawn;

    public Range EnemyQuantityToSpawn;
    public Range EnemyDelayBetweenSpawn;
    public Range EnemyNextWaveDelay;
    public Range EnemySpawnRadius;

    public List<NextWaveConditionProbability> WaveTypeProbabilityList;
    public int MaxEliteMinionInAWave;
    public List<EEnemy> MiniBossEnemy;

    public MissionDataLootTable m_FirstTimeLootTable;
    public MissionDataLootTable m_LootTable;

    public RData m_IntroSequence;
}

[Serializable]
public class NextWaveConditionProbability
{
    public ENextWaveCondition WaveType;
    /// <summary>
    /// The attribute limits Probability to 0–1 only in the inspector; values set from code are not
    /// clamped.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float Probability;
}
