using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Runs an arena mission's fight: the current zone's waves one after the other, each once the
/// previous one is cleared; holds the arena camera placements (regular and 4:3 screens).
/// </summary>
public class ArenaCombatController : MonoSingleton<ArenaCombatController>
{
    public Transform m_RegularCam;
    public Transform m_4_3Cam;

    public void StartArenaBattle()
    {
        StopAllCoroutines();
        StartCoroutine(RunArenaBattle());
    }

    private IEnumerator RunArenaBattle()
    {
        EnemySpawnManager lSpawnManager = MonoSingleton<EnemySpawnManager>.Instance;
        CombatZone lZone = lSpawnManager.GetCurrentCombatZone();
        List<EnemyWave> lWaves = lSpawnManager.GetWaveListForTile(MonoSingleton<CombatManager>.Instance.GetCombatZoneIndex(lZone));
        if (lWaves == null)
        {
            yield break;
        }
        foreach (EnemyWave lWave in lWaves)
        {
            foreach (EnemySpawnData lSpawn in lWave.EnemyInfo)
            {
                if (lSpawn.Enemy == EEnemy.NONE)
                {
                    continue;
                }
                Vector3 lPos = lSpawn.SpawnPointToUse >= 0 && lSpawn.SpawnPointToUse < lZone.m_SpawnPoints.Count
                    ? lZone.m_SpawnPoints[lSpawn.SpawnPointToUse].transform.position : lZone.GetRandomPosInZone();
                lSpawnManager.CreateEnemy(lSpawn.Enemy, lPos);
                if (lWave.DelayBetweenSpawn > 0f)
                {
                    yield return new WaitForSeconds(lWave.DelayBetweenSpawn);
                }
            }
            while (CombatEnemyUtil.GetEnemyCount() > 0)
            {
                yield return null;
            }
        }
    }
}
