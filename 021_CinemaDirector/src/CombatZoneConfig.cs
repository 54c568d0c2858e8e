using System.Collections.Generic;

/// <summary>
/// One combat zone of a mission: the enemies there at the start, the waves that follow and the
/// music played during and between the fights.
/// </summary>
[System.Serializable]
public class CombatZoneConfig
{
    public List<EEnemy> m_InitialEnemyList = new List<EEnemy>();
    public List<EnemyWave> m_EnemyWaveList = new List<EnemyWave>();
    public EMusic m_MusicToPlay;
    public EMusic m_MusicToPlayBetweenBattle;
    public bool m_UseBattleCamAnyway;

    public bool HasInitialSpawn()
    {
        return m_InitialEnemyList != null && m_InitialEnemyList.Exists(aEnemy => aEnemy != EEnemy.NONE);
    }

    public bool HasWave()
    {
        return m_EnemyWaveList != null && m_EnemyWaveList.Count > 0;
    }

    public bool HasFight()
    {
        return HasInitialSpawn() || HasWave();
    }

    /// <summary>
    /// The data of the zone's first enemy (initial ones, then the waves') that has an intro
    /// cutscene; null when none has.
    /// </summary>
    public EnemyData GetEnemyWithDialog()
    {
        List<EEnemy> lEnemies = new List<EEnemy>(m_InitialEnemyList ?? new List<EEnemy>());
        if (m_EnemyWaveList != null)
        {
            foreach (EnemyWave lWave in m_EnemyWaveList)
            {
                if (lWave.EnemyInfo != null)
                {
                    lEnemies.AddRange(lWave.EnemyInfo.ConvertAll(aSpawn => aSpawn.Enemy));
                }
                if (lWave.EnemyToSpawnAroundPlayer != null)
                {
                    lEnemies.AddRange(lWave.EnemyToSpawnAroundPlayer);
                }
            }
        }
        foreach (EEnemy lEnemy in lEnemies)
        {
            if (lEnemy == EEnemy.NONE)
            {
                continue;
            }
            EnemyData lData = EEnemyMap.GetValue(lEnemy).target as EnemyData;
            if (lData != null && lData.m_IntroCutscene != ECutscene.None)
            {
                return lData;
            }
        }
        return null;
    }
}
