/*
 * Schedules and spawns the single golden sheep. A persistent timer, 12 hours by default, sets a
 * ready flag on completion; Update then spawns once the world map manager and its Fortrex exist
 * and no sheep instance is alive. Candidate points on a circle around the Fortrex are tried in
 * shuffled order, keeping the first that raycasts onto ground and yields a navmesh path.
 * GoldenSheepCaught restarts the timer, and both flags and the timer go to and from save data.
 */
using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.AI;

public class GoldenSheepManager : MonoSingleton<GoldenSheepManager>, ISavedGameDataApplicator
{
    /// <summary>
    /// Converted to whole seconds in StartFreshTimer: 12 hours gives 43200.
    /// </summary>
    public float m_SpawnDelayHours = 12.0f;
    /// <summary>
    /// Number of evenly spaced angles tried; 25 gives steps of 14.4 degrees, and 0 makes
    /// GetBestSpawn fail at once.
    /// </summary>
    public int m_PossibleSpawnPointsAmount = 25;
    public float m_SpawnRadius = 5.0f;

    /// <summary>
    /// Layers the downward ray can hit; the first hit must still be on the GROUND layer.
    /// </summary>
    public LayerMask m_SheepSpawnpointLayersToCheck;

    public RData m_GoldenSheepRData;

    private PersistentTimer m_SpawnTimer;

    private GoldenSheep m_GoldenSheep;

    private bool m_IsSheepReadyToSpawn;
    /// <summary>
    /// Stays true while a sheep should exist, so a missing instance, for example after loading, is
    /// spawned again.
    /// </summary>
    private bool m_IsSheepActive;

    protected override void Init()
    {
        m_SpawnTimer = new PersistentTimer("GoldenSheepSpawnTimer");
        StartFreshTimer();
    }

    private void StartFreshTimer()
    {
        // The cast drops fractional seconds, e.g. 0.5001 hours gives 1800.36 and becomes 1800.
        int seconds = (int)(m_SpawnDelayHours * 3600.0f);
        StartTimerWithTimeSpan(new TimeSpan(0, 0, seconds));
    }

