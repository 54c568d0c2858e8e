using UnityEngine;
using BelmeZa;
using System;

/// <summary>
/// Per infection state, how many rolls to make and the chance of each enemy strength per roll.
/// </summary>
[Serializable]
public class EnemySpawnChance
{
    public EInfectionState m_State;
    public int m_NumberOfRolls;

    public float m_ChanceOfWeakEnemy;
    public float m_ChanceOfRegularEnemy;
    public float m_ChanceOfStrongEnemy;
}

[Serializable]
public class FeaturedArenaSpawnCategory
{
    public EMissionDifficulty m_ArenaDifficulty;
    public FeaturedEnemySpawn[] m_FeaturedEnemySpawn;
    public int m_NumberOfWeaknesses; // If there are ten different types of robots, this tells you how many are allowed to die before the boss arena is complete.
    public float m_MerlokEnergyModifier;
}
[Serializable]
public class RandomArenaSpawnCategory
{
    public EEnemyStrength m_EnemyStrength;
    public RandomArenaSpawn[] m_Spawn;
}

[Serializable]
public class RandomArenaSpawn
{
    public EEnemy m_Enemy;
    public float m_InfectionModifierPerDeath;
    /// <summary>
    /// Expressed on a -1 to 1 scale relative to world infection.
    /// </summary>
    public float m_InfectionRate; // This is scale -1 scale  relative to world infection.
}


[Serializable]
public class FeaturedEnemySpawn
{
    public float m_SpawnTimeInSeconds; // Time to spawn, 270 means 270 seconds. Or 4mins 30 secs
    public bool m_IsEliteSpawn;
}
