/*
 * Serializable settings for one enemy wave, with defaults of NextWaveDelay 5, 65 relentless crowd
 * enemies of the PEBBLER_FIGHTER kind, and a spawn radius of 4.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EnemyWave
{
    public float ExtraHeight;
    public float NextWaveDelay = 5f;
    public EWaveType WaveType;
    public float DelayBetweenSpawn;
    public ENextWaveCondition NextWaveCondition;
    public int RelentlessCrowdQuantity = 65;
    public ERelentlessCrowdEnemyType RelentlessCrowdEnemyType = ERelentlessCrowdEnemyType.PEBBLER_FIGHTER;
    public float SpawnRadius = 4f;

    public List<EEnemy> EnemyToSpawnAroundPlayer;
    public int QuantityToSpawn;
    public List<EnemySpawnData> EnemyInfo;
}