    private void StartTimerWithTimeSpan(TimeSpan aTimeSpan)
    {
        UnregisterTimer();

        m_SpawnTimer.Reset();
        m_SpawnTimer.Start(aTimeSpan);
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_SpawnTimer, OnTimerCompleted);
    }

    /// <summary>
    /// Unlike StartTimerWithTimeSpan, the loaded timer is neither reset nor restarted.
    /// </summary>
    private void StartTimerFromSave(PersistentTimer aTimer)
    {
        UnregisterTimer();
        m_SpawnTimer = aTimer;
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_SpawnTimer, OnTimerCompleted);
    }

    public void ExpireGoldenSheepTimer()
    {
        OnTimerCompleted(m_SpawnTimer);
    }

    private void OnTimerCompleted(PersistentTimer aTimer)
    {
        // Only raises the flag; the spawn itself waits for Update and its readiness checks.
        MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(aTimer, OnTimerCompleted);

        m_IsSheepReadyToSpawn = true;
    }

    public void StartCheatTimer()
    {
        UnregisterTimer();

        m_SpawnTimer.Reset();
        TimeSpan quickTimeSpan = new TimeSpan(0,0,1);
        m_SpawnTimer.Start(quickTimeSpan);
        MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_SpawnTimer, OnTimerCompleted);
    }

    private void UnregisterTimer()
    {
        if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_SpawnTimer))
        {
            MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_SpawnTimer, OnTimerCompleted);
        }
    }

    private void Update()
    {
        if (IsReadyToSpawnGoldenSheep())
        {
            // Cleared before spawning; if no spawn point is found, it is set again so the next
            // frame tries again, as m_IsSheepActive does.
            m_IsSheepReadyToSpawn = false;
            SpawnGoldenSheep(MonoSingleton<WorldMapManager>.Instance.m_Fortrex);
        }
    }

    private bool IsReadyToSpawnGoldenSheep()
    {
        // A pending spawn, or an active flag without a live instance, qualifies; m_GoldenSheep
        // compares as null once its object is destroyed, through Unity's object comparison.
        if  (m_IsSheepReadyToSpawn || m_IsSheepActive)
        {
            bool isSheepDead = (m_GoldenSheep == null);
            bool horizonIsInitialized = isSheepDead && MonoSingleton<WorldMapManager>.IsInstantiated;
            bool fortrexIsReady = horizonIsInitialized && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null;
            return horizonIsInitialized && fortrexIsReady;
        }
        return false;
    }

    private void SpawnGoldenSheep(FortrexController aFortrex)
    {
        Vector3 spawnPosition;
        bool foundSpawnPoint = GetBestSpawn(aFortrex.transform.position, out spawnPosition);
        if (foundSpawnPoint)
        {
            InstanciateGoldenSheep(aFortrex, spawnPosition);
        }
        else if (!m_IsSheepActive)
        {
            // Re-arms the spawn for the next frame; when m_IsSheepActive is set, the retry happens
            // without this.
            m_IsSheepReadyToSpawn = true;
        }
    }

    private bool GetBestSpawn(Vector3 aCenter, out Vector3 aBestSpawn)
    {
        aBestSpawn = Vector3.zero;

        // Fail-safe.
        if (m_PossibleSpawnPointsAmount == 0)
        {
            return false;
        }

        Vector3 spawnCandidate;
        // Indexes 0 to n-1 are shuffled so each angle is tried at most once, in random order.
        int[] indexes = new int[m_PossibleSpawnPointsAmount];
        FillIntArray(indexes);
        Shuffle(indexes);
        for (int i = 0; i < indexes.Length; i++)
        {
            // The ratio is index over count: with 25 points, index 5 gives 0.2, which
            // GetSpawnInRadius turns into 72 degrees.
            spawnCandidate = GetSpawnInRadius(aCenter, m_SpawnRadius, (indexes[i] / (float)indexes.Length));
            if (SpawnPointSanityCheck(spawnCandidate, out aBestSpawn))
            {
                return true;
            }
        }

        // Every candidate failed, don't spawn sheep.
        return false;
    }

    private Vector3 GetSpawnInRadius(Vector3 aCenter, float aRadius, float aRatio)
    {
        // The ratio is capped at 1, which is 360 degrees and the same point as 0; height is copied
        // from the center.
        aRatio = Mathf.Min(aRatio, 1.0f);
        float radianDegree = aRatio * 360;
        Vector3 spawnPosition;
        // Angles run from +Z toward +X: ratio 0 gives (cx, cy, cz + r) and 0.25 gives (cx + r, cy,
        // cz).
        spawnPosition.x = aCenter.x + aRadius * Mathf.Sin(radianDegree * Mathf.Deg2Rad);
        spawnPosition.y = aCenter.y;
        spawnPosition.z = aCenter.z + aRadius * Mathf.Cos(radianDegree * Mathf.Deg2Rad);
        return spawnPosition;
    }

    private bool SpawnPointSanityCheck(Vector3 aSpawnPoint, out Vector3 aBestSpawn)
    {
        aBestSpawn = Vector3.zero;

        Vector3 spawnPoint = aSpawnPoint;
        // The ray starts 200 units above the candidate and has no length limit, so it finds the
        // first masked surface below that start.
        spawnPoint.y += 200.0f;
        Ray ray = new Ray(spawnPoint, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_SheepSpawnpointLayersToCheck))
        {
            if (hit.collider.gameObject.layer != LayerConstants.GROUND)
            {   // We don't spawn in lava or anything else.
                return false;
            }
            NavMeshPath path = new NavMeshPath();
            // A path from the candidate to the hit point is requested, and its last corner becomes
            // the spawn position instead of the raw hit point.
            bool pathCanBeCreated = NavMesh.CalculatePath(aSpawnPoint, hit.point, NavMesh.AllAreas, path);
            if (pathCanBeCreated)
            {
                aBestSpawn = path.corners[path.corners.Length - 1];
                return true;
            }
        }

        return false;
    }

    private void InstanciateGoldenSheep(FortrexController aFortrex, Vector3 aSpawnPosition)
    {
        GameObject goldenSheepObject = UnityEngine.Object.Instantiate(m_GoldenSheepRData.target, aSpawnPosition, Quaternion.identity) as GameObject;
        m_GoldenSheep = goldenSheepObject.GetComponent<GoldenSheep>();
        m_GoldenSheep.Init(aFortrex);

        m_IsSheepActive = true;
    }

    private void FillIntArray(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = i;
        }
    }

    // Fisher-Yates shuffle taken from http://wiki.unity3d.com/index.php/Shuffle.
    private void Shuffle<T>(T[] array)
    {
        var random = new System.Random();

        int n = array.Length;
        // Each step swaps slot i with a random slot in [i, n-1]; NextDouble stays below 1, so the
        // index never reaches n.
        for (int i = 0; i < n; i++)
        {
            // NextDouble returns a random number between 0 and 1.
            // ... It is equivalent to Math.random() in Java.
            int destIndex = i + (int)(random.NextDouble() * (n - i));
            T temp = array[destIndex];
            array[destIndex] = array[i];
            array[i] = temp;
        }
    }

    /// <summary>
    /// Called by the sheep just before it destroys itself; a full fresh delay starts.
    /// </summary>
    public void GoldenSheepCaught()
    {
        m_IsSheepActive = false;

        m_GoldenSheep = null;

        StartFreshTimer();
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        m_IsSheepReadyToSpawn = aSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn;
        m_IsSheepActive = aSaveData.m_GoldenSheepSaveData.m_IsSheepActive;

        PersistentTimer spawnTimer = aSaveData.m_GoldenSheepSaveData.m_SpawnTimer;
        if (spawnTimer != null)
        {
            StartTimerFromSave(spawnTimer);
        }
        else
        {
            StartFreshTimer();
        }
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        aSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn = m_IsSheepReadyToSpawn;
        aSaveData.m_GoldenSheepSaveData.m_IsSheepActive = m_IsSheepActive;
        aSaveData.m_GoldenSheepSaveData.m_SpawnTimer = m_SpawnTimer;
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // All three fields come together from one save, local when IsNewest is true and cloud
        // otherwise, never mixed.
        if (aLocalSaveData.IsNewest(aCloudSaveData))
        {
            aMergedSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn = aLocalSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn;
            aMergedSaveData.m_GoldenSheepSaveData.m_IsSheepActive = aLocalSaveData.m_GoldenSheepSaveData.m_IsSheepActive;
            aMergedSaveData.m_GoldenSheepSaveData.m_SpawnTimer = aLocalSaveData.m_GoldenSheepSaveData.m_SpawnTimer;
        }
        else
        {
            aMergedSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn = aCloudSaveData.m_GoldenSheepSaveData.m_IsSheepReadyToSpawn;
            aMergedSaveData.m_GoldenSheepSaveData.m_IsSheepActive = aCloudSaveData.m_GoldenSheepSaveData.m_IsSheepActive;
            aMergedSaveData.m_GoldenSheepSaveData.m_SpawnTimer = aCloudSaveData.m_GoldenSheepSaveData.m_SpawnTimer;
        }
    }
}
