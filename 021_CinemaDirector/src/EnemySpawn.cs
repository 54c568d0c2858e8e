/*
 * Serializable entry giving one enemy kind, its probability and allowed spawn places.
 */
using System;

[Serializable]
public class EnemySpawn
{
    public EEnemy Enemy;
    public float Probability;
    public bool CanSpawnArroundPlayer;
    public bool CanSpawnInSpawnPoint;
}
