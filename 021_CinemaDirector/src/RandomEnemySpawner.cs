/*
 * Spawns a random number of enemies at randomly chosen spawn points, picking each enemy's type by
 * weighted chance. Automatic spawning waits one second after Start, while m_SpawnManually leaves
 * the spawning to SpawnEnemies being called directly. SpawnEnemies first counts how many enemies
 * each point receives, then places a lone enemy on the point itself and spreads several enemies
 * around a circle of radius 2.5. Every spawned controller is added to m_EnemyList.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class RandomEnemySpawner:MonoBehaviour
{
    [System.Serializable]
    public struct BeastMasterPillarSpawnSetup
    {
        public float m_ChancePerc;
        public EEnemy m_EnemyType;
    }

    public BeastMasterPillarSpawnSetup[] m_SpawnSetup;
    public Transform[]                   m_SpawnPoints;

    public int                           m_MinSpawnQty;
    public int                           m_MaxSpawnQty;

    public bool                          m_CanSpawnAtSamePoint;
    public bool                          m_SpawnManually;

    private List<EnemyController>        m_EnemyList;

    void Start()
    {
        m_EnemyList = new List<EnemyController>();

        if(m_SpawnManually == false)
        {
            StartCoroutine("DelayAutomaticSpawn");
        }
    }

    public EnemyController SpawnEnemy(Vector3 aPosition)
    {
        EnemyController l_EnemyController = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(GetEnemyType(),aPosition);
        m_EnemyList.Add(l_EnemyController);
        return l_EnemyController;
    }

    private IEnumerator DelayAutomaticSpawn()
    {
        yield return new WaitForSeconds(1.0f);

        SpawnEnemies();
    }

    public void SpawnEnemies()
    {
        List<Transform> l_Points = new List<Transform>(m_SpawnPoints);

        Dictionary<Transform,int> l_PosUse = new Dictionary<Transform,int>();

        // The integer form of Random.Range excludes its maximum, so the + 1 makes m_MaxSpawnQty
        // reachable. For example, a minimum of 2 and a maximum of 4 yield 2, 3 or 4.
        int l_SpawnQty = Random.Range(m_MinSpawnQty,m_MaxSpawnQty+1);
        for(int l_Index=0;l_Index<l_SpawnQty;l_Index++)
        {
            int l_SelectedPoint = Random.Range(0,l_Points.Count);
            Transform l_Selected = l_Points[l_SelectedPoint];
            // When points cannot be reused, each chosen point is removed, so every point receives
            // at most one enemy. Otherwise the same point can be drawn again, and its count rises.
            if(m_CanSpawnAtSamePoint == false)
            {
                l_Points.RemoveAt(l_SelectedPoint);
            }

            if(l_PosUse.ContainsKey(l_Selected) == false)
            {
                l_PosUse.Add(l_Selected,1);
            }
            else
            {
                l_PosUse[l_Selected] = l_PosUse[l_Selected] + 1;
            }
        }

        foreach(KeyValuePair<Transform,int> l_Record in l_PosUse)
        {
            if(l_Record.Value == 1)
            {
                SpawnEnemy(l_Record.Key.position);
            }
            else
            {
                for(int l_Index=0;l_Index<l_Record.Value;l_Index++)
                {
                    // The angle step uses integer division. With 3 enemies the step is 120, giving
                    // 0, 120 and 240 degrees, while with 7 enemies the step is 51, giving 0, 51,
                    // and so on up to 306.
                    SpawnEnemy(RandomCircle(l_Record.Key.position,2.5f,l_Index*(360/l_Record.Value)));
                }
            }
        }
    }

    /// <summary>
    /// Sine drives X and cosine drives Z, so 0 degrees lies at +Z from the center and 90 degrees
    /// lies at +X, with Y unchanged.
    /// </summary>
    Vector3 RandomCircle(Vector3 aCenter , float aRadius, float aAngleDegree)
    {
        Vector3 l_Point;

        l_Point.x = aCenter.x + aRadius * Mathf.Sin(aAngleDegree * Mathf.Deg2Rad);
        l_Point.y = aCenter.y;
        l_Point.z = aCenter.z + aRadius * Mathf.Cos(aAngleDegree * Mathf.Deg2Rad);

        return l_Point;
    }

    /// <summary>
    /// This is a weighted pick by running total. For example, chances of 20, 30 and 50 give a total
    /// of 100, and a roll of 35 passes 20 and stops at the cumulative 50, which selects the second
    /// entry. Because the float roll can equal the total, in which case no running sum exceeds it,
    /// the first entry serves as the default.
    /// </summary>
    public EEnemy GetEnemyType()
    {
        float l_TotalChance = 0.0f;
        EEnemy l_Selected = m_SpawnSetup[0].m_EnemyType;
        for(int l_Index=0;l_Index < m_SpawnSetup.Length;l_Index++)
        {
            l_TotalChance += m_SpawnSetup[l_Index].m_ChancePerc;
        }

        float l_RandomValue = Random.Range(0.0f,l_TotalChance);

        float l_ActualChance = 0.0f;
        for(int l_Index=0;l_Index < m_SpawnSetup.Length;l_Index++)
        {
            l_ActualChance += m_SpawnSetup[l_Index].m_ChancePerc;
            if(l_ActualChance > l_RandomValue)
            {
                l_Selected = m_SpawnSetup[l_Index].m_EnemyType;
                break;
            }
        }

        return l_Selected;
    }
}
