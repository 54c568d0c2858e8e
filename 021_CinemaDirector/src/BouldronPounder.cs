/*
 * A slammer variant sets its spawned enemy type before the base setup runs.
 */
using UnityEngine;
using BelmeZa;

public class BouldronPounder : SlammerBloblin
{
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        m_EnemyToSpawn = EEnemy.ELECTRICALTRAIL_GRAVELLER;
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
    }
}
